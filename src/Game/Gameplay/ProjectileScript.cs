/*
 * Empty component used as the object pool's inactive projectile prefab.
 */
using UnityEngine;

namespace Elbevo.Game.Gameplay
{
    public class ProjectileScript : MonoBehaviour
    {
    }
}
