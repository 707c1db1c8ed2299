/*
 * Empty component used as the object pool's inactive base prefab.
 */
using UnityEngine;

namespace Elbevo.Game.Gameplay
{
    public class BaseManager : MonoBehaviour
    {
    }
}
