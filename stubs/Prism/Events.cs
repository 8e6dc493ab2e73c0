// Stand-in for Prism (Prism.Core Events): small working replacement written from this project's callers.
using System.Reflection;

namespace Prism.Events
{
    public enum ThreadOption { PublisherThread, UIThread, BackgroundThread }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>One instance of each event type; events dispatch UIThread subscriptions to the context current at creation.</summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new();
        private readonly SynchronizationContext? _synchronizationContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                    _events[typeof(TEventType)] = existing = new TEventType { SynchronizationContext = _synchronizationContext };
                return (TEventType)existing;
            }
        }
    }

    public sealed class SubscriptionToken : IEquatable<SubscriptionToken>, IDisposable
    {
        private readonly Guid _token = Guid.NewGuid();
        private Action<SubscriptionToken>? _unsubscribe;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribe) => _unsubscribe = unsubscribe;

        public bool Equals(SubscriptionToken? other) => other is not null && _token == other._token;
        public override bool Equals(object? obj) => obj is SubscriptionToken other && Equals(other);
        public override int GetHashCode() => _token.GetHashCode();

        public void Dispose()
        {
            _unsubscribe?.Invoke(this);
            _unsubscribe = null;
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

            public Subscription(Delegate action, ThreadOption threadOption, bool keepAlive, Delegate? filter)
            {
                _method = action.Method;
                _delegateType = action.GetType();
                // Static methods have no target to lose, so they are always held.
                if (keepAlive || action.Target is null) _strong = action;
                else _target = new WeakReference(action.Target);
                ThreadOption = threadOption;
                Filter = filter;
                Token = null!;
            }

            public SubscriptionToken Token { get; set; }
            public ThreadOption ThreadOption { get; }
            public Delegate? Filter { get; }

            public Delegate? Action => _strong ?? (_target?.Target is { } target ? Delegate.CreateDelegate(_delegateType, target, _method) : null);

            public bool Matches(Delegate action) =>
                _method == action.Method && (_strong is not null ? Equals(_strong.Target, action.Target) : ReferenceEquals(_target!.Target, action.Target));
        }

        private readonly List<Subscription> _subscriptions = new();

        public SynchronizationContext? SynchronizationContext { get; set; }

        protected SubscriptionToken InternalSubscribe(Subscription subscription)
        {
            subscription.Token = new SubscriptionToken(Unsubscribe);
            lock (_subscriptions) _subscriptions.Add(subscription);
            return subscription.Token;
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions) _subscriptions.RemoveAll(s => s.Token.Equals(token));
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (_subscriptions)
            {
                var index = _subscriptions.FindIndex(s => s.Matches(action));
                if (index >= 0) _subscriptions.RemoveAt(index);
            }
        }

        /// <summary>Runs every live subscriber whose filter passes, on the thread its option names; dead ones are dropped.</summary>
        protected void InternalPublish(object?[] arguments)
        {
            var live = new List<(Delegate Action, Subscription Subscription)>();
            lock (_subscriptions)
            {
                foreach (var subscription in _subscriptions.ToList())
                {
                    if (subscription.Action is { } action) live.Add((action, subscription));
                    else _subscriptions.Remove(subscription);
                }
            }

            foreach (var (action, subscription) in live)
            {
                if (subscription.Filter is { } filter && !(bool)filter.DynamicInvoke(arguments)!) continue;
                switch (subscription.ThreadOption)
                {
                    case ThreadOption.UIThread when SynchronizationContext is { } context && context != SynchronizationContext.Current:
                        context.Post(_ => action.DynamicInvoke(arguments), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => action.DynamicInvoke(arguments));
                        break;
                    default:
                        Invoke(action, arguments);
                        break;
                }
            }
        }

        private static void Invoke(Delegate action, object?[] arguments)
        {
            try { action.DynamicInvoke(arguments); }
            catch (TargetInvocationException ex) when (ex.InnerException is not null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false) =>
            InternalSubscribe(new Subscription(action, threadOption, keepSubscriberReferenceAlive, null));

        public virtual void Publish() => InternalPublish(Array.Empty<object?>());
        public virtual void Unsubscribe(Action subscriber) => InternalUnsubscribe(subscriber);
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread,
            bool keepSubscriberReferenceAlive = false, Predicate<TPayload>? filter = null) =>
            InternalSubscribe(new Subscription(action, threadOption, keepSubscriberReferenceAlive, filter));

        public virtual void Publish(TPayload payload) => InternalPublish(new object?[] { payload });
        public virtual void Unsubscribe(Action<TPayload> subscriber) => InternalUnsubscribe(subscriber);
    }
}
