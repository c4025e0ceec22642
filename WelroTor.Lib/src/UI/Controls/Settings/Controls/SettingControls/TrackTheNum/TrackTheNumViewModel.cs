/*
 * View model for the open-orders tracking setting. It parses the stored OpenOrdersTrack text into
 * a two-column list of symbol and order count and edits that list in a modal list viewer. The
 * switcher starts on only when the stored list has rows. A CtSourceData source also gets a
 * checkbox for automatic list management. OpenModal wires a validator for each column, adds the
 * checkbox for that source type, and copies the edited rows back only when the dialog returns
 * true. TrackTheNum.Save later reads the list, the switcher and the checkbox.
 */
using WelroTor.Lib.Data.Expert.Source;
using WelroTor.Lib.Data.Expert.CTrader.Source;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.ListViewer;
using WelroTor.Lib.UI.Controls.ListViewer.Controls;
using WelroTor.Lib.UI.Controls.ListViewer.ViewModels;
using WelroTor.Lib.UI.Controls.SettingSwitcher;
using WelroTor.Lib.UI.Controls.Fields.TextBoxField.TextBoxFieldWithButton.Two;
using WelroTor.Lib.UI.Controls.WarningPanel;
using WelroTor.Lib.UI.Windows.Modal;
using Common.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.TrackTheNum
{
    public class TrackTheNumViewModel : BaseViewModel, ILocalizationNode
    {
        private RelayCommand _buttonClickCommand = null;
        /// <summary>
        /// Set once in the constructor, and decides whether the modal shows the checkbox.
        /// </summary>
        private readonly bool _isCTraderSource = false;
        #region Members

        public RelayCommand ButtonClickCommand =>
            _buttonClickCommand ??= new RelayCommand((object _) =>
            {
                OpenModal();
            });
        private SettingSwitcherViewModel _switcherProperty;
        public ListViewerTwoItemList OpenOrdersList { get; set; }
        private List<InfoItem> _messages;
        private CheckboxViewModel _checkboxContext;

        #endregion

        #region Modal

        #region Localize

        public static LocalizationItem ModalTitle = new LocalizationItem("Open Orders", nameof(ModalTitle));
        public static LocalizationItem WarningInfo = new LocalizationItem("The specified amount of orders will be skipped and not copied.", nameof(WarningInfo));
        public static LocalizationItem PlaceholderOne = new LocalizationItem("Symbol", nameof(PlaceholderOne));
        public static LocalizationItem PlaceholderTwo = new LocalizationItem("Count orders", nameof(PlaceholderTwo));

        public static LocalizationItem ButtonAdd = new LocalizationItem("Add", nameof(ButtonAdd));

        public static LocalizationItem HeaderOne = new LocalizationItem("Symbol", nameof(HeaderOne));
        public static LocalizationItem HeaderTwo = new LocalizationItem("Count orders", nameof(HeaderTwo));

        #endregion

        private ListViewerTwoItem CreateHandler(string[] values) => new ListViewerTwoItem(values);
        /// <summary>
        /// Accepts whole numbers from 1 to 10000 inclusive: '25' passes, while '0', '10001' and
        /// '2.5' fail.
        /// </summary>
        private bool CountValidator(string number) => int.TryParse(number, out int value)
            && value >= 1 && value <= 10000;

        private void OpenModal()
        {
            // The first predicate is filled in after construction because it has to refer to this
            // context.
            ListViewerViewModel context = new ListViewerViewModel(CreateHandler, OpenOrdersList, 2, "Two")
            {
                Placeholders = new string[]
                {
                    PlaceholderOne,
                    PlaceholderTwo
                },
                ButtonText = ButtonAdd,
                HeaderContexts = new[]
                {
                    new HeaderViewModel(HeaderOne),
                    new HeaderViewModel(HeaderTwo)
                },
                IsValidsPredicates = new Func<string, bool>[]
                {
                    null!,
                    CountValidator
                }
            };
            // Closes over context so it checks the viewer's current rows and rejects a symbol
            // already in the first column, keeping each symbol unique. The match is exact, so
            // symbols that differ only in case are both accepted.
            context.IsValidsPredicates[0] = symbol => context.Collection.OfType<ListViewerTwoItem>().All(x => x.ItemValues[0] != symbol);

            ListViewer.ListViewer list = new ListViewer.ListViewer(context, new TextBoxTwoWithButton() { Margin = new Thickness(0, 10, 0, 10) })
            {
                MinWidth = 440
            };
            if (_isCTraderSource) 
            {
                // The checkbox shares CheckboxContext with this view model, which is the object
                // TrackTheNum.Save reads.
                list.AddControl(new Checkbox.Checkbox() { DataContext = CheckboxContext, Margin = new Thickness(0, 0, 0, 10) });
            }

            // A false dialog result leaves OpenOrdersList as it was. A true result replaces its
            // rows with the viewer's collection.
            if (ModalWindow.ShowDialog(list, ModalTitle))
            {
                OpenOrdersList.Clear();
                foreach (ListViewerTwoItem item in context.Collection)
                {
                    OpenOrdersList.Add(item);
                }
            }
        }
        #endregion

        #region Init
        public TrackTheNumViewModel(BaseSourceData data)
        {
            // The warning message starts collapsed.
            Messages = new List<InfoItem>()
            {
                new InfoItem(WarningInfo, Visibility.Collapsed)
            };

            OpenOrdersList = new ListViewerTwoItemList(data.OpenOrdersTrack);
            // An empty stored list leaves the switcher off, and any parsed row turns it on.
            SwitcherProperty = new SettingSwitcherViewModel(OpenOrdersList.Count > 0);

            if (data is CtSourceData cTraderSourceData)
            {
                _isCTraderSource = true;
                // For any other source type CheckboxContext stays null and _isCTraderSource stays
                // false.
                CheckboxContext = new CheckboxViewModel()
                {
                    CheckboxTextProperty = TrackTheNum.CtCheckboxText,
                    IsCheckedProperty = cTraderSourceData.IsOpenOrdersTrackAutoDecrement
                };
            }
        }
        #endregion

        #region Members

        public SettingSwitcherViewModel SwitcherProperty
        {
            get => _switcherProperty;
            set => Set(ref _switcherProperty, value);
        }

        public List<InfoItem> Messages
        {
            get => _messages;
            set => Set(ref _messages, value);
        }

        public CheckboxViewModel CheckboxContext
        {
            get => _checkboxContext;
            set => Set(ref _checkboxContext, value);
        }

        #endregion
    }
}
