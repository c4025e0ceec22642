/*
 * Pairs a checkbox view model with a list of info lines for display, keeping only lines that have
 * text.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace WelroTor.Lib.UI.Controls.InfoBoxWithCheckbox
{
    public class InfoBoxWithCheckboxViewModel: BaseViewModel
    {
        private Checkbox.CheckboxViewModel _checkboxContext;
        public ObservableCollection<string> InfoItems { get; set; }

        public Checkbox.CheckboxViewModel CheckboxContext
        {
            get { return _checkboxContext; }
            set { Set(ref _checkboxContext, value); }
        }

        public InfoBoxWithCheckboxViewModel(Checkbox.CheckboxViewModel cbContext, params string[] info)
        {
            CheckboxContext = cbContext;
            // Null and empty entries are dropped, so ("A", "", null, "B") yields two items.
            InfoItems = new ObservableCollection<string>(info.Where(i => !string.IsNullOrEmpty(i)));
        }
    }
}
