using UnityEngine;

public class ParticleEvent : MonoBehaviour
{
    public delegate void PlayerHit(Character hitCharacter, Hero caster);
    public PlayerHit playerHitEvent;

    private Hero hero;

    public void SetHero(Hero caster)
    {
        hero = caster;
    }

    // Each particle that hits a character reports it with the caster.
    void OnParticleCollision(GameObject other)
    {
        Character hit = other.GetComponent<Character>();
        if (hit != null && playerHitEvent != null)
        {
            playerHitEvent(hit, hero);
        }
    }
}
