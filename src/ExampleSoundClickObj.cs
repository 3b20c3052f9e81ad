/*
 * A pooled particle effect that restarts its particles each time it is taken from the pool and
 * returns itself to the pool once it has been active for more than one second.
 */
using UnityEngine;

public class ExampleSoundClickObj : PooledObject
{
    [SerializeField] private ParticleSystem _particle;
    private float _playTime;

    public override void OnActivateFromPool()
    {
        _particle.Clear();
        _particle.Stop();
        _particle.Play();
    }

    void Update()
    {
        _playTime += Time.deltaTime;
        if (_playTime > 1f)
        {
            DeactivateToPool();
            _playTime = 0f;
        }
    }
}
