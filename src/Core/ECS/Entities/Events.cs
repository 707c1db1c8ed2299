namespace Elbevo.Core.ECS.Entities
{
    public interface IEvent
    {
    }

    /// <summary>
    /// A pooled object that shows one event of TState and is reset before it returns to the pool.
    /// </summary>
    public interface IEventObject<TState>
    {
        void Reset();
    }
}
