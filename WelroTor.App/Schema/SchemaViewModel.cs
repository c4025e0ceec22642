/*
 * Holds the source and receiver tiles in two observable lists, hooks each tile's schema events on
 * Add and unhooks them on Remove, and after each change refreshes the other role's connection
 * switches and the arrows. Queries build their lists on the UI thread through Host.Dispatcher.
 * When DemoSignalEvent is set, Trial.CanAdd caps both the adds the user asks for and the tiles a
 * scheme load creates. ApplyConnections turns pending switches into each source's receiver list,
 * LoadSchema rebuilds the tiles from the file at the last scheme path, and SaveSchema writes every
 * terminal's expert data back to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Common.Dependency;
using Common.Dependency.Arrow;
using Common.Dependency.Configs;
using Common.Dependency.Data;
using Common.Dependency.Schema;
using Common.Dependency.Sorting;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using CTrader.Lib.v2.UI.Controls.Builder;
using CTrader.Lib.v2.UI.Controls.Schema;
using CTrader.Lib.v2.UI.Controls.Terminal;
using MetaTrader.Lib.UI.Controls.Builder;
using MetaTrader.Lib.UI.Controls.Schema;
using MetaTrader.Lib.UI.Controls.Terminal;
using Microsoft.Win32;
using WelroTor.Lib.Data;
using WelroTor.Lib.Data.Expert.CTrader;
using WelroTor.Lib.Data.Expert.MetaTrader.Source;
using WelroTor.Lib.Data.Expert.Source;
using WelroTor.Lib.UI;
using WelroTor.Lib.UI.Controls.Schema;
using WelroTor.Lib.UI.Controls.Schema.Arrow;
using WelroTor.Lib.UI.Controls.Terminal;
using WelroTor.Lib.UI.Windows.Modal;

namespace WelroTor.App.Schema
{
    /// <summary>
    /// The schema: the source and receiver terminals, the arrows between them, and the scheme file
    /// they are loaded from and saved to.
    /// </summary>
    public class SchemaViewModel : BaseViewModel, ISchemaViewModel
    {
        private readonly IConfigurationService _configuration;

        /// <summary>
        /// This is set at the end of every LoadSchema call, whether or not the scheme file could be
        /// read.
        /// </summary>
        public bool IsLoaded { get; private set; }

        /// <summary>
        /// True while any connection switch on any tile holds a change that ApplyConnections has
        /// not yet written.
        /// </summary>
        public bool IsAnyTerminalAwaitingApplySetting =>
            GetAllTerminals().Any(t => t.ConnectionList.Any(c => c.Context.IsAwaitingApplySetting));

        public IArrowService ArrowService { get; }

        public ObservableCollection<ITerminal> Sources { get; set; } = new ObservableCollection<ITerminal>();

        public ObservableCollection<ITerminal> Receivers { get; set; } = new ObservableCollection<ITerminal>();

        public event Action<NavButtonType, bool> ChangeEnableNavButtonEvent;

        public event Action<ITerminalViewModel> DeleteTerminal;

        /// <summary>
        /// Set while the program runs as a trial; raised instead of adding a terminal past the
        /// trial's limits.
        /// </summary>
        public Action DemoSignalEvent { get; set; }

        public SchemaViewModel(IConfigurationService configuration)
        {
            _configuration = configuration;
            // The arrow service is handed the two collection instances themselves and the role
            // query, so it reads the current tiles.
            ArrowService = new ArrowService(Sources, Receivers, GetAllTerminalByType);
        }

        #region Queries

        // The queries build their lists on the UI thread: a tile's Context is its DataContext, and
        // the EA listener, the order grids and the installation ask from other threads.
        public IEnumerable<ITerminalViewModel> GetAllTerminals() =>
            Host.Dispatcher.Invoke(() => Sources.Concat(Receivers).Select(t => t.Context).ToList());

        public IEnumerable<T> GetAllTerminals<T>() => GetAllTerminals().OfType<T>();

        /// <summary>
        /// Any role other than Source or Receiver gives an empty list.
        /// </summary>
        public IEnumerable<ITerminalViewModel> GetAllTerminalByType(RoleType type) =>
            Host.Dispatcher.Invoke(() => (type == RoleType.Source ? Sources : type == RoleType.Receiver ? Receivers : Enumerable.Empty<ITerminal>()).Select(t => t.Context).ToList());

        public IEnumerable<ITerminalViewModel> GetAllTerminalByPlatform(PlatformType type) => GetAllTerminals().Where(t => t.Platform == type);

        /// <summary>
        /// Returns null when no tile has the Guid. Sources come before receivers, so a source wins
        /// on a duplicate Guid.
        /// </summary>
        public ITerminalViewModel GetTerminalByGuid(Guid guid) => GetAllTerminals().FirstOrDefault(t => t.ExpertData.Guid == guid);

        public IEnumerable<IExpertData> GetAllExpertData() => GetAllTerminals().Select(t => t.ExpertData);

        public IEnumerable<T> GetAllExpertData<T>() where T : IExpertData => GetAllExpertData().OfType<T>();

        #endregion

        #region Terminals

        /// <summary>
        /// Asks for the platform and runs its builder; the terminal stays when the builder
        /// finishes.
        /// </summary>
        public void AddNewTerminal(RoleType roleType)
        {
            // IsPastTrial is true only when DemoSignalEvent is set, so the invocation below always
            // has a handler.
            if (IsPastTrial(roleType))
            {
                DemoSignalEvent();
                return;
            }

            var platform = PlatformChoice.Ask();
            // A null platform ends here; nothing is created or added.
            if (platform == null)
                return;

            ITerminal terminal;
            Lib.UI.Controls.Builder.Builder builder;
            // Any platform other than MetaTrader gets a cTrader terminal and builder.
            if (platform == PlatformType.MetaTrader)
            {
                var mtTerminal = this.CreateMtTerminal(roleType);
                // The builder works on the new tile's Context, cast to the platform's own view
                // model type.
                builder = new MtBuilder((MtTerminalViewModel)mtTerminal.Context);
                terminal = mtTerminal;
            }
            else
            {
                var ctTerminal = this.CreateCtTerminal(roleType);
                builder = new CtBuilder((CtTerminalViewModel)ctTerminal.Context);
                terminal = ctTerminal;
            }

            // The new terminal is in the lists while its builder runs, so the builder's connection
            // page and sort see it.
            Add(terminal);
            // If the builder dialog does not return true, Remove takes the tile off again, unhooks
            // its events and refreshes the other role.
            if (!ModalWindow.ShowDialog(builder))
                Remove(terminal.Context);
        }

        /// <summary>
        /// While the program runs as a trial, one more terminal of the role would pass its limits.
        /// </summary>
        private bool IsPastTrial(RoleType role) =>
            DemoSignalEvent != null && !Trial.CanAdd(role, GetAllTerminalByType(role).Count());

        private void Add(ITerminal terminal)
        {
            var context = terminal.Context;
            // The arrow events and the four schema handlers are attached before the tile joins its
            // list; Remove detaches the same set.
            ArrowService.AttachEvents(context);
            if (context is ISchemaEventSupport events)
            {
                events.SelectedTerminalEvent += OnSelectedTerminal;
                events.HoverStateChangedEvent += OnHoverStateChanged;
                events.DeleteTerminalEvent += OnDeleteTerminal;
                events.NavButtonEnableChangedEvent += OnNavButtonEnableChanged;
            }
            (context as ILocalizationChangeEventSupport)?.AttachLocalizationEvent();
            (context.Type == RoleType.Source ? Sources : Receivers).Add(terminal);
            // The new tile refreshes its own switches, and each tile of the other role refreshes
            // with the new one passed in, so both sides show the possible connection.
            context.RefreshConnectedTerminals();
            foreach (var other in GetAllTerminalByType(context.AnotherType))
                other.RefreshConnectedTerminals(context);
        }

        /// <summary>
        /// Takes the terminal off the schema and out of the other role's switches.
        /// </summary>
        private void Remove(ITerminalViewModel context)
        {
            ArrowService.DetachEvents(context);
            if (context is ISchemaEventSupport events)
            {
                events.SelectedTerminalEvent -= OnSelectedTerminal;
                events.HoverStateChangedEvent -= OnHoverStateChanged;
                events.DeleteTerminalEvent -= OnDeleteTerminal;
                events.NavButtonEnableChangedEvent -= OnNavButtonEnableChanged;
            }
            (context as ILocalizationChangeEventSupport)?.DetachLocalizationEvent();
            var list = context.Type == RoleType.Source ? Sources : Receivers;
            // First throws when the tile is not in its role's list, so Remove expects a terminal
            // that Add put there.
            list.Remove(list.First(t => t.Context == context));
            // The other role's tiles refresh without an argument, which takes the removed tile out
            // of their switches.
            foreach (var other in GetAllTerminalByType(context.AnotherType))
                other.RefreshConnectedTerminals();
            ArrowService.RedrawArrow();
        }

        /// <summary>
        /// A deleted MetaTrader terminal loses its EA settings files; a deleted receiver leaves the
        /// sources that copied to it, and their settings are written again.
        /// </summary>
        private void OnDeleteTerminal(TerminalViewModel terminal, bool saveScheme)
        {
            // Remove runs first, so a deleted source is no longer among the sources whose receiver
            // lists are checked below.
            Remove(terminal);
            if (terminal.Platform == PlatformType.MetaTrader)
                Host.GetService<IConfigRemoveAction>().RemoveSettings(terminal.ExpertData);
            // Only MetaTrader sources (SourceData) get their settings file written again; for a
            // cTrader source, only its receiver list changes here.
            foreach (var source in GetAllExpertData<BaseSourceData>())
                if (source.Receivers.RemoveAll(r => r.Guid == terminal.ExpertData.Guid) > 0 && source is SourceData mtSource)
                    Host.GetService<IConfigSourceWriter>().WithSourceExpert(mtSource).PerformAction();
            // DeleteAllTerminal passes false and saves once after its loop instead of once per
            // terminal.
            if (saveScheme)
                SaveSchema(SchemaSaveLoadMode.Auto);
            DeleteTerminal?.Invoke(terminal);
        }

        /// <summary>
        /// Before a load, tiles are only taken off the schema. Otherwise each tile's own
        /// DeleteTerminal is called with false, and the scheme is saved once at the end.
        /// </summary>
        public void DeleteAllTerminal(bool isBeforeLoad = false)
        {
            // The loop runs over a snapshot, because removing tiles changes Sources and Receivers.
            foreach (var terminal in GetAllTerminals().ToList())
            {
                if (isBeforeLoad)
                    Remove(terminal);
                else
                    terminal.DeleteTerminal(false);
            }
            if (!isBeforeLoad)
                SaveSchema(SchemaSaveLoadMode.Auto);
        }

        /// <summary>
        /// Marks only the chosen tile as selected, tells every tile of the other role which tile
        /// that is, and colours the chosen tile's arrows.
        /// </summary>
        private void OnSelectedTerminal(TerminalViewModel selected)
        {
            foreach (var terminal in GetAllTerminals())
            {
                terminal.IsSelected = terminal == selected;
                if (terminal.Type == selected.AnotherType)
                    terminal.AnotherTypeSelectedTerminal = selected;
            }
            ArrowService.ColoredArrow(selected);
        }

        private void OnHoverStateChanged(TerminalViewModel terminal)
        {
            // Entering a tile highlights its arrows; leaving it redraws every arrow with true, as
            // a layout change does.
            if (terminal.IsMouseEntered)
                terminal.HighlightsArrow();
            else
                ArrowService.RedrawArrow(true);
        }

        private void OnNavButtonEnableChanged(NavButtonType type) => ChangeEnableNavButtonEvent?.Invoke(type, true);

        /// <summary>
        /// A string that is not a Guid, or a Guid no tile has, does nothing; otherwise the settings
        /// open on the UI thread.
        /// </summary>
        public async Task ShowSettingsTerminal(string expertGuid)
        {
            if (Guid.TryParse(expertGuid, out var guid) && GetTerminalByGuid(guid) is ITerminalViewModel terminal)
                await Host.Dispatcher.InvokeAsync(() => terminal.ShowSettingsAndFillData());
        }

        /// <summary>
        /// Writes the switched connections into the sources' receiver lists and shows them as
        /// applied.
        /// </summary>
        public void ApplyConnections()
        {
            // Every source-receiver pair is checked. The first pending connection for the pair
            // found on either tile decides it, and a pair with none keeps its entry unchanged.
            foreach (var source in GetAllTerminalByType(RoleType.Source))
            {
                var data = (BaseSourceData)source.ExpertData;
                foreach (var receiver in GetAllTerminalByType(RoleType.Receiver))
                {
                    var pending = source.ConnectionList.Concat(receiver.ConnectionList)
                        .Select(c => c.Context)
                        .FirstOrDefault(c => c.IsAwaitingApplySetting && c.Source == source && c.Receiver == receiver);
                    if (pending == null)
                        continue;
                    // Any old entry for the receiver is dropped first, so a checked switch leaves
                    // exactly one entry and an unchecked one leaves none.
                    data.Receivers.RemoveAll(r => r.Guid == receiver.ExpertData.Guid);
                    if (pending.IsChecked)
                        data.Receivers.Add(new ReceiverInfo
                        {
                            Guid = receiver.ExpertData.Guid,
                            Name = receiver.ExpertData.NameInScheme,
                            // A cTrader receiver's path is its Guid, as its source's settings file holds it.
                            Path = receiver.Platform == PlatformType.CTrader ? receiver.ExpertData.Guid.ToString() : receiver.ExpertData.MtPath,
                            TaskFolder = receiver.ExpertData.TerminalHash,
                            Type = receiver.Platform == PlatformType.CTrader ? ReceiverType.CtReceiver : ReceiverType.MtReceiver
                        });
                }
            }
            // Every tile refreshes after all pairs are written, then the arrows are redrawn once.
            foreach (var terminal in GetAllTerminals())
                terminal.RefreshConnectedTerminals();
            ArrowService.RedrawArrow();
        }

        #endregion

        #region Scheme file

        /// <summary>
        /// Loads the scheme from the last scheme path; Manual marks a load the user asked for.
        /// </summary>
        public void LoadSchema(SchemaSaveLoadMode mode)
        {
            var schemaConfig = _configuration.SchemaConfig;
            // If Deserialize returns false, the current tiles stay as they are, and IsLoaded is
            // still set.
            if (schemaConfig.Deserialize(_configuration.AppConfig.LastSchemaLoadPath))
            {
                // Passing true only takes the old tiles off: no settings files are removed and no
                // save happens in the middle of the load.
                DeleteAllTerminal(true);
                var pastTrial = false;
                foreach (var data in schemaConfig.IExpertDataCollection)
                {
                    // A trial adds no terminal past its limits, and says so once.
                    var role = data is BaseSourceData ? RoleType.Source : RoleType.Receiver;
                    // Each entry is checked against the count of that role's tiles added so far,
                    // so under a trial it is the later entries of a role that are skipped.
                    if (IsPastTrial(role))
                        pastTrial = true;
                    else
                        Add(data is ICtBaseExpertData ctData ? this.CreateCtTerminal(ctData) : this.CreateMtTerminal(data));
                }
                if (pastTrial)
                    DemoSignalEvent();
                // The arrows and the sorting are set up once, after every tile is in place.
                ArrowService.RedrawArrow();
                Host.GetService<ISortService>().InitSorting();
            }
            IsLoaded = true;
        }

        /// <summary>
        /// Saves to the last scheme path; Manual first asks the user for the file.
        /// </summary>
        public void SaveSchema(SchemaSaveLoadMode mode)
        {
            var appConfig = _configuration.AppConfig;
            // Only Manual asks for a file. The chosen path becomes the last scheme path, and the
            // app config is saved before the scheme.
            if (mode == SchemaSaveLoadMode.Manual)
            {
                // The dialog opens with the current scheme's file name.
                var dialog = new SaveFileDialog { Filter = "XML|*.xml", FileName = System.IO.Path.GetFileName(appConfig.LastSchemaLoadPath) };
                if (dialog.ShowDialog() != true)
                    return;
                appConfig.LastSchemaLoadPath = dialog.FileName;
                appConfig.Serialize();
            }
            // Auto writes straight to the last scheme path without asking.
            _configuration.SchemaConfig.Serialize(GetAllExpertData().ToList(), appConfig.LastSchemaLoadPath);
        }

        public void UserLoadSchema()
        {
            var dialog = new OpenFileDialog { Filter = "XML|*.xml" };
            // A cancelled dialog changes nothing. Otherwise the chosen file becomes the last
            // scheme path, is saved in the app config, and is loaded as Manual.
            if (dialog.ShowDialog() != true)
                return;
            _configuration.AppConfig.LastSchemaLoadPath = dialog.FileName;
            _configuration.AppConfig.Serialize();
            LoadSchema(SchemaSaveLoadMode.Manual);
        }

        #endregion
    }
}
