// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served here): Behavior<T>, which WelroTor.Lib's
// EventCommand derives from, and the Interaction.Behaviors attached collection that XAML uses to
// attach it to an element.
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// A piece of behaviour attached to one element. A Freezable, so bindings on it see the
    /// element's DataContext once it sits in the element's Interaction.Behaviors.
    /// </summary>
    public abstract class Behavior : Animatable
    {
        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (AssociatedObject != null)
                throw new InvalidOperationException("The behavior is already attached.");
            AssociatedObject = dependencyObject;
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

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    /// <summary>
    /// A behaviour for elements of type T.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        public new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>
    /// The behaviours of one element; each added behaviour is attached to it.
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        internal BehaviorCollection(DependencyObject owner) =>
            ((INotifyCollectionChanged)this).CollectionChanged += (s, e) =>
            {
                foreach (Behavior behavior in e.NewItems ?? Array.Empty<Behavior>())
                    behavior.Attach(owner);
                foreach (Behavior behavior in e.OldItems ?? Array.Empty<Behavior>())
                    behavior.Detach();
            };

        protected override Freezable CreateInstanceCore() => throw new NotSupportedException();
    }

    /// <summary>
    /// The attached Behaviors collection: &lt;b:Interaction.Behaviors&gt; in XAML.
    /// </summary>
    public static class Interaction
    {
        // Registered under another name, so XAML goes through GetBehaviors, which creates the collection.
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            if (obj.GetValue(BehaviorsProperty) is not BehaviorCollection behaviors)
                obj.SetValue(BehaviorsProperty, behaviors = new BehaviorCollection(obj));
            return behaviors;
        }
    }
}
