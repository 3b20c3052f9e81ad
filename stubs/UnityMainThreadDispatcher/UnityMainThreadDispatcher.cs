// Stand-in of the community UnityMainThreadDispatcher: work queued from any thread is started as a coroutine from its Update on the next frame.
using System;
using System.Collections;
using System.Collections.Concurrent;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    static UnityMainThreadDispatcher instance;
    readonly ConcurrentQueue<IEnumerator> queue = new ConcurrentQueue<IEnumerator>();

    // Finds or creates the dispatcher; call it once from the main thread before other threads use it.
    public static UnityMainThreadDispatcher Instance()
    {
        if (instance == null) instance = FindObjectOfType<UnityMainThreadDispatcher>();
        if (instance == null)
        {
            var go = new GameObject("UnityMainThreadDispatcher");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<UnityMainThreadDispatcher>();
        }
        return instance;
    }

    public void Enqueue(IEnumerator action) => queue.Enqueue(action);

    void Update()
    {
        while (queue.TryDequeue(out var action)) StartCoroutine(action);
    }
}
