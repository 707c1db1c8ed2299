/*
 * Empty component used as the object pool's inactive buddy prefab.
 */
using UnityEngine;

namespace Elbevo.Game.Gameplay.Buddy
{
    public class BuddyController : MonoBehaviour
    {
    }
}
