// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served here): the Behavior<T> members that
// WelroTor.Lib's EventCommand uses.
using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// A piece of behaviour attached to one element of type T.
    /// </summary>
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        public T AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (AssociatedObject != null)
                throw new InvalidOperationException("The behavior is already attached.");
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
