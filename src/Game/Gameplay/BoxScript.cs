/*
 * Empty component used as the object pool's inactive box prefab.
 */
using UnityEngine;

namespace Elbevo.Game.Gameplay
{
    public class BoxScript : MonoBehaviour
    {
    }
}
