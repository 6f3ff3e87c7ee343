// Stand-in for the library UnityMainThreadDispatcher: runs queued routines as coroutines on the main thread next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    private readonly Queue<IEnumerator> _queue = new Queue<IEnumerator>();

    public static UnityMainThreadDispatcher Instance()
    {
        var dispatcher = FindObjectOfType<UnityMainThreadDispatcher>();
        if (dispatcher == null)
            throw new InvalidOperationException("No UnityMainThreadDispatcher in the scene: add it to a GameObject.");
        return dispatcher;
    }

    public void Enqueue(IEnumerator action)
    {
        lock (_queue)
        {
            _queue.Enqueue(action);
        }
    }

    private void Update()
    {
        IEnumerator[] actions;
        lock (_queue)
        {
            actions = _queue.ToArray();
            _queue.Clear();
        }
        // Started outside the lock, so a routine may enqueue more (they run next frame).
        foreach (var action in actions)
            StartCoroutine(action);
    }
}
