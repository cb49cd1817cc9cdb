/*
 * Creates NorthEventBus instances for each event type and takes ids from GlobalHelper.GetOnlyId.
 */
using CYDAREL.North.BaseCore.Utils;

namespace CYDAREL.North.BaseCore.EventBus
{
    public class NorthEventBusFactory : INorthEventBusFactory
    {
        static NorthEventBusFactory()
        {

        }

        public INorthEventBus<T> Create<T>() where T : INorthEvent => new NorthEventBus<T>();

        public string CreateId() => GlobalHelper.GetOnlyId();

        /// <summary>
        /// A fresh bus is enough here, because the handler list is static per event type, so a
        /// handler added here reaches buses that Create&lt;T&gt; makes later.
        /// </summary>
        public INorthEventBus<T> Subscriber<T>(Action<T> action) where T : INorthEvent
        {
            var eventBus = new NorthEventBus<T>();
            eventBus.Subscriber(action);
            return eventBus;
        }
        /// <summary>
        /// Removal matches handlers by delegate equality, so pass the delegate that was subscribed;
        /// if none matches, the list is unchanged.
        /// </summary>
        public INorthEventBus<T> UnSubscriber<T>(Action<T> action) where T : INorthEvent
        {
            var eventBus = new NorthEventBus<T>();
            eventBus.UnSubscriber(action);
            return eventBus;
        }
    }
}
