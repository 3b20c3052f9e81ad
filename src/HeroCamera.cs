/*
 * Camera that eases each frame toward a followed transform plus three offsets; a shake coroutine
 * jitters one of those offsets and then resets it.
 */
using UnityEngine;
using System.Collections;

public class HeroCamera : MonoBehaviour
{
    private static HeroCamera instance;
    public static HeroCamera Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<HeroCamera>();
            }
            return instance;
        }
    }

    public Transform followTarget;
    public float followSpeed = 2;

    public Vector3 followOffset = Vector3.zero;
    public Vector3 zoomOffset = Vector3.zero;
    public Vector3 shakeOffset = Vector3.zero;

    private void Update()
    {
        if (!followTarget) return;

        Vector3 followTargetPos = followTarget.position + followOffset + zoomOffset + shakeOffset;
        // Lerp by followSpeed times deltaTime closes a fraction of the gap each frame; at 2 and 60
        // frames per second that is about 3.3 percent.
        transform.position = Vector3.Lerp(transform.position, followTargetPos, followSpeed * Time.deltaTime);
    }

    public IEnumerator ShakeCamera(float intensity = 0.3f, float time = 0.15f)
    {
        float t = 0;
        float shakes = 15;
        while(t <= time)
        {
            // Splits the time into 15 steps, so the default 0.15 seconds gives waits of 0.01
            // seconds, each jittering X and Z only.
            t += time / shakes;
            shakeOffset = new Vector3(Random.Range(-intensity, intensity), 0, Random.Range(-intensity, intensity));
            yield return new WaitForSeconds(time/shakes);
        }
        shakeOffset = Vector3.zero;
    }
}
