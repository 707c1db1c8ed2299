/*
 * Keeps a pool of pre-made event objects. Register deactivates and queues each one.
 * AllocateFreeObject activates one and tracks it as in use. Release resets and deactivates an
 * object, then returns it to the free queue.
 */
using System.Collections.Generic;
using System.Linq;
using Elbevo.Core.ECS.Entities;
using UnityEngine;

namespace Elbevo.Game
{
    public class EventPool<T, State> where T : MonoBehaviour, IEventObject<State> where State : IEvent
    {
        private readonly Queue<T> _freeObjects = new();
        private readonly List<T> _eventObjects = new();

        public void Register(T obj)
        {
            obj.gameObject.SetActive(false);
            _freeObjects.Enqueue(obj);
        }

        public void Clear()
        {
            _eventObjects.Clear();
            _freeObjects.Clear();
        }

        public T AllocateFreeObject()
        {
            // Throws if no free object is left, as Dequeue on an empty queue does.
            var obj = _freeObjects.Dequeue();
            obj.gameObject.SetActive(true);
            _eventObjects.Add(obj);
            return obj;
        }

        public void Release(T obj)
        {
            obj.Reset();
            obj.gameObject.SetActive(false);
            _freeObjects.Enqueue(obj);
            _eventObjects.Remove(obj);
        }
        public List<T> GetAllActive()
        {
            // Returns a copy, so callers can Release objects while iterating over the result.
            return _eventObjects.ToList();
        }
    }
}
