/*
 * Empty component used as the object pool's inactive vehicle prefab.
 */
using UnityEngine;

namespace Elbevo.Game.Gameplay
{
    public class VehicleScript : MonoBehaviour
    {
    }
}
