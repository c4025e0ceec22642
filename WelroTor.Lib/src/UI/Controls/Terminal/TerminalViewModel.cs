using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.Dependency;
using Common.Dependency.Configs;
using Common.Dependency.ConnectionSwitch;
using Common.Dependency.Data;
using Common.Dependency.Templates;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.Data.Expert.Source;
using WelroTor.Lib.UI.Controls.ConnectionSwitch;
using WelroTor.Lib.UI.Controls.PathsBox.Models;
using WelroTor.Lib.UI.Controls.Schema;

namespace WelroTor.Lib.UI.Controls.Terminal
{
    /// <summary>
    /// Base view model of one terminal on the schema: its expert data, its look, the switches that
    /// connect it to the terminals of the other role, and the events the arrows and the schema
    /// follow.
    /// </summary>
    public abstract class TerminalViewModel : BaseViewModel, ITerminalViewModel, ISchemaEventSupport, ILocalizationNode
    {
        /// <summary>
        /// Texts of the notification panel; subclasses add their own.
        /// </summary>
        public class Notification : LocalizationNode
        {
            public static LocalizationItem Error = new("Error", nameof(Error));

            public class FirstPart : LocalizationNode
            {
                public static LocalizationItem Error = new("Error:", nameof(Error));
            }

            public class Stop : LocalizationNode
            {
                public static LocalizationItem Stopped = new("Stopped", nameof(Stopped));
            }
        }

        private readonly Func<RoleType, IEnumerable<ITerminalViewModel>> _getTerminalsByType;
        private IExpertData _expertData;
        private IExpertData _beforeTemplate;
        private StatusExpertType _statusExpert;
        private string _name;
        private string _connectionTextEndProperty;
        private bool _isActive;
        private bool _isSelected;
        private bool _isDarkened;
        private bool _isMiniBorderActive;
        private bool _isMouseEntered;
        private bool _settingsIsOpened;
        private ITerminalViewModel _anotherTypeSelectedTerminal;
        private ObservableCollection<IConnectionSwitch> _connectionList;
        private IConnectionSwitchViewModel _connectionSwitch;
        private Visibility _applyButtonVisibilityProperty;
        private BitmapImage _expertIcon;
        private Visibility _notificationPanelVisibility;
        private string _notificationFirstPartText;
        private string _notificationSecondPartText;
        private string _notificationBtnText;
        private bool _isFixVisible;

        public event Action<bool> RedrawArrowEvent;
        public event Action<ITerminalViewModel> HighlightsArrowEvent;
        public event Action<ITerminalViewModel, ITerminalViewModel, bool> AddArrowEvent;
        public event Action<ITerminalViewModel, ITerminalViewModel, bool> RemoveArrowEvent;
        public event Action<TerminalViewModel> HoverStateChangedEvent;
        public event Action<TerminalViewModel> SelectedTerminalEvent;
        public event Action<TerminalViewModel, bool> DeleteTerminalEvent;
        public event Action<NavButtonType> NavButtonEnableChangedEvent;

        /// <param name="getTerminalsByType">The schema's terminals of a role.</param>
        /// <param name="showSettings">Opens the settings window once the terminal is made.</param>
        protected TerminalViewModel(IExpertData expert, Func<RoleType, IEnumerable<ITerminalViewModel>> getTerminalsByType, bool showSettings = false)
        {
            _getTerminalsByType = getTerminalsByType;
            ExpertData = expert;
            ConnectionList = new ObservableCollection<IConnectionSwitch>();
            InitDefaultPropertiesValue();
            UpdateIcon();
            if (showSettings)
                ShowSettingsAndFillData();
        }

        #region Properties

        /// <summary>
        /// Setting new data (e.g. the copy restored after a cancelled dialog) also resets Name.
        /// </summary>
        public IExpertData ExpertData
        {
            get => _expertData;
            set
            {
                Set(ref _expertData, value);
                Name = value?.NameInScheme;
            }
        }

        public StatusExpertType StatusExpert
        {
            get => _statusExpert;
            set => Set(ref _statusExpert, value);
        }

        public PlatformType Platform =>
            ExpertData.TradingPlatform == TradingPlatform.CTrader ? PlatformType.CTrader : PlatformType.MetaTrader;

        public RoleType Type =>
            ExpertData is BaseSourceData ? RoleType.Source : ExpertData is BaseReceiverData ? RoleType.Receiver : RoleType.None;

        public RoleType AnotherType =>
            Type == RoleType.Source ? RoleType.Receiver : Type == RoleType.Receiver ? RoleType.Source : RoleType.None;

        /// <summary>
        /// The name shown and edited; AccountName.Save writes it into ExpertData.NameInScheme.
        /// </summary>
        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        public string ConnectionTextEndProperty
        {
            get => _connectionTextEndProperty;
            set => Set(ref _connectionTextEndProperty, value);
        }

        public bool IsActive
        {
            get => _isActive;
            set => Set(ref _isActive, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(ref _isSelected, value);
        }

        public bool IsDarkened
        {
            get => _isDarkened;
            set => Set(ref _isDarkened, value);
        }

        public bool IsMiniBorderActive
        {
            get => _isMiniBorderActive;
            set => Set(ref _isMiniBorderActive, value);
        }

        public bool IsMouseEntered
        {
            get => _isMouseEntered;
            set
            {
                if (Set(ref _isMouseEntered, value))
                    HoverStateChangedEvent?.Invoke(this);
            }
        }

        public bool SettingsIsOpened
        {
            get => _settingsIsOpened;
            protected set => Set(ref _settingsIsOpened, value);
        }

        /// <summary>
        /// The tile's ConnectionSwitch follows it.
        /// </summary>
        public ITerminalViewModel AnotherTypeSelectedTerminal
        {
            get => _anotherTypeSelectedTerminal;
            set
            {
                Set(ref _anotherTypeSelectedTerminal, value);
                SelectConnectionSwitch();
            }
        }

        /// <summary>
        /// One switch for each terminal of the other role (see RefreshConnectedTerminals).
        /// </summary>
        public ObservableCollection<IConnectionSwitch> ConnectionList
        {
            get => _connectionList;
            set => Set(ref _connectionList, value);
        }

        /// <summary>
        /// The switch the tile shows: the one in ConnectionList to AnotherTypeSelectedTerminal, so
        /// its pending state stays in one place.
        /// </summary>
        public IConnectionSwitchViewModel ConnectionSwitch
        {
            get => _connectionSwitch;
            set => Set(ref _connectionSwitch, value);
        }

        public Visibility ApplyButtonVisibilityProperty
        {
            get => _applyButtonVisibilityProperty;
            set => Set(ref _applyButtonVisibilityProperty, value);
        }

        public BitmapImage ExpertIcon
        {
            get => _expertIcon;
            set => Set(ref _expertIcon, value);
        }

        public Visibility NotificationPanelVisibility
        {
            get => _notificationPanelVisibility;
            set => Set(ref _notificationPanelVisibility, value);
        }

        public string NotificationFirstPartText
        {
            get => _notificationFirstPartText;
            set => Set(ref _notificationFirstPartText, value);
        }

        public string NotificationSecondPartText
        {
            get => _notificationSecondPartText;
            set => Set(ref _notificationSecondPartText, value);
        }

        /// <summary>
        /// The colour of the first part; subclasses change its Color.
        /// </summary>
        public SolidColorBrush NotificationFirstPartColor { get; } = new SolidColorBrush(Color.FromRgb(248, 45, 58));

        public string NotificationBtnText
        {
            get => _notificationBtnText;
            set => Set(ref _notificationBtnText, value);
        }

        public bool IsFixVisible
        {
            get => _isFixVisible;
            set => Set(ref _isFixVisible, value);
        }

        #endregion

        #region Life cycle

        public abstract void Init();

        public abstract void UpdateIcon();

        public abstract bool ShowSettingsAndFillData();

        /// <summary>
        /// The settings window's tabs for this terminal, given the common ones; a platform may put
        /// its own tabs in their place.
        /// </summary>
        public virtual List<Type> SettingTabs(List<Type> tabs) => tabs;

        protected virtual void InitDefaultPropertiesValue()
        {
            NotificationPanelVisibility = Visibility.Collapsed;
            ApplyButtonVisibilityProperty = Visibility.Collapsed;
        }

        /// <summary>
        /// Runs the action on the UI thread (at once when called there).
        /// </summary>
        public void UpdateView(Action action) => Host.Dispatcher.Invoke(action);

        /// <summary>
        /// Shows the saved settings: the name, the icon and the connections; the scheme file keeps
        /// them. Both platforms call it after an accepted settings window.
        /// </summary>
        public void UpdateInfo()
        {
            Name = ExpertData.NameInScheme;
            UpdateIcon();
            RefreshConnectedState();
            Host.GetService<IConfigurationService>().SchemaConfig.Serialize(ExpertData);
        }

        /// <summary>
        /// The terminal folder chosen in the paths box.
        /// </summary>
        public void SetPathInfo(TerminalPathModel pathInfo)
        {
            ExpertData.MtPath = pathInfo.Path;
            ExpertData.Is64Bit = pathInfo.Is64Bit;
            ExpertData.TradingPlatform = pathInfo.TradingPlatform;
        }

        public void SetStatus(string status) =>
            UpdateView(() =>
            {
                NotificationSecondPartText = status;
                NotificationPanelVisibility = string.IsNullOrEmpty(status) ? Visibility.Collapsed : Visibility.Visible;
            });

        /// <summary>
        /// The schema removes the terminal (and saves itself when saveScheme is set).
        /// </summary>
        public virtual void DeleteTerminal(bool saveScheme = true)
        {
            RemoveArrow(this);
            DeleteTerminalEvent?.Invoke(this, saveScheme);
        }

        public void OnSelectedTerminal() => SelectedTerminalEvent?.Invoke(this);

        public void OnNavButtonEnableChanged(NavButtonType type) => NavButtonEnableChangedEvent?.Invoke(type);

        #endregion

        #region Templates

        /// <summary>
        /// Copies the template's settings into ExpertData (the overloads of the data's own type
        /// copy its own settings too).
        /// </summary>
        public void ApplyTemplate(ISettingsTemplateConfig config, bool isDefault = false)
        {
            BeforeApplyTemplate();
            ((dynamic)config.IExpertData).CopyTo((dynamic)ExpertData);
            AfterApplyTemplate();
        }

        protected virtual void BeforeApplyTemplate() => _beforeTemplate = ExpertData.Clone();

        /// <summary>
        /// A template brings settings only: the icon, the chart and the connections stay this
        /// terminal's own.
        /// </summary>
        protected virtual void AfterApplyTemplate()
        {
            ExpertData.IconPath = _beforeTemplate.IconPath;
            ExpertData.ChartInfo = _beforeTemplate.ChartInfo;
            if (ExpertData is BaseSourceData source)
                source.Receivers = ((BaseSourceData)_beforeTemplate).Receivers;
        }

        #endregion

        #region Terminals and connections

        public IEnumerable<ITerminalViewModel> GetTerminalsByType(RoleType type) =>
            _getTerminalsByType?.Invoke(type) ?? Enumerable.Empty<ITerminalViewModel>();

        public IEnumerable<ITerminalViewModel> GetAllTypeTerminals() => GetTerminalsByType(Type);

        public IEnumerable<ITerminalViewModel> GetAnotherTypeTerminals() => GetTerminalsByType(AnotherType);

        /// <summary>
        /// Builds the switch to the target anew from the saved connections, or, without a target,
        /// the switches to every terminal of the other role.
        /// </summary>
        public void RefreshConnectedTerminals(ITerminalViewModel target = null)
        {
            if (target == null)
                ConnectionList.Clear();
            foreach (var terminal in target == null ? GetAnotherTypeTerminals().ToList() : new List<ITerminalViewModel> { target })
            {
                ConnectionList.Where(c => c.Context.Target == terminal).ToList().ForEach(c => ConnectionList.Remove(c));
                ConnectionList.Add(new Controls.ConnectionSwitch.ConnectionSwitch(new ConnectionSwitchViewModel(this, terminal, true)));
            }

            SelectConnectionSwitch();
            RefreshConnectedState();
        }

        private void SelectConnectionSwitch() =>
            ConnectionSwitch = ConnectionList.Select(c => c.Context).FirstOrDefault(c => c.Target == AnotherTypeSelectedTerminal);

        public void RefreshConnectedState()
        {
            UpdateSettingConnectionButtonEnabled();
            UpdateConnectionCount();
        }

        /// <summary>
        /// The apply button shows while a connection of this terminal (in its own switches or in
        /// those of the other role's terminals) waits to be applied; with isConnectionCountMode,
        /// while it has any connection switched on.
        /// </summary>
        public void UpdateSettingConnectionButtonEnabled(bool isConnectionCountMode = false)
        {
            var switches = ConnectionList.Concat(GetAnotherTypeTerminals().SelectMany(t => t.ConnectionList.Where(c => c.Context.Target == this)));
            ApplyButtonVisibilityProperty = switches.Any(c => isConnectionCountMode ? c.Context.IsChecked : c.Context.IsAwaitingApplySetting)
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        public void UpdateConnectionCount() =>
            ConnectionTextEndProperty = ConnectionList.Count(c => c.Context.IsChecked).ToString();

        /// <summary>
        /// Switches every connection on; with isWaitStyle they wait to be applied.
        /// </summary>
        public void ConnectAllTerminals(bool isWaitStyle)
        {
            foreach (var connection in ConnectionList)
                connection.Context.ConnectState(isWaitStyle);
        }

        public void DisconnectAllTerminals(bool isWaitStyle)
        {
            foreach (var connection in ConnectionList)
                connection.Context.DisconnectState(isWaitStyle);
        }

        public void RedrawArrow(bool isNotRemoveWaitArrow = true) => RedrawArrowEvent?.Invoke(isNotRemoveWaitArrow);

        public void HighlightsArrow() => HighlightsArrowEvent?.Invoke(this);

        public void AddArrow(ITerminalViewModel source, ITerminalViewModel receiver, bool isPotential = false) =>
            AddArrowEvent?.Invoke(source, receiver, isPotential);

        public void RemoveArrow(ITerminalViewModel owner = null, ITerminalViewModel target = null, bool potentialArrowOnly = false) =>
            RemoveArrowEvent?.Invoke(owner, target, potentialArrowOnly);

        #endregion
    }
}
