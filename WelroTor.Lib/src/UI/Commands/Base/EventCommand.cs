/*
 * Behavior that routes a named event of its host element to an ICommand. The event is found by
 * name through reflection, and a delegate of that event's handler type is bound to the private
 * ExecuteCommand. The handler is hooked when the behavior attaches, and hooked again whenever
 * Event changes. The command receives the sender, the event args and CommandParameter packed into
 * one object array.
 */
using System;
using System.Reflection;
using System.Windows;
using Microsoft.Xaml.Behaviors;


namespace WelroTor.Lib.UI.Commands.Base
{
    public class EventCommand
        : Behavior<FrameworkElement>
    {
        /// <summary>
        /// The delegate and event currently hooked, kept so the next AttachHandler can unhook them
        /// first.
        /// </summary>
        private Delegate _handler;
        private EventInfo _oldEvent;

        public static readonly DependencyProperty EventProperty =
            DependencyProperty.Register("Event", typeof(string), typeof(EventCommand), new PropertyMetadata(null, OnEventChanged));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(System.Windows.Input.ICommand), typeof(EventCommand));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(EventCommand));
        
        public string Event
        {
            get => (string) GetValue(EventProperty);
            set => SetValue(EventProperty, value);
        }

        public System.Windows.Input.ICommand Command
        {
            get => (System.Windows.Input.ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        private static void OnEventChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyProperty)
        {
            var behavior = (EventCommand)dependencyObject;

            // Before attachment there is no element yet, so OnAttached hooks the current Event
            // value instead.
            if (behavior.AssociatedObject != null)
                behavior.AttachHandler((string)dependencyProperty.NewValue);
        }

        protected override void OnAttached()
        {
            AttachHandler(Event);
        }

        private void AttachHandler(string eventName)
        {
            // Unhooking first stops the handler for the old event from still firing after Event
            // changes.
            if (_oldEvent != null)
                _oldEvent.RemoveEventHandler(AssociatedObject, _handler);

            if (string.IsNullOrEmpty(eventName))
                return;

            var eventInfo = AssociatedObject.GetType().GetEvent(eventName);
            var methodInfo = GetType().GetMethod("ExecuteCommand", BindingFlags.Instance | BindingFlags.NonPublic);
            if (eventInfo != null && methodInfo != null)
            {
                _handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, methodInfo);
                eventInfo.AddEventHandler(AssociatedObject, _handler);
                _oldEvent = eventInfo;
            }
            else
            {
                // A name that is not found on the element's runtime type throws instead of being
                // ignored.
                throw new ArgumentException("The event '" + eventName + "' was not found on type '" + AssociatedObject.GetType().Name + "'");
            }
        }

        private void ExecuteCommand(object sender, EventArgs eventArgs)
        {
            if (Command == null)
                return;

            // A command with (string, MouseWheelEventArgs) parameters can take its arguments from
            // this array by type search, for example from {element, args, "Hour"}.
            var parameters = new[] { sender, eventArgs, CommandParameter };
            if (Command.CanExecute(parameters))
                Command.Execute(parameters);
        }
    }
}
