/*
 * Checks and applies the terminal folder chosen in a PathsBoxViewModel. Init subscribes to the
 * view model's two events: Check becomes the veto for candidates, and UpdateSelectedTerminal
 * stores each accepted selection. In Building mode a selection is applied to the terminal at once.
 * In Settings mode it waits until the owning control calls ApplySettings. Every failed check logs
 * the reason and shows a modal message.
 */
using System;
using System.Linq;
using Common.Localization;
using Common.Logger;
using WelroTor.Lib.UI.Controls.PathsBox.Models;
using WelroTor.Lib.UI.Controls.Terminal;
using WelroTor.Lib.UI.Windows.Modal;

namespace WelroTor.Lib.UI.Controls.PathsBox.Services
{
    public class PathsBoxService : ILocalizationNode
    {
        public class Errors : LocalizationNode
        {
            public class Path : LocalizationNode
            {
                public static LocalizationItem Select = new LocalizationItem(
                    "Please choose the Trading platform path",
                    "Select"
                );

                public static LocalizationItem Exist = new LocalizationItem(
                    "Your terminal already exists",
                    "Exist"
                );
            }
        }

        private readonly PathsBoxViewModel _context;

        private TerminalViewModel _terminal;

        public PathsBoxServiceMode Mode { get; }

        public TerminalPathModel TerminalPathInfo { get; private set; }

        public PathsBoxService(PathsBoxViewModel context, PathsBoxServiceMode mode = PathsBoxServiceMode.Building)
        {
            _context = context;
            Mode = mode;
        }

        public void Init(TerminalViewModel terminal)
        {
            // A second call is ignored, so the handlers are never subscribed twice and the view
            // model is not initialized again.
            if (_terminal != null)
                return;

            _terminal = terminal;

            _context.ChangedSelectedTerminal += UpdateSelectedTerminal;
            _context.CheckSelectedTerminal += o => Check(o);

            // Only terminals on the same platform as this terminal are passed on.
            _context.Init(_terminal.GetAllTypeTerminals().Where(t => t.Platform == _terminal.Platform).ToList(),
                Mode == PathsBoxServiceMode.Settings);
        }

        public void UpdateSelectedTerminal(TerminalPathModel terminalPathInfo)
        {
            // Null selections, such as a cleared selection, keep the last stored path.
            if (terminalPathInfo == null)
                return;

            TerminalPathInfo = terminalPathInfo;

            if (Mode == PathsBoxServiceMode.Building)
                ApplySettings();
        }

        public bool Check(TerminalPathModel terminalPathInfo = null)
        {
            // An explicit candidate is preferred over the stored selection. This lets the view
            // model check a path before it is selected.
            string path = terminalPathInfo?.Path ?? TerminalPathInfo?.Path;

            if (path == null)
            {
                Logger.Info(LoggerTag.FC_Builder, "Selected terminal is empty");
                ModalWindow.ShowInfo(Errors.Path.Select);
                return false;
            }

            if (!FindTerminalExe(path))
            {
                Logger.Info(LoggerTag.FC_Builder, "Wrong directory path");
                ModalWindow.ShowInfo(Errors.Path.Select);
                return false;
            }

            if (TerminalPathExistsInScheme(path))
            {
                Logger.Info(LoggerTag.FC_Builder, "Exists terminal in scheme");
                ModalWindow.ShowInfo(Errors.Path.Exist);
                return false;
            }

            return true;
        }

        public void ApplySettings()
        {
            _terminal.SetPathInfo(TerminalPathInfo);

            _terminal.UpdateIcon();
        }

        /// <summary>
        /// A path counts as taken when any terminal uses it, unless it is this terminal's own path.
        /// For example, if this terminal has X and another has Y, then checking Y returns true and
        /// checking X returns false.
        /// </summary>
        private bool TerminalPathExistsInScheme(string path = null) => _terminal
                                                                       .GetAllTypeTerminals()
                                                                       .Any(x => x.ExpertData.MtPath == path) &&
                                                                       _terminal.ExpertData.MtPath != path;

        private bool FindTerminalExe(string path)
        {
            try
            {
                // Only the top folder is searched, for names matching terminal*.exe.
                if (System.IO.Directory.GetFiles(path, "terminal*.exe", System.IO.SearchOption.TopDirectoryOnly)
                    .Length > 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(LoggerTag.FC_Builder, ex, $"Error find terminal exe in directory: {path}");
            }

            return false;
        }
    }
}
