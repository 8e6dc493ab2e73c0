// Stand-in for Microsoft.Xaml.Behaviors.Wpf: small working replacement written from this project's callers.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior : DependencyObject
    {
        public DependencyObject? AssociatedObject { get; private set; }

        public void Attach(DependencyObject associatedObject)
        {
            if (ReferenceEquals(associatedObject, AssociatedObject)) return;
            if (AssociatedObject is not null) throw new InvalidOperationException("The behavior is already attached to another object.");
            AssociatedObject = associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            if (AssociatedObject is null) return;
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }
        protected virtual void OnDetaching() { }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        /// <summary>
        /// Unlike the library, Attach never checks the object's type, so a wrong object fails here
        /// with InvalidCastException.
        /// </summary>
        public new T AssociatedObject => (T)base.AssociatedObject!;
    }
}
