/*
 * Base view model for the terminal path picker. It holds the candidate paths, the current
 * selection and a Browse command. Two events link it to a service: CheckSelectedTerminal can veto
 * a candidate before it is selected or added, and ChangedSelectedTerminal reports each accepted
 * change. Subclasses fill Collection in Init.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Logger;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.PathsBox.Models;
using WelroTor.Lib.UI.Controls.PathsBox.Services;
using WelroTor.Lib.UI.Windows.Modal;

namespace WelroTor.Lib.UI.Controls.PathsBox
{
    public abstract class PathsBoxViewModel : BaseViewModel, ILocalizationNode
    {
        #region Commands

        #region BrowseCommand

        private RelayCommand _browseCommand;

        /// <summary>
        /// The command is created on first access and reused after that.
        /// </summary>
        public RelayCommand BrowseCommand =>
            _browseCommand ?? (_browseCommand = new RelayCommand(_ => CheckSpecifyAnotherPath()));

        #endregion

        #endregion Commands

        #region Collections

        public ObservableCollection<TerminalPathModel> Collection { get; set; }

        #endregion Collections

        #region Events

        /// <summary>
        /// Calls when new terminal selected
        /// </summary>
        public event Action<TerminalPathModel> ChangedSelectedTerminal;

        /// <summary>
        /// Passes the current selection, so it must run after the backing field has been updated.
        /// </summary>
        protected void OnChangedSelectedTerminal() =>
            ChangedSelectedTerminal?.Invoke(SelectedItemProperty);

        public event Func<TerminalPathModel, bool> CheckSelectedTerminal;

        /// <summary>
        /// With no subscriber every path passes. Because this is a Func event, only the last
        /// handler's result counts when several are attached.
        /// </summary>
        protected bool OnCheckSelectedTerminal(TerminalPathModel path) =>
            CheckSelectedTerminal == null || CheckSelectedTerminal(path);

        #endregion events

        #region Methods

        /// <summary>
        /// The name comes from the folder's last segment, taken as if it were a file name. C:\T\MT4
        /// gives MT4, but C:\T\Alpha.Beta gives Alpha.
        /// </summary>
        protected virtual TerminalPathModel GetTerminalPathModel(string path) => new TerminalPathModel
        {
            Name = System.IO.Path.GetFileNameWithoutExtension(path),
            Path = path
        };

        /// <summary>
        /// Asks for a directory and selects it as terminal path
        /// </summary>
        protected void CheckSpecifyAnotherPath()
        {
            var dlg = new System.Windows.Forms.FolderBrowserDialog();

            // Closing or cancelling the dialog leaves the collection and the selection unchanged.
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

            var newTerminalPath = GetTerminalPathModel(dlg.SelectedPath);

            // The match is an exact, case-sensitive string comparison, so C:\mt4 and C:\MT4 count
            // as different entries.
            var alreeadyPath = Collection.FirstOrDefault(x => x.Path == newTerminalPath.Path);

            // A new path is added and selected only if it passes the check. A path that fails
            // leaves everything unchanged.
            if (alreeadyPath == null && OnCheckSelectedTerminal(newTerminalPath))
            {
                Collection.Add(newTerminalPath);

                SelectedItemProperty = newTerminalPath;
            }
            else if (alreeadyPath != null)
            {
                // An existing entry is reselected through the setter, so the check runs again. If
                // the entry is already selected, no change event fires.
                SelectedItemProperty = alreeadyPath;
            }
        }

        #endregion  Methods

        #region Properties

        #region SelectedItemProperty

        private TerminalPathModel _selectedItemProperty;

        /// <summary>
        /// Null is always accepted and clears the selection without raising
        /// ChangedSelectedTerminal. A rejected non-null value keeps the old selection. The event
        /// fires only when Set reports a real change.
        /// </summary>
        public TerminalPathModel SelectedItemProperty
        {
            get => _selectedItemProperty;
            set
            {
                if (value == null)
                {
                    Set(ref _selectedItemProperty, null);
                }
                else if (OnCheckSelectedTerminal(value))
                {
                    if (Set(ref _selectedItemProperty, value))
                        OnChangedSelectedTerminal();
                }
            }
        }

        #endregion SelectedItemProperty

        #region VisibilityProperty

        private Visibility _visibilityProperty;

        public Visibility VisibilityProperty
        {
            get => _visibilityProperty;
            set => Set(ref _visibilityProperty, value);
        }

        #endregion VisibilityProperty

        #endregion Properties

        /// <summary>
        /// Subclasses populate Collection here. The list holds the terminals to exclude, and the
        /// flag tells them whether the picker is in settings mode.
        /// </summary>
        public abstract void Init(List<ITerminalViewModel> excludeTerminals, bool isSettingMode = true);
    }
}
