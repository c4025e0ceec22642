/*
 * Backs the symbol name mapping setting. The stored mapping text is parsed into an AliasList of
 * Alias rows, which are edited in a modal list viewer. OpenModal builds a ListViewerViewModel over
 * the current collection with an AliasInputSet as its add control. It copies the edited rows back
 * only when the dialog returns true. By default, entries are separated by ';' and the names within
 * an entry by ' = ', as in 'a = b = c'.
 */
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.ListViewer;
using WelroTor.Lib.UI.Controls.ListViewer.ViewModels;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.SymbolNameMapping.Controls.AliasInputSet;
using WelroTor.Lib.UI.Windows.Modal;
using Common.Localization;
using System;
using System.Linq;
using System.Text;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.SymbolNameMapping
{
    public class SymbolNameMappingViewModel : BaseViewModel
    {
        private RelayCommand _changeClickCommand = null;

        #region Localize

        public static LocalizationItem ModalTitle = new LocalizationItem("Symbol name mapping", nameof(ModalTitle));
        public static LocalizationItem ButtonAdd = new LocalizationItem("Add", nameof(ButtonAdd));

        public static LocalizationItem HeaderOne = new LocalizationItem("Currency", nameof(HeaderOne));
        public static LocalizationItem HeaderTwo = new LocalizationItem("Lot multiplier", nameof(HeaderTwo));

        public static LocalizationItem AddThenApply = new LocalizationItem("Add then Apply?", nameof(AddThenApply));

        #endregion

        #region Modal

        public RelayCommand ChangeClickCommand =>
            _changeClickCommand ??= new RelayCommand((object _) =>
            {
                OpenModal();
            });

        /// <summary>
        /// SymbolNameMapping.Save serializes this collection into the receiver data.
        /// </summary>
        public AliasList AliasCollection { get; set; }

        #endregion

        #region Init

        /// <summary>
        /// The receiver's SymbolsMapping is read through its ToString, and that text is what
        /// AliasList parses.
        /// </summary>
        public SymbolNameMappingViewModel(BaseReceiverData data) => AliasCollection = new AliasList(data.SymbolsMapping.ToString());

        #endregion

        #region Handlers

        private Alias CreateAlias(string[] values) => new Alias(values);

        #endregion

        private void OpenModal()
        {
            // Passes the same MAX_VALUES limit that the add control uses. The single predicate
            // rejects input that is empty or only whitespace.
            ListViewerViewModel context = new ListViewerViewModel(CreateAlias, AliasCollection, AliasInputSet.MAX_VALUES, "Alias")
            {
                IsValidsPredicates = new Func<string, bool>[]
                {
                    (s) => !string.IsNullOrWhiteSpace(s)
                }
            };
            AliasInputSet addControl = new AliasInputSet();

            ListViewer.ListViewer list = new ListViewer.ListViewer(context, addControl)
            {
                MinWidth = 580
            };
            // Before the viewer applies, an alias still typed in the add control is checked with
            // Validate. If it passes and the user confirms AddThenApply, ButtonAddCommand runs
            // against this list.
            context.PreApplyHandler += new Action(() => 
            {
                if (addControl.Context.Validate() && ModalWindow.ShowDialog(new ConfirmationBox.ConfirmationBox(AddThenApply)))
                {
                    addControl.Context.ButtonAddCommand.Execute(list);
                }
            });

            // A false dialog result leaves AliasCollection as it was. A true result replaces its
            // contents with the viewer's collection.
            if (ModalWindow.ShowDialog(list, ModalTitle))
            {
                AliasCollection.Clear();
                foreach (Alias item in context.Collection)
                {
                    AliasCollection.Add(item);
                }
            }
        }
    }

    /// <summary>
    /// One mapping row of two or more names, stored in ItemValues.
    /// </summary>
    public class Alias : ListViewerItem
    {
        #region Init

        public Alias()
        { }
        public Alias(params string[] values) : base(values)
        { }

        #endregion

        #region IsConditions

        /// <summary>
        /// Compares the values position by position with exact string equality, and the lengths
        /// must match, so 'a = b' and 'a = b = c' differ. This is an overload rather than an
        /// override of object.Equals, so it is chosen only where both sides are typed as Alias, as
        /// in AliasList.InitList.
        /// </summary>
        public bool Equals(Alias other)
        {
            if (ItemValues.Length != other.ItemValues.Length)
            {
                return false;
            }

            for (int i = 0; i < ItemValues.Length; i++)
            {
                if (ItemValues[i] != other.ItemValues[i])
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Joins the values with ' = ', so values a, b, c give 'a = b = c'.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string item in ItemValues)
            {
                if (sb.Length != 0)
                {
                    _ = sb.Append(" = ");
                }
                _ = sb.Append(item);
            }
            return sb.ToString();
        }
    }

    public class AliasList : ListViewerItemList<Alias>
    {
        /// <summary>
        /// Uses ';' and ' = ' as separators when none are given. InitList reads the second
        /// separator to split one entry into names.
        /// </summary>
        public AliasList(string data = null, string[] separators = null)
            : base(data, separators ?? new string[] { ";", " = " }, true)
        { }

        /// <summary>
        /// Splits each entry on the second separator and drops empty parts. An entry with fewer
        /// than two names, or equal to an alias already in the list, is skipped. So two 'a = b'
        /// entries yield one Alias, and 'a' alone yields none.
        /// </summary>
        protected override void InitList(string[] arr)
        {
            foreach (string entry in arr)
            {
                string[] temp = entry.Split(new string[] { Separators[1] }, StringSplitOptions.RemoveEmptyEntries);
                Alias newItem = new Alias(temp);
                if (temp.Length >= 2 && this.All(item => !item.Equals(newItem)))
                {
                    base.Add(newItem);
                }
            }
        }
    }
}
