using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;


namespace WelroTor.Lib.UI.Commands.Base
{
    /// <summary>
    /// Relay command doesn't take parameters.
    /// </summary>
    public class RelayCommand : ICommand
    {
        /// <summary>
        /// Re-evaluation follows CommandManager.RequerySuggested, which holds handlers weakly; this
        /// class never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public void Execute(object e)
        {
            _execute.Invoke(e);
        }

        public bool CanExecute(object e)
        {
            // Without a predicate the command is always executable.
            return _canExecute?.Invoke(e) ?? true;
        }
    }

    /// <summary>
    /// Relay command takes one parameter.
    /// </summary>
    /// <typeparam name="T">Command parameter type.</typeparam>
    public class RelayCommand<T>
        : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;
        /// <summary>
        /// Expected types, used to pick values out of an object-array parameter such as the one
        /// EventCommand sends.
        /// </summary>
        private readonly Type[] _types = { typeof(T) };

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public void Execute(object parameter)
        {
            // An unresolved parameter gives T its default.
            if(RelayCommandHelper.TryGetParameters(parameter, _types, out var parameters))
                _execute.Invoke((T)parameters![0]);
            else
                _execute.Invoke(default);
        }

        public bool CanExecute(object parameter)
        {
            if (_canExecute == null)
                return true;

            return RelayCommandHelper.TryGetParameters(parameter, _types, out var parameters) ?
                _canExecute.Invoke((T) parameters[0]) :
                _canExecute.Invoke(default);
        }
    }

    /// <summary>
    /// Relay command takes two parameters.
    /// </summary>
    /// <typeparam name="T1">First command parameter type.</typeparam>
    /// <typeparam name="T2">Second command parameter type.</typeparam>
    public class RelayCommand<T1, T2>
        : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        private readonly Action<T1, T2> _execute;
        private readonly Func<T1, T2, bool> _canExecute;
        private readonly Type[] _types = { typeof(T1), typeof(T2) };

        public RelayCommand(Action<T1, T2> execute, Func<T1, T2, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public void Execute(object parameter)
        {
            if (RelayCommandHelper.TryGetParameters(parameter, _types, out var parameters))
                _execute.Invoke((T1) parameters![0], (T2) parameters[1]);
            else
                _execute.Invoke(default, default);
        }

        public bool CanExecute(object parameter)
        {
            if (_canExecute == null)
                return true;

            return RelayCommandHelper.TryGetParameters(parameter, _types, out var parameters) ?
                _canExecute.Invoke((T1) parameters![0], (T2) parameters[1]) :
                _canExecute.Invoke(default, default);
        }
    }

    /// <summary>
    /// Relay command takes three parameters.
    /// </summary>
    /// <typeparam name="T1">First command parameter type.</typeparam>
    /// <typeparam name="T2">Second command parameter type.</typeparam>
    /// <typeparam name="T3">Third command parameter type.</typeparam>
    public class RelayCommand<T1, T2, T3>
        : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        private readonly Action<T1, T2, T3> _execute;
        private readonly Func<T1, T2, T3, bool> _canExecute;
        private readonly Type[] _types = { typeof(T1), typeof(T2), typeof(T3) };

        public RelayCommand(Action<T1, T2, T3> execute, Func<T1, T2, T3, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public void Execute(object parameter)
        {
            if (RelayCommandHelper.TryGetParameters(parameter, _types, out var parameters))
                _execute.Invoke((T1) parameters![0], (T2) parameters[1], (T3) parameters[2]);
            else
                _execute.Invoke(default, default, default);
        }

        public bool CanExecute(object parameter)
        {
            if (_canExecute == null)
                return true;

            return RelayCommandHelper.TryGetParameters(parameter, _types, out var parameters) ?
                _canExecute.Invoke((T1) parameters![0], (T2) parameters[1], (T3) parameters[2]) :
                _canExecute.Invoke(default, default, default);
        }
    }

    /// <summary>
    /// Helper for converts command parameter object to types.
    /// </summary>
    public static class RelayCommandHelper
    {
        /// <summary>
        /// Returns true only when every expected slot resolved to a non-null value. Example: {Button, MouseButtonEventArgs, "Hour"} with types {string,
        /// MouseEventArgs}. Button is not in the first position's type, so the search path runs.
        /// "Hour" matches string, and MouseButtonEventArgs matches as a subclass.
        /// </summary>
        public static bool TryGetParameters(object parameter, Type[] types, out object[]? parameters)
        {
            // A single value that is not an object[] is taken as a one-item array.
            if (parameter is not object[] objects)
                objects = new[] { parameter };
            parameters = CheckTypeError(objects, types) ?
                ParseType(objects, types) :
                objects.Take(types.Length).ToArray();

            // The comparison with false makes a null array count as failure.
            return parameters?.Any(p => p == null) == false;
        }

        /// <summary>
        /// True when some expected type is not at its own index, or occurs zero times or more than
        /// once by exact type. Subclasses do not count here, so derived event args always force the
        /// search path.
        /// </summary>
        private static bool CheckTypeError(System.Collections.Generic.IList<object> parameters, System.Collections.Generic.IEnumerable<Type> types)
        {
            return types.Where((t, i) => i >= parameters.Count || parameters[i]?.GetType() != t ||
                                         parameters.Count(p => p?.GetType() == t) != 1).Any(); 
        }

        /// <summary>
        /// Method provide types to the command parameter.
        /// </summary>
        /// <param name="parameters">Commands parameters.</param>
        /// <param name="types">Required types.</param>
        /// <returns>Typed commands parameters.</returns>
        private static object[] ParseType(object[] parameters, System.Collections.Generic.IReadOnlyList<Type> types)
        {
            // For each expected type, the first exact match in array order wins. Otherwise the
            // first item whose type, or an ancestor element's type, equals the expected type,
            // derives from it or implements it. Unmatched slots stay null.
            var result = new object[types.Count];

            for (var i = 0; i < types.Count; i++)
            {
                foreach (var parameter in parameters.Where(p => p != null))
                {
                    if (types[i] == parameter.GetType())
                    {
                        result[i] = parameter; break;
                    }
                    object? value = parameter;
                    while (result[i] == null && value != null)
                    {
                        var type = value.GetType();
                        if (type == types[i])
                            result[i] = Convert.ChangeType(value, types[i]);
                        else if (type.IsSubclassOf(types[i]) || type.GetInterfaces().Any(x => x == types[i]))
                            result[i] = value;
                        else
                        {
                            // Only FrameworkElements climb the tree, logical parent first and
                            // visual otherwise. Any other item that does not match ends the search
                            // for that item.
                            value = value is FrameworkElement fe ?
                                fe.Parent is FrameworkElement fre ? fre : fe.GetParent() :
                                null;
                        }
                    }

                    if (result[i] != null)
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Extension method returns the visual tree parent element of the specified element, regardless of its type.
        /// </summary>
        public static DependencyObject GetParent(this DependencyObject source)
        {
            var parent = VisualTreeHelper.GetParent(source);
            // ReSharper disable once InvertIf
            if (parent == null)
            {
                // We can't find a parent using the visual tree.
                // Let's try the logical tree then.
                parent = source switch
                {
                    FrameworkElement fe => fe.Parent,
                    FrameworkContentElement fce => fce.Parent,
                    _ => (DependencyObject?) null
                };
            }
            // Returns null at the tree root despite the suppression operator; ParseType stops
            // climbing on null.
            return parent!;
        }
    }
}
