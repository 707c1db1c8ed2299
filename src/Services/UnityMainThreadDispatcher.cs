/*
 * Lets any thread queue work that one surviving MonoBehaviour then runs on Unity's main thread in
 * Update, logging failures instead of letting them escape.
 */
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace Elbevo.Services
{
    public class UnityMainThreadDispatcher : MonoBehaviour
    {
        public static UnityMainThreadDispatcher Instance { get; set; }
        /// <summary>
        /// Static and concurrent, so every thread and instance shares one queue, and items survive
        /// a duplicate instance being destroyed.
        /// </summary>
        private static readonly ConcurrentQueue<Action> s_executionQueue = new ConcurrentQueue<Action>();

        private void Awake()
        {
            // Unity's overloaded truth test treats a destroyed instance as absent. A second live
            // instance destroys its whole GameObject and keeps the first.
            if (Instance && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
        }

        public void Enqueue(Action action)
        {
            s_executionQueue.Enqueue(action);
        }

        private void Update()
        {
            // Drains until the queue is empty, so actions queued while draining run in the same
            // frame. A throwing action is logged and the remaining actions still run.
            while (s_executionQueue.TryDequeue(out var action))
            {
                try
                {
                    action.Invoke();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }
    }
}
