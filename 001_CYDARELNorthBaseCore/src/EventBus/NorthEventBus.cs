using CYDAREL.North.BaseCore.Utils;
using System.Dynamic;

namespace CYDAREL.North.BaseCore.EventBus
{
    public class NorthEventBus<TEvent> : INorthEventBus<TEvent> where TEvent : INorthEvent
    {
        /// <summary>
        /// Static per closed generic type, so every NorthEventBus&lt;TEvent&gt; instance for the
        /// same TEvent shares one handler list. A handler added through one instance is reached by
        /// PublishAsync on another.
        /// </summary>
        private static readonly Lazy<Cache<TEvent>> _Events = new(() => new()
        {
            Actions = new LinkedList<Action<TEvent>>(),
        });

        /// <summary>
        /// SupportsRecursion lets a thread that already holds this lock enter it again. Static like
        /// the handler list it guards, so every instance for the same TEvent takes the same lock.
        /// </summary>
        private static readonly ReaderWriterLockSlim _readWriteLock = new(LockRecursionPolicy.SupportsRecursion);

        public NorthEventBus()
        {
        }

        /// <summary>
        /// 发布事件
        /// </summary>
        /// <param name="data"></param>
        public async Task PublishAsync(TEvent data)
        {
            _readWriteLock.EnterReadLock();
            Action<TEvent>[] allEvent;
            try
            {
                // Publishes from a snapshot, so handlers added or removed meanwhile do not affect
                // this call. The lock is left before the await, which may resume on another thread.
                allEvent = _Events.Value.Actions.ToArray();
            }
            finally
            {
                if (_readWriteLock.IsReadLockHeld) _readWriteLock.ExitReadLock();
            }
            // Task.WhenAny finishes when the first handler completes. The others keep running
            // on the thread pool after this returns. With no handlers, nothing starts.
            if (allEvent.Count() > 0)
                await Task.WhenAny(allEvent.Select(action => Task.Factory.StartNew(() =>
                {
                    // Handler exceptions are discarded, so one failing handler neither faults
                    // the others nor reaches the publisher.
                    try
                    {
                        action(data);

                    }
                    catch
                    {
                    }
                })));
        }

        /// <summary>
        /// 订阅事件
        /// </summary>
        /// <param name="action"></param>
        public void Subscriber(Action<TEvent> action)
        {
            _readWriteLock.EnterWriteLock();
            try
            {
                // Adding the same action twice makes it run twice per publish.
                _Events.Value.Actions.AddLast(action);
            }
            finally
            {
                if (_readWriteLock.IsWriteLockHeld) _readWriteLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 取消订阅事件
        /// </summary>
        /// <param name="action"></param>
        public void UnSubscriber(Action<TEvent> action)
        {
            _readWriteLock.EnterWriteLock();
            try
            {
                // Removes only the first equal delegate. Nothing happens if it is absent.
                _Events.Value.Actions.Remove(action);
            }
            finally
            {
                if (_readWriteLock.IsWriteLockHeld) _readWriteLock.ExitWriteLock();
            }
        }

        private class Cache<TCache>
        {
            public LinkedList<Action<TCache>> Actions;
        }
    }
}
