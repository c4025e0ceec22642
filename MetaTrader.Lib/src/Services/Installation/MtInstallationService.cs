/*
 * Installs expert configurations from the schema into MetaTrader terminals and handles running
 * terminals that must be restarted for the install to take effect. ApplyScheme builds one
 * MtInstaller per source and receiver expert, either for a single expert or for every expert in
 * the schema. It then prepares each installer's actions in parallel and finds running terminals
 * whose actions need a restart. If the user agrees, those terminals are shut down and their
 * process owner is recorded first. The install actions then run in parallel, and the closed
 * terminals are started again at the end.
 */
using Common.Dependency.Data;
using Common.Dependency;
using Common.Dependency.MtInstallation;
using Common.Dependency.Schema;
using Common.Localization;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using WelroTor.Lib.Data.Expert.MetaTrader.Source;
using WelroTor.Lib.UI.Controls.ConfirmationBox;
using WelroTor.Lib.UI.Windows.Modal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Env = Common.Constants.Env;
using MoreLinq;
using Common.Logger;
using Common.Dependency.Terminal;
using MetaTrader.Lib.Services.Installation.Actions;
using System.Diagnostics;

namespace MetaTrader.Lib.Services.Installation
{
    public class MtInstallationService : IMtInstallationService, ILocalizationNode
    {
        #region ILocalizationNodes

        /// <summary>
        /// Static LocalizationItem fields hold the user-facing texts shown by the dialogs in
        /// ApplyScheme.
        /// </summary>
        public static LocalizationItem Completed =
            new LocalizationItem("Configuration completed successfully!", "Completed");

        public static LocalizationItem PleaseRun =
            new LocalizationItem("Please run the necessary terminals to start the copying process.", "PleaseRun");

        public static LocalizationItem Restart =
            new LocalizationItem(
                "It is necessary to restart the following terminals to install Copier on chart:",
                "Restart");

        public static LocalizationItem CanClose =
            new LocalizationItem(
                "Can Copier close these terminals now?",
                "CanClose");

        public static LocalizationItem CannotInstall =
            new LocalizationItem(
                "Cannot install Experts on charts while trading terminals are running.\nPlease close trading terminals and try again.",
                "CannotInstall");

        public static LocalizationItem CannotInstallNote =
            new LocalizationItem(
            "Note that this is necessary only when you need to reinstall experts on charts,\nif you just want to chage settings for experts then it is not necessary to restart terminals.",
            "CannotInstallNote");

        #endregion ILocalizationNodes

        /// <summary>
        /// Resolved once in the constructor and used to list expert data and to look up terminals
        /// by guid.
        /// </summary>
        private readonly ISchemaViewModel _schema;

        public MtInstallationService()
        {
            _schema = Host.GetService<ISchemaViewModel>();
        }


        #region IMtInstallationService Members

        /// <summary>
        /// A null data installs every source and receiver expert in the schema, while a non-null
        /// data installs only that expert. isAutoStart takes effect only for a non-null data, and
        /// showMessages adds a completion dialog. Any exception is logged and swallowed, so callers
        /// get no failure signal.
        /// </summary>
        public void ApplyScheme(IExpertData data, bool isAutoStart, bool showMessages = false)
        {
            try
            {
                Logger.Info(LoggerTag.MT_Installation, "Installation was started");

                List<MtInstaller> InstallData()
                {
                    var sources = new List<SourceData>();
                    var receivers = new List<ReceiverData>();

                    if (data == null)
                    {
                        sources.AddRange(_schema.GetAllExpertData<SourceData>());
                        receivers.AddRange(_schema.GetAllExpertData<ReceiverData>());
                    }
                    else
                    {
                        // Data that is neither SourceData nor ReceiverData leaves both lists
                        // empty. No installers are created, but the autostart and message steps
                        // still run.
                        if (data is SourceData sourceExpertData)
                        {
                            sources.Add(sourceExpertData);
                        }
                        else if (data is ReceiverData receiverExpertData)
                        {
                            receivers.Add(receiverExpertData);
                        }
                    }

                    // Logs each source with its receivers resolved by guid, and each receiver,
                    // before any installer is created.
                    LogExpertData();

                    // Source installers come first and receiver installers second, one per expert
                    // data.
                    var allInstallers = new List<MtInstaller>(CreateSourcesInstallers().Concat(CreateReceiversInstallers()));

                    Logger.Info(LoggerTag.MT_Installation, "All terminal installers was created successfully!");

                    return allInstallers;

                    void LogExpertData()
                    {
                        sources.ForEach(sourceData =>
                        {
                            Logger.Info(LoggerTag.MT_Installation, "Create installer for source terminal");

                            Logger.Info(LoggerTag.MT_Installation, "Create installer for source " + sourceData.NameInScheme + " (" + sourceData.MtPath + ")");
                            Logger.Info(LoggerTag.MT_Installation, string.Format("Receivers count = {0}", sourceData.Receivers.Count));

                            for (var i = 0; i < sourceData.Receivers.Count; i++)
                            {
                                // A receiver guid that the schema cannot resolve is only logged.
                                // It does not stop the installer for that source from being
                                // created.
                                var terminal = _schema.GetTerminalByGuid(sourceData.Receivers[i].Guid);
                                var text = terminal == null
                                    ? string.Format("Cannot find receiver by guid: {0} for source {1}",
                                        sourceData.Receivers[i].Guid, sourceData.NameInScheme)
                                    : string.Format("Receiver {0} : {1} ({2})", i, terminal.ExpertData.NameInScheme,
                                        terminal.ExpertData.MtPath);
                                Logger.Info(LoggerTag.MT_Installation, text);
                            }
                        });

                        receivers.ForEach(receiverData =>
                        {
                            Logger.Info(LoggerTag.MT_Installation, "Create installer for receiver terminal");

                            Logger.Info(LoggerTag.MT_Installation, "Create installer for receiver " + receiverData.NameInScheme + " (" + receiverData.MtPath + ")");
                        });
                    }

                    IEnumerable<MtInstaller> CreateSourcesInstallers()
                    {
                        Logger.Info(LoggerTag.MT_Installation, "Create installers for source terminals");

                        var installers = new List<MtInstaller>();
                        foreach (var sourceData in sources)
                        {
                            Logger.Info(LoggerTag.MT_Installation, "Create installer for source " + sourceData.NameInScheme + " (" + sourceData.MtPath + ")");
                            Logger.Info(LoggerTag.MT_Installation, string.Format("Receivers count = {0}", sourceData.Receivers.Count));

                            for (var i = 0; i < sourceData.Receivers.Count; i++)
                            {
                                var terminal = _schema.GetTerminalByGuid(sourceData.Receivers[i].Guid);
                                var text = terminal == null
                                    ? string.Format("Cannot find receiver by guid: {0} for source {1}",
                                        sourceData.Receivers[i].Guid, sourceData.NameInScheme)
                                    : string.Format("Receiver {0} : {1} ({2})", i, terminal.ExpertData.NameInScheme,
                                        terminal.ExpertData.MtPath);
                                Logger.Info(LoggerTag.MT_Installation, text);
                            }

                            // An installer is created for the source even when some of its
                            // receivers could not be found.
                            installers.Add(new MtInstaller(sourceData));
                        }

                        return installers;
                    }

                    IEnumerable<MtInstaller> CreateReceiversInstallers()
                    {
                        Logger.Info(LoggerTag.MT_Installation, "Create installers for receiver terminals");

                        var installers = new List<MtInstaller>();
                        foreach (var receiverData in receivers)
                        {
                            Logger.Info(LoggerTag.MT_Installation, "Create installer for receiver " + receiverData.NameInScheme + " (" + receiverData.MtPath + ")");

                            installers.Add(new MtInstaller(receiverData));
                        }

                        return installers;
                    }
                }

                void PrepareActionsForTerminals(IEnumerable<MtInstaller> allTerminalInstallers)
                {
                    Logger.Info(LoggerTag.MT_Installation, "Prepare actions for terminal installers.");

                    // Each installer's preparation runs concurrently with the others.
                    // Parallel.ForEach returns only after all have finished, and an exception from
                    // any of them arrives as an AggregateException in the outer catch.
                    Parallel.ForEach(allTerminalInstallers, terminalInstaller =>
                    {
                        Logger.Info(LoggerTag.MT_Installation, "Prepare actions for terminal " + terminalInstaller.ExpertData.NameInScheme);
                        terminalInstaller.PrepareActionsForThisTerminal();
                        Logger.Info(LoggerTag.MT_Installation, "All actions for terminal " + terminalInstaller.ExpertData.NameInScheme + " was prepared");
                    });

                    Logger.Info(LoggerTag.MT_Installation, "All actions for terminal installers was prepared.");
                }

                IList<MtInstaller> GetTerminalsForRestart(IEnumerable<MtInstaller> allTerminalInstallers)
                {
                    Logger.Info(LoggerTag.MT_Installation, "Get terminals for restart");

                    // A terminal is selected only if it is currently launched and at least one of
                    // its prepared actions requires a restart. Terminals that are not running are
                    // never closed or restarted.
                    var terminalsForRestart = allTerminalInstallers.Where(p => MtUtils.IsLaunched(p.ExpertData.MtPath)
                    && p.InstallActions.Any(installAction => installAction.ShouldRestartTerminal)).ToList();

                    terminalsForRestart.ForEach(r => Logger.Info(LoggerTag.MT_Installation, "Need to restart terminal " + r.ExpertData.NameInScheme + " (" + r.ExpertData.MtPath + ")"));

                    return terminalsForRestart;
                }

                // Returns true only when there are terminals to close and the user declines. It
                // returns false when the list is empty or the user agreed and the terminals were
                // shut down.
                bool CloseTerminalsIfUserAllows(IList<MtInstaller> terminalsForClose)
                {
                    if (!terminalsForClose.Any())
                    {
                        return false;
                    }

                    if (UserAllowsToRestartTerminals())
                    {
                        Logger.Info(LoggerTag.MT_Installation, "Allowed to close terminals");

                        CLoseAllMt4Terminals();
                    }
                    else
                    {
                        // Returning true makes ApplyScheme stop before any install action is
                        // performed, so nothing is written while the terminals run.
                        ModalWindow.ShowInfo(CannotInstall, CannotInstallNote);
                        return true;
                    }

                    return false;

                    bool UserAllowsToRestartTerminals()
                    {
                        return ModalWindow.ShowDialog(
                            new ConfirmationBox(Restart, GetTerminalNamesColumn(), CanClose));
                    }

                    void CLoseAllMt4Terminals()
                    {
                        foreach (var terminalInstaller in terminalsForClose)
                        {
                            // The owner is read before ShutDown, while the terminal's process
                            // still exists to be queried.
                            terminalInstaller.StartedByDomainUser = GetTerminalProcessOwner(terminalInstaller.ExpertData.MtPath);
                            MtUtils.ShutDown(terminalInstaller.ExpertData.MtPath);
                        }

                        // Waits a fixed 2000 ms after all shutdowns so the terminals can exit
                        // before their files are written. No check is made that they actually
                        // exited.
                        System.Threading.Thread.Sleep(2000);//Wait for complete close
                    }

                    // Joins the terminal names with ", " and wraps them into lines for the
                    // confirmation box. When the running character count reaches a multiple of 78,
                    // a line break is inserted right after the last ", " seen, and counting
                    // restarts from there. For example, with names of 20 characters, the count
                    // hits 78 after the comma at index 66, so Env.NL is inserted at 68. If no
                    // comma has been seen on the current line, no break is made until a later
                    // multiple of 78.
                    string GetTerminalNamesColumn()
                    {
                        var names = string.Join(", ", terminalsForClose.Select(cb => cb.ExpertData.NameInScheme));
                        var i = 0;
                        var lastIndex = -1;
                        var charCountInRaw = 0;

                        while (i < names.Length)
                        {
                            lastIndex = names[i] == ',' ? i : lastIndex;

                            if (charCountInRaw > 0 && charCountInRaw % 78 == 0)
                            {
                                // The break is skipped when the current character is itself the
                                // comma and nothing follows its trailing space.
                                if (lastIndex >= 0 && (i != lastIndex || i + 2 < names.Length))
                                {
                                    names = names.Insert(lastIndex + 2, Env.NL);
                                    i = lastIndex + 2;
                                    // Set to -1 because the increment at the end of the loop
                                    // brings it to 0 for the new line.
                                    charCountInRaw = -1;
                                    lastIndex = -1;
                                }
                            }

                            i++;
                            charCountInRaw++;
                        }

                        return names;
                    }
                }

                void PerformAllInstallActions(IEnumerable<MtInstaller> allTerminalInstallers)
                {
                    Logger.Info(LoggerTag.MT_Installation, "Start copying files...");

                    // Install actions of all terminals run concurrently, and this returns only
                    // when every installer has finished.
                    Parallel.ForEach(allTerminalInstallers, terminalInstaller =>
                    {
                        terminalInstaller.PerformInstallActions();
                    });
                }

                // The steps must run in this order. Restart detection reads the InstallActions
                // that preparation fills, and closing must happen before the actions write into
                // the terminals.
                var allTerminalInstallers = InstallData();

                PrepareActionsForTerminals(allTerminalInstallers);

                var terminalsForClose = GetTerminalsForRestart(allTerminalInstallers);

                var userRefusedClose = CloseTerminalsIfUserAllows(terminalsForClose);

                if (userRefusedClose) return;

                PerformAllInstallActions(allTerminalInstallers);

                // Autostart applies only to the single expert that was passed in, never to a
                // whole-schema install.
                if (data != null)
                {
                    if (isAutoStart)
                    {
                        MtUtils.StartTerminal(data.MtPath);
                    }
                }

                Logger.Info(LoggerTag.MT_Installation, "Installation was finished");


                if (showMessages)
                {
                    // The "please run" line is added only when terminals were closed. Otherwise
                    // the second text is empty.
                    ModalWindow.ShowInfo(
                        Completed,
                        terminalsForClose.Any() ? PleaseRun : string.Empty);
                }

                // Only the terminals closed above are started again, after the install actions and
                // the optional message. This point is never reached when the user refused or an
                // exception occurred.
                StartTerminalsAgain(terminalsForClose);

                void StartTerminalsAgain(IEnumerable<MtInstaller> terminals)
                {
                    terminals.ForEach(installer => MtUtils.StartTerminal(installer.ExpertData.MtPath));
                }
            }
            catch (Exception e)
            {
                // If the failure happens after terminals were shut down, they are not started
                // again here.
                Logger.Error(LoggerTag.MT_Installation, e, "Installation failed");
            }
        }

        /// <summary>
        /// Finds the terminal's process from its executable and asks WMI for the owner of that
        /// process id. Win32_Process.GetOwner returns 0 on success and fills args with the user
        /// name and the domain. The result is the domain and user joined by Env.SEP. "No owner" is
        /// returned when no process is found, GetOwner does not return 0, or the WMI query throws.
        /// </summary>
        private static string GetTerminalProcessOwner(string terminalPath)
        {
            Process process = MtUtils.GetTerminalProcess(MtUtils.GetTerminalExe(terminalPath), isWriteLog: true);
            if (process != null)
            {
                try
                {
                    var managementSearcher = new System.Management.ManagementObjectSearcher(string.Format("Select * From Win32_Process Where ProcessID = {0}", process.Id));
                    foreach (System.Management.ManagementObject managementObject in managementSearcher.Get())
                    {
                        var args = new string[] { string.Empty, string.Empty };
                        if (Convert.ToInt32(managementObject.InvokeMethod("GetOwner", args)) == 0)
                        {
                            return string.Format("{0}{1}{2}", args[1], Env.SEP, args[0]);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A WMI failure is only logged, and the method falls through to "No owner".
                    Logger.Error(LoggerTag.MT_Installation, e, "Error terminal process owner");
                }
            }

            return "No owner";
        }
        #endregion
    }
}
