/*
 * Drives a toggle switch between an owner terminal and a target terminal. The switch shows whether
 * the owner's stored settings connect it to the target and lets the user change that pending an
 * apply. Setting Target reads the expert data to choose the starting state, and every IsChecked
 * assignment restyles the switch and redraws the arrow between Source and Receiver.
 * IsAwaitingApplySetting is true when the switch is checked in wait style or unchecked in connect
 * style, and the click command then refreshes the apply buttons of the main window, the owner and
 * the target.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Common.Dependency;
using Common.Dependency.ConnectionSwitch;
using Common.Dependency.Main;
using Common.Dependency.Schema;
using Common.Dependency.Terminal;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.Data.Expert.Source;
using WelroTor.Lib.UI.Commands.Base;

namespace WelroTor.Lib.UI.Controls.ConnectionSwitch
{
    public class ConnectionSwitchViewModel : BaseViewModel, IConnectionSwitchViewModel
    {
        #region Properties

        private RelayCommand<MouseButtonEventArgs> _changeCheckedCommand;

        public RelayCommand<MouseButtonEventArgs> ChangeCheckedCommand
        {
            get
            {
                // Toggles the switch first, so the checks below see the new
                // IsAwaitingApplySetting. Only when both the main window and schema services
                // resolve does it enable Apply All Settings if any terminal awaits applying, show
                // the owner's apply button if any of its connections await, and let the target
                // refresh its button.
                return _changeCheckedCommand ?? (_changeCheckedCommand = new RelayCommand<MouseButtonEventArgs>(e =>
                {
                    var mainWindow = Host.GetService<IMainWindowViewModel>();
                    var schema = Host.GetService<ISchemaViewModel>();

                    IsChecked = !IsChecked;

                    if (mainWindow != null && schema != null)
                    {
                        mainWindow.Buttons[NavButtonType.ApplyAllSettings].IsEnabled = schema.IsAnyTerminalAwaitingApplySetting;
                        Owner.ApplyButtonVisibilityProperty = Owner.ConnectionList.Any(c => c.Context.IsAwaitingApplySetting) ? Visibility.Visible : Visibility.Collapsed;
                        Target.UpdateSettingConnectionButtonEnabled();
                    }
                    // Marks the mouse event handled so it is not routed on to parent elements.
                    e.Handled = true;
                }, null));
            }
        }

        public ITerminalViewModel Owner { get; set; }
        public ITerminalViewModel Target
        {
            get { return _target; }
            // A non-null target derives the state from expert data, and a null one shows the plain
            // disconnected style; SetStyle uses Owner here, so Owner must be assigned first.
            set
            {
                _target = value;
                if (value != null)
                {
                    ConfigureState();
                }
                else
                {
                    DisconnectState();
                }
            }
        }
        /// <summary>
        /// Chooses the side by Owner.Type; an owner that has neither role makes both Source and
        /// Receiver return Target.
        /// </summary>
        public ITerminalViewModel Source => Owner.Type == RoleType.Source ? Owner : Target;
        public ITerminalViewModel Receiver => Owner.Type == RoleType.Receiver ? Owner : Target;

        /// <summary>
        /// States that the UI of this object is not sync with data in database
        /// </summary>
        public bool IsAwaitingApplySetting { get; private set; }

        private ITerminalViewModel _target;

        private bool _isConnectStyle;
        private bool _isWaitStyle;

        private static readonly SolidColorBrush BackgroundDefaultBrush = new SolidColorBrush(Color.FromRgb(64, 64, 64));
        private static readonly SolidColorBrush BackgroundActiveBrush = new SolidColorBrush(Color.FromRgb(56, 142, 60));
        private static readonly SolidColorBrush BackgroundWaitBrush = new SolidColorBrush(Color.FromRgb(30, 136, 229));

        private static readonly SolidColorBrush ForegroundDefaultBrush = new SolidColorBrush(Color.FromRgb(0, 0, 0));
        private static readonly SolidColorBrush ForegroundWaitBrush = new SolidColorBrush(Color.FromRgb(30, 136, 229));

        #endregion

        #region Public Methods

        public ConnectionSwitchViewModel(ITerminalViewModel owner, ITerminalViewModel target, bool setTargetName = false)
        {
            // Defaults are applied before the owner check, so a switch built without an owner
            // still has its text, font and brushes.
            InitProperties();
            if (owner == null)
            {
                return;
            }
            Owner = owner;
            Target = target;
            if (setTargetName)
            {
                // Needs a non-null target.
                TextValue = Target.ExpertData.NameInScheme;
            }
        }


        /// <summary>
        /// Configure state of button according to term is it a sender or a receiver
        /// </summary>
        public void ConfigureState()
        {
            // A source owner is connected when its receiver list holds the target's Guid, and a
            // receiver owner when the target is a source listing the owner's Guid; any other owner
            // leaves the state unchanged. A stored disconnection takes the wait style, so a later
            // check shows as pending.
            if (!(Owner.ExpertData is BaseSourceData senderData))
            {
                if (!(Owner.ExpertData is BaseReceiverData receiverData))
                    return;

                bool isReceiving = Target.ExpertData is BaseSourceData targetSourceData && targetSourceData.Receivers.Any(x => x.Guid == receiverData.Guid);
                if (isReceiving)
                    ConnectState();
                else
                    DisconnectState(isWaitStyle: true);
                return;
            }

            var isSending = senderData.Receivers.Any(x => x.Guid == Target.ExpertData.Guid);

            if (isSending)
                ConnectState();
            else
                DisconnectState(isWaitStyle: true);
        }
        public void ConnectState(bool isWaitStyle = false)
        {
            _isWaitStyle = isWaitStyle;
            _isConnectStyle = true;
            IsChecked = true;
        }
        public void DisconnectState(bool isWaitStyle = false)
        {
            _isWaitStyle = isWaitStyle;
            _isConnectStyle = false;
            IsChecked = false;
        }

        #endregion

        #region Other

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // SetStyle runs even when the value did not change, so assigning the same value
                // again redraws the arrows.
                Set(ref _isChecked, value);
                SetStyle();
            }
        }

        private void SetStyle()
        {
            // Clears the owner-to-target arrow before the branch below adds back at most one,
            // passing true as the third argument in the two pending states.
            Owner.RemoveArrow(Owner, Target, false);
            if (IsChecked)
            {
                // Checked while in wait style, as ConfigureState leaves a stored disconnection: a
                // new connection pending apply.
                if (_isWaitStyle)
                {
                    BackgroundBrush = BackgroundWaitBrush;
                    ForegroundBrush = ForegroundWaitBrush;
                    FontWeight = FontWeights.Medium;
                    Source.AddArrow(Source, Receiver, true);
                    IsAwaitingApplySetting = true;
                }
                else
                {
                    BackgroundBrush = BackgroundActiveBrush;
                    ForegroundBrush = ForegroundDefaultBrush;
                    FontWeight = FontWeights.DemiBold;
                    Source.AddArrow(Source, Receiver);
                    IsAwaitingApplySetting = false;
                }
                // Whichever branch ran, a checked switch ends up with bold text.
                FontWeight = FontWeights.Bold;
                HorizontalAlignmentCircle = HorizontalAlignment.Right;
            }

            else
            {
                // Unchecked while in connect style: the stored connection is being removed and
                // awaits apply.
                if (_isConnectStyle)
                {
                    BackgroundBrush = BackgroundWaitBrush;
                    ForegroundBrush = ForegroundWaitBrush;
                    FontWeight = FontWeights.DemiBold;
                    Source.AddArrow(Source, Receiver, true);
                    IsAwaitingApplySetting = true;
                }
                else
                {
                    BackgroundBrush = BackgroundDefaultBrush;
                    ForegroundBrush = ForegroundDefaultBrush;
                    FontWeight = FontWeights.Normal;
                    // The plain disconnected state adds no arrow and calls HighlightsArrow on the
                    // owner instead.
                    Owner.HighlightsArrow();
                    IsAwaitingApplySetting = false;
                }
                HorizontalAlignmentCircle = HorizontalAlignment.Left;
            }


        }

        public HorizontalAlignment HorizontalAlignmentCircle
        {
            get { return _horizontalAlignmentCircle; }
            set { Set(ref _horizontalAlignmentCircle, value); }
        }
        public SolidColorBrush BackgroundBrush
        {
            get { return _backgroundBrush; }
            set { Set(ref _backgroundBrush, value); }
        }
        public SolidColorBrush ForegroundBrush
        {
            get { return _foregroundBrush; }
            set { Set(ref _foregroundBrush, value); }
        }
        public string TextValue
        {
            get { return _textValue; }
            set { Set(ref _textValue, value);}
        }
        public int FontSize
        {
            get { return _fontSize; }
            set { Set(ref _fontSize, value); }
        }
        public FontWeight FontWeight
        {
            get
            {
                return _fontWeight;
            }
            set { Set(ref _fontWeight, value); }
        }

        private bool _isChecked;
        private HorizontalAlignment _horizontalAlignmentCircle;
        private SolidColorBrush _backgroundBrush;
        private SolidColorBrush _foregroundBrush;
        private string _textValue;
        private int _fontSize;
        private FontWeight _fontWeight;

        private void InitProperties()
        {
            TextValue = "";
            FontSize = 12;
            FontWeight = FontWeights.Medium;
            BackgroundBrush = BackgroundDefaultBrush;
            ForegroundBrush = ForegroundDefaultBrush;
        }


        #endregion

    }
}
