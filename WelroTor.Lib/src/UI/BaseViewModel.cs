using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WelroTor.Lib.UI
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged when a property takes a new value.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Stores the value and raises PropertyChanged; false when the value is unchanged.
        /// </summary>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
