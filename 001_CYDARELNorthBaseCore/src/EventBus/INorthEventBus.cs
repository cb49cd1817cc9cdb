/*
 * Declares a factory that hands out typed event buses and ids, and the bus contract for publishing
 * an event and adding or removing handlers.
 */
namespace CYDAREL.North.BaseCore.EventBus
{
    public interface INorthEventBusFactory
    {
        INorthEventBus<T> Create<T>() where T : INorthEvent;
        string CreateId();
        INorthEventBus<T> Subscriber<T>(Action<T> action) where T : INorthEvent;
        INorthEventBus<T> UnSubscriber<T>(Action<T> action) where T : INorthEvent;
    }

    public interface INorthEventBus<TEvent> where TEvent : INorthEvent
    {
        Task PublishAsync(TEvent data);
        void Subscriber(Action<TEvent> action);
        void UnSubscriber(Action<TEvent> action);
    }
}
