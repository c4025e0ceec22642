/*
 * Backs a checkbox whose derived IsCheckedEnabledProperty is true only when the box is both
 * checked and enabled. Setting either input recomputes it, and CheckedEnabledChanged reports the
 * new value each time it actually flips.
 */
namespace WelroTor.Lib.UI.Controls.Checkbox
{
    using System;

    public class CheckboxViewModel : BaseViewModel
    {
        #region Events

        public event Action<bool> CheckedEnabledChanged; 

        #endregion

        #region Properties


        private bool _isCheckedProperty;
        public bool IsCheckedProperty
        {
            get
            {
                return this._isCheckedProperty;
            }
            set
            {
                this.Set(ref this._isCheckedProperty, value);

                // Recomputed even when Set saw no change; the derived setter filters out repeats.
                this.IsCheckedEnabledProperty = this.IsCheckedProperty && this.IsEnabledProperty;
            }
        }

        private string _checkboxTextProperty;
        public string CheckboxTextProperty
        {
            get
            {
                return this._checkboxTextProperty;
            }
            set
            {
                this.Set(ref this._checkboxTextProperty, value);
            }
        }
        /// <summary>
        /// Starts enabled, so checking the box alone makes the derived flag true.
        /// </summary>
        private bool _isEnabledProperty = true;
        public bool IsEnabledProperty
        {
            get
            {
                return this._isEnabledProperty;
            }
            set
            {
                this.Set(ref this._isEnabledProperty, value);

                this.IsCheckedEnabledProperty = this.IsCheckedProperty && this.IsEnabledProperty;
            }
        }

        private bool _isCheckedEnabledProperty;
        public bool IsCheckedEnabledProperty
        {
            get
            {
                return this._isCheckedEnabledProperty;
            }
            set
            {
                // Raised only when Set reports a change, so subscribers never receive the same
                // value twice in a row.
                if (this.Set(ref this._isCheckedEnabledProperty, value))
                {
                    this.CheckedEnabledChanged?.Invoke(value);
                }
            }
        }

        #endregion 
    }
}
