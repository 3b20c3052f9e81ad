/*
 * Moves a pooled projectile forward, damages the first enemy Character it touches and plays launch
 * and hit sounds by projectile type. Enabling starts a lifetime timer, and both the timer and a
 * hit end it by deactivating the object rather than destroying it.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {

    public Hero source;

    public ProjectileType projectileType;

    public float speed = 5f;
    public float lifetime = 2f;
    public bool moving = true;
    public bool destroyOnCollision = true;

    void Update(){
        if (moving) {
            transform.Translate(Vector3.forward * speed * Time.deltaTime);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Skips the shooter, colliders without a Character and same-team characters.
        if (other.transform != source.transform && other.GetComponent<Character>() && source.PlayerTeam() != other.GetComponent<Character>().PlayerTeam())
        {
            int id = -1;
            // The attacker id stays -1 for AI shooters, while player shooters pass their Photon
            // owner id.
            if (!source.IsCharacterAI())
            {
                id = source.photonView.ownerId;
            }
            // Only the client owning the shooter's view requests the hit, while every client plays
            // the sound.
            if (source.photonView.isMine)
            {
                other.GetComponent<Character>().RequestHit(source.data.baseAttackDamage, 0, id);
            }
            PlayHitSound();
            if (destroyOnCollision)
            {
                DestroyProjectile();
            }
        }
    }

    void OnEnable(){
        PlayLaunchSound();
        Invoke("DestroyProjectile", lifetime);
    }

    /// <summary>
    /// Cancels the pending lifetime call so it cannot deactivate the object after it is reused.
    /// </summary>
    void OnDisable(){
        CancelInvoke();
    }

    void DestroyProjectile(){
        gameObject.SetActive(false);
    }

    void PlayLaunchSound()
    {
        if (projectileType == ProjectileType.HuntressArrow)
            SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.HuntressAttackSound, transform.position);
        else if (projectileType == ProjectileType.MageSpell)
            SoundManager.Instance.PlayEnvironmentSound(SoundManager.Sounds.MageAttackSound, transform.position);
    }

    void PlayHitSound()
    {
        if (projectileType == ProjectileType.HuntressArrow)
            SoundManager.Instance.PlayEnvironmentSound(GetRandomHitSound(), transform.position);
    }

    SoundManager.Sounds GetRandomHitSound()
    {
        int id = UnityEngine.Random.Range(0, 2);
        switch (id)
        {
            default:
            case 0:
                return SoundManager.Sounds.ArrowHit1;
            case 1:
                return SoundManager.Sounds.ArrowHit1;
        }
    }
}
