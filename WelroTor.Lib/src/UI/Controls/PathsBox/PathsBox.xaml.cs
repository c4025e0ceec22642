/*
 * A settings control for choosing a trading platform folder. It takes a PathsBoxViewModel and
 * builds a PathsBoxService around it. Passing a terminal puts the service in Settings mode, while
 * passing none leaves it in Building mode. Save runs the service's check before it applies the
 * selected path to the terminal.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.UI.Controls.Fields.ComboBoxField.ComboBoxWithButton;
using WelroTor.Lib.UI.Controls.PathsBox.Services;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;

namespace WelroTor.Lib.UI.Controls.PathsBox
{
    /// <summary>
    /// Interaction logic for PathsBox.xaml
    /// </summary>
    public partial class PathsBox : UserControl, ILocalizationNode, ISettingControl
    {
        /// <summary>
        /// Collects search tags from this control, its view model and its service types through
        /// Helpers.ParseTags.
        /// </summary>
        public static List<SearchItem> GetTags(RoleType a = RoleType.None) =>
            Helpers.ParseTags(
                MethodBase.GetCurrentMethod()?.DeclaringType,
                typeof(PathsBoxViewModel),
                typeof(PathsBoxService)
            );

        public static LocalizationItem Title = new LocalizationItem(
            "Choose the trading platform path:",
            "Title"
        );

        public static LocalizationItem HelpQuestion = new LocalizationItem(
            "Choose the trading platform’s name from the dropdown menu. To browse for a new terminal, click the 'Browse' button.",
            "HelpQuestion"
        );

        public static LocalizationItem Info = new LocalizationItem(
            "Please specify trading platform folder",
            "Info"
        );

        public static LocalizationItem ButtonText = new LocalizationItem(
            "Browse",
            "ButtonText"
        );

        public readonly PathsBoxService Service;

        public PathsBoxViewModel Context => DataContext as PathsBoxViewModel;

        public PathsBox(PathsBoxViewModel context, TerminalViewModel terminal = null)
        {
            InitializeComponent();

            DataContext = context;

            // The mode depends only on whether a terminal was supplied. For example, new
            // PathsBox(vm) gives Building, and new PathsBox(vm, term) gives Settings.
            var mode = terminal == null ? PathsBoxServiceMode.Building : PathsBoxServiceMode.Settings;

            Service = new PathsBoxService(Context, mode);

            // Only Settings mode wires the service to the view model here. In Building mode, Init
            // is left for later.
            if (mode == PathsBoxServiceMode.Settings)
                Service.Init(terminal);
        }

        private PathsBoxServiceWrapperForBuilder _serviceForBuilder;

        /// <summary>
        /// Creates the wrapper on first use and returns the same instance after that. In Settings
        /// mode it throws NotSupportedException, naming the current mode.
        /// </summary>
        public PathsBoxServiceWrapperForBuilder GetServiceForBuilder()
        {
            if (Service.Mode == PathsBoxServiceMode.Building)
                return _serviceForBuilder ?? (_serviceForBuilder = new PathsBoxServiceWrapperForBuilder(Service));
            throw new NotSupportedException($"{nameof(PathsBoxServiceWrapperForBuilder)} : {Service.Mode}");
        }

        /// <summary>
        /// A failed check has already shown its message box, so the caller only sees false and
        /// nothing is written. On success the stored TerminalPathInfo is pushed to the service's
        /// terminal.
        /// </summary>
        public bool Save(ITerminalViewModel terminal)
        {
            if (!Service.Check())
                return false;

            Service.ApplySettings();

            return true;
        }
    }
}
