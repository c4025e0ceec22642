/*
 * Shows one receiver's label and lot multiplier, with the view model reporting each changed value
 * through ValueChange so a parent can track it.
 */
using System.Windows.Controls;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.MultiplyLotSize.Controls
{
    public partial class TerminalLotSizeItem
    {

        #region Properties

        public TerminalLotSizeItemViewModel Context => DataContext as TerminalLotSizeItemViewModel;

        #endregion


        public TerminalLotSizeItem(TerminalLotSizeItemViewModel context)
        {
            InitializeComponent();
            DataContext = context;
        }
    }

    public class TerminalLotSizeItemViewModel : BaseViewModel
    {
        private string _label;
        private double _value;
        public event System.Action<double> ValueChange;

        #region Properties

        public string Label
        {
            get => _label;
            set => Set(ref _label, value);
        }

        public double Value
        {
            get => _value;
            set
            {
                // The event fires only when Set reports a change, so writing the same value again
                // raises nothing.
                if (Set(ref _value, value))
                {
                    ValueChange?.Invoke(value);
                }
            }
        }

        #endregion


        public TerminalLotSizeItemViewModel(string label, double value)
        {
            Label = label;
            // No handler can be attached yet during construction, so this initial assignment
            // reaches no listener.
            Value = value;
        }
    }
}
