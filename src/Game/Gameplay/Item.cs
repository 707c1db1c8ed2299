/*
 * Empty component used as the object pool's inactive item prefab.
 */
using UnityEngine;

namespace Elbevo.Game.Gameplay
{
    public class Item : MonoBehaviour
    {
    }
}
