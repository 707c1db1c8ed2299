/*
 * Pooled object for shot events; its Reset has no state to clear.
 */
using Elbevo.Core.ECS.Entities;
using Elbevo.Core.ECS.RendererEvents;
using UnityEngine;

namespace Elbevo.Game.Gameplay
{
    public class HitScanScript : MonoBehaviour, IEventObject<RendererShootEvent>
    {
        public void Reset()
        {
        }
    }
}
