// Stand-in for Prism (Prism.Core Events): small working replacement written from this project's callers.
using System.Reflection;

namespace Prism.Events
{
    // The only option the callers name: subscribers run on the publishing thread.
    public enum ThreadOption { PublisherThread }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>One instance of each event type.</summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new();

        /// <summary>
        /// Prism's aggregator also gives each new event the SynchronizationContext captured when
        /// the aggregator was built, but the events in this stub hold none.
        /// </summary>
        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                    _events[typeof(TEventType)] = existing = new TEventType();
                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
        /// <summary>A subscriber delegate held strongly, or weakly (target only) when not kept alive.</summary>
        protected sealed class Subscription
        {
            private readonly Delegate? _strong;
            private readonly WeakReference? _target;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;

            public Subscription(Delegate action, bool keepAlive)
            {
                _method = action.Method;
                _delegateType = action.GetType();
                // Static methods have no target to lose, so they are always held.
                if (keepAlive || action.Target is null) _strong = action;
                else _target = new WeakReference(action.Target);
            }

            public Delegate? Action => _strong ?? (_target?.Target is { } target ? Delegate.CreateDelegate(_delegateType, target, _method) : null);

            public bool Matches(Delegate action) =>
                _method == action.Method && (_strong is not null ? Equals(_strong.Target, action.Target) : ReferenceEquals(_target!.Target, action.Target));
        }

        private readonly List<Subscription> _subscriptions = new();

        protected void InternalSubscribe(Subscription subscription)
        {
            lock (_subscriptions) _subscriptions.Add(subscription);
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (_subscriptions)
            {
                var index = _subscriptions.FindIndex(s => s.Matches(action));
                if (index >= 0) _subscriptions.RemoveAt(index);
            }
        }

        /// <summary>Runs every live subscriber on the publishing thread; dead ones are dropped.</summary>
        protected void InternalPublish(object?[] arguments)
        {
            var live = new List<Delegate>();
            lock (_subscriptions)
            {
                foreach (var subscription in _subscriptions.ToList())
                {
                    if (subscription.Action is { } action) live.Add(action);
                    else _subscriptions.Remove(subscription);
                }
            }

            foreach (var action in live)
            {
                try { action.DynamicInvoke(arguments); }
                catch (TargetInvocationException ex) when (ex.InnerException is not null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        /// <summary>
        /// Unlike Prism, the threadOption argument is ignored and no SubscriptionToken is returned.
        /// </summary>
        public void Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false) =>
            InternalSubscribe(new Subscription(action, keepSubscriberReferenceAlive));

        public virtual void Publish() => InternalPublish(Array.Empty<object?>());
        public virtual void Unsubscribe(Action subscriber) => InternalUnsubscribe(subscriber);
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false) =>
            InternalSubscribe(new Subscription(action, keepSubscriberReferenceAlive));

        public virtual void Publish(TPayload payload) => InternalPublish(new object?[] { payload });
        public virtual void Unsubscribe(Action<TPayload> subscriber) => InternalUnsubscribe(subscriber);
    }
}
