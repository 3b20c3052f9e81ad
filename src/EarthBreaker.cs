using System.Collections;
using UnityEngine;

//Romper la Tierra es una habilidad que crea un muro
public class EarthBreaker : AimedSkill
{
    public GameObject wall;
    public override IEnumerator Action(Hero caster, object[] castData, double timestamp)
    {
        // castData[1] is expected to be the aimed Vector3; the wall is spawned there locally on
        // every client that runs this action.
        Vector3 targetPos = (Vector3)castData[1];

        // Do the skill's action here
        //Instanciamos un muro de piedras y tierra en el lugar seleccionado con el aimSkill
        Instantiate(wall, targetPos, Quaternion.identity);

        // Done
        yield return null;
        yield break;
    }
}
