using System.Collections.Generic;
using UnityEngine;

namespace Elbevo.Game
{
    /// <summary>
    /// Pool for the objects that show simulated entities of TState; objects are only created up
    /// front and never instantiated on demand.
    /// </summary>
    public class ObjectPool<T, TState> where T : MonoBehaviour
    {
        private readonly Queue<T> _freeObjects = new();

        public void Register(T obj)
        {
            obj.gameObject.SetActive(false);
            _freeObjects.Enqueue(obj);
        }

        public void Clear()
        {
            _freeObjects.Clear();
        }
    }
}
