/*
 * Starts the given enumerator on the owner MonoBehaviour and stores each value it yields in
 * result, so a caller can yield on coroutine and then read the last value.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

public class CoroutineWithData : MonoBehaviour
{
    public Coroutine coroutine { get; private set; }
    public object result;
    IEnumerator target;
    public CoroutineWithData(MonoBehaviour owner, IEnumerator target)
    {
        this.target = target;
        this.coroutine = owner.StartCoroutine(Run());
    }

    IEnumerator Run()
    {
        while (target.MoveNext())
        {
            result = target.Current;
            yield return result;
        }
    }
}
