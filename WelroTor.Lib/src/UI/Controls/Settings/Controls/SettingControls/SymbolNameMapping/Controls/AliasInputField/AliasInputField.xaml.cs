using System;
using System.Windows.Controls;
using WelroTor.Lib.UI.Commands.Base;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.SymbolNameMapping.Controls.AliasInputField
{
    /// <summary>
    /// One symbol alias input of an alias set, with a button that asks the set to remove it.
    /// </summary>
    public partial class AliasInputField : UserControl
    {
        public AliasInputFieldViewModel Context => DataContext as AliasInputFieldViewModel;

        public AliasInputField()
        {
            InitializeComponent();
            DataContext = new AliasInputFieldViewModel(this);
        }
    }

    /// <summary>
    /// The alias text and whether it is valid (not a duplicate in its set).
    /// </summary>
    public class AliasInputFieldViewModel : BaseViewModel
    {
        private string _value = string.Empty;
        private bool _isValid = true;
        private RelayCommand _removeCommand;

        public event Action<AliasInputField> RemoveEvent;

        public AliasInputFieldViewModel(AliasInputField field) =>
            _removeCommand = new RelayCommand(_ => RemoveEvent?.Invoke(field));

        public RelayCommand RemoveCommand => _removeCommand;

        public string Value
        {
            get => _value;
            set => Set(ref _value, value);
        }

        public bool IsValid
        {
            get => _isValid;
            set => Set(ref _isValid, value);
        }
    }
}
