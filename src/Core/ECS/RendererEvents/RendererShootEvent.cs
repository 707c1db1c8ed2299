using Elbevo.Core.ECS.Entities;

namespace Elbevo.Core.ECS.RendererEvents
{
    /// <summary>
    /// A shot for the renderer to show with a pooled hit-scan object.
    /// </summary>
    public struct RendererShootEvent : IEvent
    {
    }
}
