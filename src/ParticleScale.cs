using UnityEngine;

public class ParticleScale : MonoBehaviour {

    public float scaleAmount = 1;

    void Awake(){
        ParticleSystem[] pSys = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in pSys)
        {
            // Scales the start size of every child particle system by scaleAmount once, on Awake.
            particle.startSize = particle.startSize * scaleAmount;
        }
    }
}
