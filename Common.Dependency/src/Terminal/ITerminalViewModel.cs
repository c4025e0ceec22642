/*
 * View model of one terminal in the schema: its expert data, status, platform and role, selection
 * and hover flags, its connection switches toward terminals of the other role, and its arrow
 * commands. It extends IArrowEventSupport, so the object that offers AddArrow, RemoveArrow,
 * HighlightsArrow and RedrawArrow also carries the arrow events that IArrowService attaches to.
 */
using System.Collections.ObjectModel;

using Common.Dependency.Arrow;
using Common.Dependency.ConnectionSwitch;
using Common.Dependency.Data;
using Common.Dependency.Templates;
using Common.Primitives.Enums;

using System.Windows;

namespace Common.Dependency.Terminal
{
    public interface ITerminalViewModel : IArrowEventSupport
    {
        IExpertData ExpertData { get; set; }

        StatusExpertType StatusExpert { get; set; }

        PlatformType Platform { get; }

        RoleType Type { get; }

        RoleType AnotherType { get; }

        string Name { get; set; }

        string ConnectionTextEndProperty { get; set; }

        bool IsActive { get; set; }

        bool IsSelected { get; set; }

        bool IsDarkened { get; set; }

        bool IsMiniBorderActive { get; set; }

        bool IsMouseEntered { get; set; }

        bool SettingsIsOpened { get; }

        ITerminalViewModel AnotherTypeSelectedTerminal { get; set; }

        ObservableCollection<IConnectionSwitch> ConnectionList { get; set; }

        IConnectionSwitchViewModel ConnectionSwitch { get; set; }

        Visibility ApplyButtonVisibilityProperty { get; set; }

        void OnSelectedTerminal();

        void RefreshConnectedTerminals(ITerminalViewModel target = null);

        void RefreshConnectedState();

        void UpdateSettingConnectionButtonEnabled(bool isConnectionCountMode = false);

        void UpdateConnectionCount();

        /// <summary>
        /// Defaults isNotRemoveWaitArrow to true, the opposite of IArrowService.RedrawArrow, so a
        /// call with no argument behaves differently on the two.
        /// </summary>
        void RedrawArrow(bool isNotRemoveWaitArrow = true);

        void HighlightsArrow();

        void AddArrow(ITerminalViewModel source, ITerminalViewModel receiver, bool isPotential = false);

        /// <summary>
        /// All three parameters are optional, so a call with none is valid.
        /// </summary>
        void RemoveArrow(ITerminalViewModel owner = null, ITerminalViewModel target = null, bool potentialArrowOnly = false);

        void SetStatus(string status);

        bool ShowSettingsAndFillData();

        void DeleteTerminal(bool saveScheme = true);

        void ApplyTemplate(ISettingsTemplateConfig config, bool isDefault = false);
    }
}
