using UnityEngine;

public class ParticleScale : MonoBehaviour {

    public float scaleAmount = 1;

    void Awake(){
        ParticleSystem[] pSys = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in pSys)
        {
            // Halves the start size of every child particle system once, on Awake.
            particle.startSize = particle.startSize * .5f;
        }
    }
}
