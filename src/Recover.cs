/*
 * Attaches an effect to the caster and raises its CurrentHealth by HealAmount at each of a fixed
 * number of ticks.
 */
using System.Collections;
using UnityEngine;

public class Recover : SkillComponent//Recuperacion es una habilidad que cura al personaje cada cierto intervalo de tiempo
{
    public GameObject effectPrefab;
    public int HealAmount = 10;
    public float HealInterval = 2.5f;
    public float HealDuration = 10f;

    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        GameObject effect = (GameObject)Instantiate(effectPrefab, caster.transform.position, Quaternion.Euler(new Vector3(90, 0, 0)));
        effect.transform.SetParent(caster.transform);
        // Defaults give 10 / 2.5 = 4 ticks; the int cast truncates, and the first heal lands
        // before any wait.
        int healTicks = (int)(HealDuration / HealInterval);
        while (healTicks > 0)
        {
            caster.CurrentHealth += HealAmount;
            yield return new WaitForSeconds(HealInterval);
            healTicks--;
        }
    }
}
