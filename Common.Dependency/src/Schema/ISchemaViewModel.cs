/*
 * View model of the schema: source and receiver terminal collections, the arrow service for the
 * links between them, terminal and expert data lookups by role, platform, guid or type, and add,
 * load, save, settings and delete operations. It raises events to enable or disable a navigation
 * button and to delete a terminal, and holds a settable demo signal callback.
 */
using Common.Dependency.Arrow;
using Common.Dependency.Data;
using Common.Dependency.Terminal;
using Common.Primitives.Enums;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Common.Dependency.Schema
{
    public interface ISchemaViewModel
    {
        bool IsLoaded { get; }

        bool IsAnyTerminalAwaitingApplySetting { get; }

        IArrowService ArrowService { get; }

        ObservableCollection<ITerminal> Sources { get; set; }

        ObservableCollection<ITerminal> Receivers { get; set; }

        event Action<NavButtonType, bool> ChangeEnableNavButtonEvent;

        event Action<ITerminalViewModel> DeleteTerminal;

        Action DemoSignalEvent { get; set; }

        IEnumerable<ITerminalViewModel> GetAllTerminals();

        /// <summary>
        /// The generic overloads of GetAllTerminals and GetAllExpertData return typed sequences;
        /// only GetAllExpertData limits T to IExpertData.
        /// </summary>
        IEnumerable<T> GetAllTerminals<T>();

        IEnumerable<ITerminalViewModel> GetAllTerminalByType(RoleType type);

        IEnumerable<ITerminalViewModel> GetAllTerminalByPlatform(PlatformType type);

        ITerminalViewModel GetTerminalByGuid(Guid guid);

        IEnumerable<IExpertData> GetAllExpertData();

        IEnumerable<T> GetAllExpertData<T>() where T : IExpertData;

        void AddNewTerminal(RoleType roleType);

        void UserLoadSchema();

        void LoadSchema(SchemaSaveLoadMode mode);

        void SaveSchema(SchemaSaveLoadMode mode);

        /// <summary>
        /// The only asynchronous member; it takes the expert guid as a string, not a Guid.
        /// </summary>
        Task ShowSettingsTerminal(string expertGuid);

        void DeleteAllTerminal(bool isBeforeLoad = false);
    }
}
