/*
 * Runs the program's main window and serves as its IMainWindowViewModel. The constructor binds the
 * injected schema and order view models into the layout, maps each navigation button type to its
 * button so the schema can switch it, and fills the sort boxes. App.OnStartup then calls
 * CheckTrial and, unless IsTrialOver was set, loads the scheme and calls SelectSortChoices again.
 * The button handlers pass work on to the schema, the installation service, MtUtils and the
 * terminals' problem managers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Common.Constants;
using Common.Dependency;
using Common.Dependency.Configs;
using Common.Dependency.Main;
using Common.Dependency.MtInstallation;
using Common.Dependency.Orders;
using Common.Dependency.Registry;
using Common.Dependency.Schema;
using Common.Dependency.Sorting;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using MetaTrader.Lib;
using WelroTor.App.Orders;
using WelroTor.App.Schema;
using WelroTor.Lib.UI.Windows.Modal;

namespace WelroTor.App
{
    /// <summary>
    /// The program's window: the navigation buttons, the schema, the sort choices and the order
    /// grids. It also runs the trial check.
    /// </summary>
    public partial class MainWindow : Window, IMainWindowViewModel, ILocalizationNode
    {
        public static LocalizationItem AddSourceText = new LocalizationItem("Add source", nameof(AddSourceText));
        public static LocalizationItem AddReceiverText = new LocalizationItem("Add receiver", nameof(AddReceiverText));
        public static LocalizationItem ApplyAllSettingsText = new LocalizationItem("Apply all settings", nameof(ApplyAllSettingsText));
        public static LocalizationItem RunAllTerminalsText = new LocalizationItem("Run all terminals", nameof(RunAllTerminalsText));
        public static LocalizationItem FixAllErrorsText = new LocalizationItem("Fix all errors", nameof(FixAllErrorsText));
        public static LocalizationItem LoadSchemeText = new LocalizationItem("Load scheme", nameof(LoadSchemeText));
        public static LocalizationItem SaveSchemeText = new LocalizationItem("Save scheme as", nameof(SaveSchemeText));
        public static LocalizationItem SortSourcesText = new LocalizationItem("Sort sources:", nameof(SortSourcesText));
        public static LocalizationItem SortReceiversText = new LocalizationItem("Sort receivers:", nameof(SortReceiversText));
        public static LocalizationItem OpenOrdersText = new LocalizationItem("Open orders", nameof(OpenOrdersText));
        public static LocalizationItem HistoryOrdersText = new LocalizationItem("History", nameof(HistoryOrdersText));
        /// <summary>
        /// The {0} and {1} placeholders are filled by string.Format in CheckTrial: the days left
        /// for the title, then the source and receiver limits.
        /// </summary>
        public static LocalizationItem TrialDaysLeft = new LocalizationItem("Trial: {0} days left", nameof(TrialDaysLeft));
        public static LocalizationItem TrialExpired = new LocalizationItem("The trial period is over. Please register the program to go on using it.", nameof(TrialExpired));
        public static LocalizationItem TrialLimit = new LocalizationItem("The trial version copies with at most {0} sources and {1} receivers.", nameof(TrialLimit));

        /// <summary>
        /// The schema view model, used by the handlers and by the trial limit callback that
        /// CheckTrial sets.
        /// </summary>
        private readonly ISchemaViewModel _schema;

        public ISortService SortService { get; }

        public Dictionary<NavButtonType, Button> Buttons { get; set; }

        /// <summary>
        /// Set by CheckTrial when the trial is over and the program closes.
        /// </summary>
        public bool IsTrialOver { get; private set; }

        public MainWindow(ISchemaViewModel schema, ISortService sortService, IOpenOrdersViewModel openOrders, IHistoryOrdersViewModel historyOrders)
        {
            InitializeComponent();
            Title = Const.WELROTOR;
            _schema = schema;
            SortService = sortService;
            SchemaHost.Content = new SchemaView(schema);
            // Both order view models are cast to OrdersViewModel to bind their Rows, so another
            // implementation of these interfaces would make the cast throw.
            OpenOrdersGrid.ItemsSource = ((OrdersViewModel)openOrders).Rows;
            HistoryOrdersGrid.ItemsSource = ((OrdersViewModel)historyOrders).Rows;
            Buttons = new Dictionary<NavButtonType, Button>
            {
                { NavButtonType.AddSource, AddSourceButton },
                { NavButtonType.AddReceiver, AddReceiverButton },
                { NavButtonType.ApplyAllSettings, ApplyAllSettingsButton },
                { NavButtonType.RunAllTerminals, RunAllTerminalsButton },
                { NavButtonType.FixAllErrors, FixAllErrorsButton },
            };
            // The schema switches a button on or off through this handler; the dictionary lookup
            // throws KeyNotFoundException for a type not listed above.
            schema.ChangeEnableNavButtonEvent += (type, isEnabled) => Buttons[type].IsEnabled = isEnabled;

            // None is left out of the choices; both boxes share this one array, so they list the
            // same types in enum value order.
            var sortTypes = Enum.GetValues<TerminalSortType>().Where(t => t != TerminalSortType.None).ToArray();
            SourcesSortType.ItemsSource = ReceiversSortType.ItemsSource = sortTypes;
            SourcesSortTag.ItemsSource = SortService.SourcesTerminalSortTagCollection;
            ReceiversSortTag.ItemsSource = SortService.ReceiversTerminalSortTagCollection;
            SelectSortChoices();
        }

        /// <summary>
        /// Shows the scheme's sort choices; the program's start calls it again once the scheme has loaded.
        /// </summary>
        public void SelectSortChoices()
        {
            // The sort settings are read from the configuration's scheme section on every call, so
            // the boxes show what the most recently loaded scheme holds.
            var sortConfig = Host.GetService<IConfigurationService>().SchemaConfig.SortConfig;
            SourcesSortType.SelectedItem = sortConfig.SourcesSortType;
            SourcesSortTag.SelectedItem = sortConfig.SourcesSortTag;
            ReceiversSortType.SelectedItem = sortConfig.ReceiversSortType;
            ReceiversSortTag.SelectedItem = sortConfig.ReceiversSortTag;
        }

        /// <summary>
        /// Activated copies run freely. A trial runs Const.DEMO_TRIAL_DAYS from the date the
        /// registry keeps (written on the first start), with limits on the terminals; an expired
        /// trial closes the program.
        /// </summary>
        public void CheckTrial()
        {
            // An activated copy returns here, leaving the title, the registry date and the
            // schema's demo callback untouched.
            if (Host.GetService<IConfigurationService>().AppConfig.IsAppActivated())
                return;

            var registry = Host.GetService<IRegistryService>();
            // The start date is written only when the registry has none, so every later start
            // counts from the first one; the write runs through TryAction.
            if (string.IsNullOrEmpty(registry.Date))
                WelroTor.Lib.Extensions.TryAction(() => registry.Date = DateTime.Today.ToString(Trial.DATE_FORMAT, CultureInfo.InvariantCulture), "Trial start date");
            var daysLeft = Trial.DaysLeft(registry.Date, DateTime.Today);
            // Zero days left already counts as expired; with 3 days left the program stays open
            // and the English title ends in "Trial: 3 days left".
            if (daysLeft <= 0)
            {
                ModalWindow.ShowInfo(TrialExpired);
                // Set before Shutdown because Shutdown does not halt OnStartup; App checks this
                // flag right after CheckTrial and returns before loading the scheme.
                IsTrialOver = true;
                Application.Current.Shutdown();
                return;
            }

            Title = $"{Const.WELROTOR} - {string.Format(TrialDaysLeft, daysLeft)}";
            // The schema invokes this callback to show the trial limits, formatted from the Const
            // maximums; an activated copy never sets it here.
            _schema.DemoSignalEvent = () => ModalWindow.ShowInfo(string.Format(TrialLimit,
                Const.MAX_ALLOWED_SOURCES_IN_DEMO_VERSION, Const.MAX_ALLOWED_RECEIVERS_IN_DEMO_VERSION));
        }

        private void OnAddSource(object sender, RoutedEventArgs e) => _schema.AddNewTerminal(RoleType.Source);

        private void OnAddReceiver(object sender, RoutedEventArgs e) => _schema.AddNewTerminal(RoleType.Receiver);

        /// <summary>
        /// Applies the switched connections, saves the scheme and installs it into every
        /// MetaTrader terminal.
        /// </summary>
        private void OnApplyAllSettings(object sender, RoutedEventArgs e)
        {
            ((SchemaViewModel)_schema).ApplyConnections();
            // ApplyConnections runs before the save so that the saved scheme holds the switched
            // connections; the cast requires the SchemaViewModel implementation.
            _schema.SaveSchema(SchemaSaveLoadMode.Auto);
            // On the UI thread: a running terminal that must restart is asked about in a ConfirmationBox.
            Host.GetService<IMtInstallationService>().ApplyScheme(null, false, true);
        }

        /// <summary>
        /// Starts each MetaTrader terminal that is not running and each cTrader connection.
        /// </summary>
        private async void OnRunAllTerminals(object sender, RoutedEventArgs e)
        {
            // The terminal list is copied first, so the loop works on a fixed set of terminals
            // across its awaits.
            foreach (var terminal in _schema.GetAllTerminals().ToList())
            {
                // cTrader terminals are started and awaited one by one; a MetaTrader terminal with
                // no path, or one that is already running, is skipped.
                if (terminal is ICtTerminalViewModel ctTerminal)
                    await ctTerminal.Start();
                else if (!string.IsNullOrEmpty(terminal.ExpertData.MtPath) && !MtUtils.IsLaunched(terminal.ExpertData.MtPath))
                    MtUtils.StartTerminal(terminal.ExpertData.MtPath);
            }
        }

        private async void OnFixAllErrors(object sender, RoutedEventArgs e)
        {
            // Only MetaTrader terminals with a problem manager take part, and each fix is awaited
            // before the next starts, so the restarts done by FixProblemAsync do not overlap.
            foreach (var terminal in _schema.GetAllTerminals<IMtTerminalViewModel>().Where(t => t.ProblemManager != null).ToList())
                await terminal.ProblemManager.FixProblemAsync(CancellationToken.None);
        }

        private void OnLoadScheme(object sender, RoutedEventArgs e) => _schema.UserLoadSchema();

        private void OnSaveScheme(object sender, RoutedEventArgs e) => _schema.SaveSchema(SchemaSaveLoadMode.Manual);

        /// <summary>
        /// Keeps the chosen tags in the scheme's sort settings and sorts both lists again.
        /// </summary>
        private void OnSortChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes raised before the window has loaded, such as those from the
            // constructor setting the selected items, are ignored so they neither overwrite the
            // config nor trigger a sort.
            if (!IsLoaded)
                return;
            var schemaConfig = Host.GetService<IConfigurationService>().SchemaConfig;
            var config = schemaConfig.SortConfig;
            // Only the tags are stored in the sort config; the sort types are read from the boxes
            // and passed straight to the sort service.
            config.SourcesSortTag = (TerminalSortTag)SourcesSortTag.SelectedItem;
            config.ReceiversSortTag = (TerminalSortTag)ReceiversSortTag.SelectedItem;
            schemaConfig.SortConfig = config;
            // Both lists are sorted again, whichever box changed.
            SortService.TerminalsSort(RoleType.Source, (TerminalSortType)SourcesSortType.SelectedItem);
            SortService.TerminalsSort(RoleType.Receiver, (TerminalSortType)ReceiversSortType.SelectedItem);
        }
    }
}
