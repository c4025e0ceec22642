using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert;
using Common.Dependency.Terminal;
using WelroTor.Lib.UI.Controls.Settings.Models;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Reflection;
using Helpers = WelroTor.Lib.UI.Controls.Settings.Models.Helpers;
using UserControl = System.Windows.Controls.UserControl;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CopyOrdersFromObjects
{
    /// <summary>
    /// Interaction logic for the setting control
    /// </summary>
    public partial class CopyOrdersFromObjects : UserControl, ISettingControl
    {
        /// <summary>
        /// Setting label text
        /// </summary>
        public static LocalizationItem Label = new LocalizationItem(
            "Copy orders from objects on chart",
            nameof(Label));

        /// <summary>
        /// Search tags come from this type by reflection; the role argument is not used.
        /// </summary>
        public static List<SearchItem> GetTags(RoleType role = RoleType.Source) => Helpers.ParseTags(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Data context binding for label
        /// </summary>
        public CopyOrdersFromObjectsViewModel Context => 
            DataContext as CopyOrdersFromObjectsViewModel;

        /// <summary>
        /// Default constructor
        /// </summary>
        public CopyOrdersFromObjects(ExpertData data)
        {
            InitializeComponent();
            // Only the stored flag goes to the view model, and Save reads the switch back through
            // Context.
            DataContext = new CopyOrdersFromObjectsViewModel(data.CopyOrdersFromObjects);
        }

        /// <summary>
        /// Save all the data from wpf form fields
        /// </summary>
        public bool Save(ITerminalViewModel terminal)
        {
            // Context is the DataContext cast; it is null if the DataContext is replaced with
            // another type.
            terminal.ExpertData.CopyOrdersFromObjects = Context.SwitcherProperty.IsOnChecked;
            return true;
        }
    }
}
