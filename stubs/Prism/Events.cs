// Replacement for the Prism library's event aggregator (Prism is not served here): only what src/ calls.
namespace Prism.Events
{
    /// <summary>
    /// Prism's ThreadOption also has BackgroundThread, but this stub offers only publisher-thread
    /// and UI-thread delivery.
    /// </summary>
    public enum ThreadOption
    {
        PublisherThread,
        UIThread
    }

    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
    }

    /// <summary>
    /// Keeps one event object per type. UIThread subscribers run through the SynchronizationContext
    /// current when the aggregator was made, or inline when there was none.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext uiContext = SynchronizationContext.Current;

        public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEvent), out var existing))
                {
                    existing = new TEvent { SynchronizationContext = uiContext };
                    events.Add(typeof(TEvent), existing);
                }
                return (TEvent)existing;
            }
        }
    }

    public abstract class EventBase
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        public SynchronizationContext SynchronizationContext { get; set; }

        /// <summary>
        /// Prism throws InvalidOperationException when a UIThread subscription is made on an
        /// aggregator built without a SynchronizationContext. This stub accepts such a subscription
        /// instead, and the handler later runs inline on the publishing thread.
        /// </summary>
        protected SubscriptionToken InternalSubscribe(Action<object> action, ThreadOption threadOption)
        {
            var subscription = new Subscription(action, threadOption);
            lock (subscriptions)
            {
                subscriptions.Add(subscription);
            }
            subscription.Token = new SubscriptionToken(() => { lock (subscriptions) { subscriptions.Remove(subscription); } });
            return subscription.Token;
        }

        /// <summary>
        /// Iterates a snapshot in subscription order, so handlers may subscribe or unsubscribe while
        /// the event is being published.
        /// </summary>
        protected void InternalPublish(object payload)
        {
            Subscription[] snapshot;
            lock (subscriptions)
            {
                snapshot = subscriptions.ToArray();
            }
            foreach (var subscription in snapshot)
            {
                switch (subscription.ThreadOption)
                {
                    case ThreadOption.UIThread when SynchronizationContext != null:
                        SynchronizationContext.Post(_ => subscription.Invoke(payload), null);
                        break;
                    default:
                        subscription.Invoke(payload);
                        break;
                }
            }
        }

        private sealed class Subscription
        {
            private readonly Action<object> action;

            public Subscription(Action<object> action, ThreadOption threadOption)
            {
                this.action = action;
                ThreadOption = threadOption;
            }

            public ThreadOption ThreadOption { get; }
            public SubscriptionToken Token { get; set; }

            // A subscriber removed after the publish began is skipped.
            public void Invoke(object payload)
            {
                if (!Token.IsDisposed)
                {
                    action(payload);
                }
            }
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption) =>
            Subscribe(action, threadOption, false);

        /// <summary>
        /// Subscribers are always held strongly; tokens are disposed explicitly.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive) =>
            InternalSubscribe(payload => action((TPayload)payload), threadOption);

        public void Publish(TPayload payload) => InternalPublish(payload);
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption) =>
            InternalSubscribe(_ => action(), threadOption);

        public void Publish() => InternalPublish(null);
    }

    public sealed class SubscriptionToken : IDisposable
    {
        private readonly Action unsubscribe;

        public SubscriptionToken(Action unsubscribe)
        {
            this.unsubscribe = unsubscribe;
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                unsubscribe();
            }
        }
    }
}
