/*
 * Tracks whether a component is being picked, along with the state before the latest change and a
 * screen context holding a view orientation. Entering or leaving the pick state updates the
 * contexts and publishes events through Prism's event aggregator. The event classes are internal,
 * so outside code subscribes through the Subscribe methods. The state counts as active while the
 * current component id is non-empty.
 */
using MILAVEX.CaseDesigner.Models;

using Prism.Events;

using System;

namespace MILAVEX.CaseDesigner.Core
{
    internal class EnterPickStateEvent : PubSubEvent<PickStateContext>
    {
    }

    internal class PickStateScreenContextChangedEvent : PubSubEvent<PickStateScreenContext>
    {
    }

    internal class ExitPickStateEvent : PubSubEvent
    {
    }

    /// <summary>
    /// ComponentId can be set only through Create.
    /// </summary>
    public struct PickStateContext
    {
        public string ComponentId { get; private set; }
        public StringId NavigationItemId { get; set; }
        public PickStateAction Action { get; set; }

        public static PickStateContext Create(string componentId, StringId navigationItemId, PickStateAction action = PickStateAction.PickAndPlace)
            => new()
            {
                ComponentId = componentId,
                NavigationItemId = navigationItemId,
                Action = action,
            };
    }

    /// <summary>
    /// Equality depends only on ViewOrientation.
    /// </summary>
    public struct PickStateScreenContext : IEquatable<PickStateScreenContext>
    {
        public CaseView ViewOrientation { get; private set; }

        public static PickStateScreenContext Create(CaseView viewOrientation = CaseView.Home)
            => new()
            {
                ViewOrientation = viewOrientation
            };

        public readonly bool Equals(PickStateScreenContext pickStateScreenContext)
            => pickStateScreenContext.ViewOrientation == ViewOrientation;

        public override readonly int GetHashCode() => ViewOrientation.GetHashCode();

        public override readonly bool Equals(object? obj)
            => obj is PickStateScreenContext other && Equals(other);

        public static bool operator ==(PickStateScreenContext left, PickStateScreenContext right) => left.Equals(right);

        public static bool operator !=(PickStateScreenContext left, PickStateScreenContext right) => !(left == right);
    }

    internal class PickStateService : IPickStateService
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly INavigationService _navigationService;
        private PickStateContext _previousState = PickStateContext.Create("", null, PickStateAction.None);
        private PickStateScreenContext _screenContext = PickStateScreenContext.Create();

        public PickStateContext PreviousState => _previousState;

        public PickStateScreenContext CurrentScreenContext
        {
            get => _screenContext; set
            {
                // Publishes only on a real change; setting Home while Home is already current
                // raises no event.
                if (_screenContext.Equals(value))
                    return;
                _screenContext = value;
                _eventAggregator.GetEvent<PickStateScreenContextChangedEvent>().Publish(_screenContext);
            }
        }

        public PickStateContext CurrentState { get; private set; } = PickStateContext.Create("", null, PickStateAction.None);

        /// <summary>
        /// A null componentId passed to EnterPickState makes this throw, because Length is read
        /// directly.
        /// </summary>
        public bool IsActive => CurrentState.ComponentId.Length > 0;

        public string SelectedCode => CurrentState.ComponentId;

        public PickStateService(IEventAggregator eventAggregator, INavigationService navigationService)
        {
            _eventAggregator = eventAggregator;
            _navigationService = navigationService;
        }

        public void EnterPickState(string componentId, PickStateAction action = PickStateAction.PickAndPlace, CaseView viewOrientation = CaseView.Home)
        {
            _previousState = PickStateContext.Create(CurrentState.ComponentId, CurrentState.NavigationItemId, CurrentState.Action);
            // Records the navigation item that is current at the moment of entry.
            CurrentState = PickStateContext.Create(componentId, _navigationService.CurrentNavigationItemId, action);


            // A non-Move entry that directly follows a Move keeps the Move's orientation. Example:
            // entering Move with orientation V and then PickAndPlace with Home leaves the screen
            // context at V.
            if (action == PickStateAction.Move)
            {
                CurrentScreenContext = PickStateScreenContext.Create(viewOrientation);
            }
            else if (_previousState.Action != PickStateAction.Move)
            {
                CurrentScreenContext = PickStateScreenContext.Create(viewOrientation);
            }
            // Published after any screen-context change event, so those subscribers are notified
            // first.
            _eventAggregator.GetEvent<EnterPickStateEvent>().Publish(CurrentState);
        }

        public void ExitPickState()
        {
            _previousState = PickStateContext.Create(CurrentState.ComponentId, CurrentState.NavigationItemId, CurrentState.Action);
            CurrentState = PickStateContext.Create("", null, PickStateAction.None);
            // Resets the orientation to Home, which publishes a change event only if it was not
            // Home already. That happens before the exit event.
            CurrentScreenContext = PickStateScreenContext.Create();
            _eventAggregator.GetEvent<ExitPickStateEvent>().Publish();
        }

        /// <summary>
        /// Prism's overload without extra arguments keeps only a weak reference to the delegate, so
        /// subscribers must keep its target alive.
        /// </summary>
        public void SubscribeEnterPickState(Action<PickStateContext> enterPickState)
        {
            _eventAggregator.GetEvent<EnterPickStateEvent>().Subscribe(enterPickState);
        }

        public void SubscribeExitPickState(Action exitPickState)
        {
            _eventAggregator.GetEvent<ExitPickStateEvent>().Subscribe(exitPickState);
        }


        public void SubscribePickStateScreenContextChanged(Action<PickStateScreenContext> pickStateScreenModeChanged)
        {
            _eventAggregator.GetEvent<PickStateScreenContextChangedEvent>().Subscribe(pickStateScreenModeChanged);
        }
    }
}
