/*
 * Backs a settings dialog made of tabs, named setting templates and a tab search. Init adds one
 * TabButton per tab type, and each tab control is built by reflection when its button calls
 * LoadCommand. TemplateCollection starts with an in-memory default template followed by the
 * templates the service returns for the terminal's platform and EA type. Creating a template first
 * writes every loaded setting into Terminal through SaveSettings and then persists it. Applying a
 * template clears all tabs and buttons and rebuilds them from the list given to the first Init
 * call, so Init must run before any template is applied.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Common.Dependency;
using Common.Dependency.Terminal;
using Common.Dependency.Templates;
using Common.Localization;
using WelroTor.Lib.Services.Configs.SettingsTemplate;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Fields.TextBoxField.Context;
using WelroTor.Lib.UI.Controls.Fields.TextBoxField.TextBoxFieldWithButton;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Controls.TabButton;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;
using WelroTor.Lib.UI.Windows.Modal;
using MoreLinq;

namespace WelroTor.Lib.UI.Controls.Settings
{
    /// <summary>
    /// Tabs and buttons stay empty after construction until Init is called by the owner.
    /// </summary>
    public class SettingsWindowViewModel : BaseViewModel, ILocalizationNode
    {
        #region Commands

        private RelayCommand<SettingsTemplateConfig, MouseButtonEventArgs> _removeTemplateCommand;
        public RelayCommand<SettingsTemplateConfig, MouseButtonEventArgs> RemoveTemplateCommand =>
        _removeTemplateCommand ?? (_removeTemplateCommand =
            new RelayCommand<SettingsTemplateConfig, MouseButtonEventArgs>(
                (t, e) =>
                {
                    // The event is marked handled before any check, so the click stops routing
                    // even when nothing is removed.
                    e.Handled = true;
                    if (t == null) return;
                    // The default entry is built in memory by InitTemplate rather than loaded
                    // through the service, so it is kept.
                    if (t.Name == TemplateBoxL.DefaultTemplateName) return;
                    TemplateCollection.Remove(t);
                    _settingsTemplateService.DeleteTemplateFile(t.Name, Terminal.ExpertData.TradingPlatform,
                        Terminal.ExpertData.EaType);
                }));


        private RelayCommand<SettingsTemplateConfig> _applyTemplateCommand;

        public RelayCommand<SettingsTemplateConfig> ApplyTemplateCommand =>
        _applyTemplateCommand ?? (_applyTemplateCommand =
            new RelayCommand<SettingsTemplateConfig>(template =>
            {
                // The active tab is captured before the collections are cleared so the same tab
                // can be reopened after the template is applied; with no active button the first
                // tab is opened.
                var activeTab = ButtonCollection.FirstOrDefault(b => b.State == TabButtonState.Active)?.TabType;

                // Both collections are emptied because Init appends buttons, and new tab controls
                // are then constructed against Terminal after the template has been applied to it.
                TabCollection.Clear();
                ButtonCollection.Clear();

                Terminal.ApplyTemplate(template, template.IsDefault);
                SetViewAppliedTemplate(template.Name);

                // Init keeps the list from its first call, so this reuses it; if Init was never
                // called, _initList is null and the ForEach inside Init throws.
                Init(_initList, activeTab);
            }));


        private RelayCommand _templateBoxButtonCommand;

        public RelayCommand TemplateBoxButtonCommand =>
        _templateBoxButtonCommand ?? (_templateBoxButtonCommand =
            new RelayCommand(_ =>
            {
                var name = TemplateCreateContext.Text;

                if (!TemplateBoxValidator(name)) return;

                // Settings are written into Terminal before saving, so the template holds the
                // current edits; a failing setting aborts creation with nothing saved.
                if (!SaveSettings()) return;

                // The name is set on ExpertData before Save so the stored data carries it.
                Terminal.ExpertData.TemplateName = name;

                var newTemplate = _settingsTemplateService.Save(name, Terminal.ExpertData);
                TemplateCollection.Add(newTemplate);

                TemplateCreateContext.Text = string.Empty;
                SetViewAppliedTemplate(newTemplate.Name);
            }));


        /// <summary>
        /// Sets the info text, the context's IsValid flag and the border colour together, then
        /// returns the result; e.g. "a/b" fails with ErrorFileName on '/', and a name equal to an
        /// existing entry (exact, case-sensitive match) fails with ErrorExist.
        /// </summary>
        private bool TemplateBoxValidator(string templateName)
        {
            bool validation;

            if (!string.IsNullOrWhiteSpace(templateName))
            {
                var validFileName = IsValidFileName(templateName);

                var notExist = !TemplateCollection.Any(t => t.Name == templateName);

                if (!validFileName) TemplateBoxInfo = TemplateBoxL.Info.ErrorFileName;
                else if (!notExist) TemplateBoxInfo = TemplateBoxL.Info.ErrorExist;
                else TemplateBoxInfo = TemplateBoxL.Info.Default;

                validation = validFileName && notExist;
            }
            else
            {
                // Null, empty or whitespace-only names are reported with the file-name error, not
                // a separate message.
                TemplateBoxInfo = TemplateBoxL.Info.ErrorFileName;
                validation = false;
            }

            TemplateCreateContext.IsValid = validation;
            ChangeTemplateBoxBrush(validation);
            return validation;
        }

        /// <summary>
        /// Only characters listed in _errorFileSymbols are rejected; e.g. "my:set" fails on ':',
        /// while other characters pass.
        /// </summary>
        private bool IsValidFileName(string name)
        {
            return !name.Any(c => _errorFileSymbols.Any(s => c == s));
        }


        private RelayCommand<TextBoxContext> _searchChangedCommand;

        public RelayCommand<TextBoxContext> SearchChangedCommand =>
        _searchChangedCommand ?? (_searchChangedCommand =
            new RelayCommand<TextBoxContext>(s =>
            {
                // Every text change rebuilds the match list from scratch and restarts Enter
                // navigation at the first match.
                _searchItems.Clear();
                _searchIndex = 0;

                var txt = s.Text.ToLower().Trim();
                // Escaping makes the input match literally; the length check below runs on the
                // escaped text, so "a." becomes "a\." of length 3 and already starts a search.
                txt = Regex.Escape(txt);

                if (txt.Length >= 3)
                {
                    var isFirstFocus = false;

                    foreach (var button in ButtonCollection)
                    {
                        // Tag texts are lowered when they are parsed, like the search text, so
                        // matching ignores case.
                        var tags = button.TabTags.Where(i => Regex.IsMatch(i.Text, txt)).ToList();

                        if (tags.Count == 0)
                        {
                            // Buttons with no matching tag are hidden and made Inactive.
                            button.Visibility = Visibility.Collapsed;
                            button.State = TabButtonState.Inactive;
                            continue;
                        }

                        foreach (var tag in tags)
                        {
                            button.Visibility = Visibility.Visible;

                            // One match item is added per matching tag, in button order then tag
                            // order, and only the first match of the whole search gets focus.
                            _searchItems.Add(new SearchMatchingItem(button, tag.Type, TabCollection));

                            if (isFirstFocus) continue;
                            _searchItems[_searchIndex].Focus();
                            isFirstFocus = true;
                        }

                    }
                    return;
                }

                if (ButtonCollection.Count == 0) return;

                // Below three characters every button is shown again and the first one is made
                // Active.
                ButtonCollection.ForEach(b => b.Visibility = Visibility.Visible);
                ButtonCollection.First().State = TabButtonState.Active;
            }));

        private RelayCommand<KeyEventArgs> _searchEnterCommand;
        public RelayCommand<KeyEventArgs> SearchEnterCommand =>
        _searchEnterCommand ?? (_searchEnterCommand =
            new RelayCommand<KeyEventArgs>(e =>
            {
                // Only the Return key acts, and only when the last search produced matches.
                if (e.Key != Key.Return || _searchItems.Count == 0)
                    return;

                // Skips over consecutive matches of the same Type and wraps to 0 at the end; with
                // types [A, A, B] and index 0 it steps to 1 (same type), then 2 (different) and
                // focuses item 2, and from 2 it wraps back to 0.
                do
                {
                    if (_searchIndex + 1 >= _searchItems.Count)
                    {
                        _searchIndex = 0;
                        break;
                    }

                    var nextType = _searchItems[++_searchIndex].Type;
                    var currentType = _searchItems[_searchIndex - 1].Type;

                    if (nextType != currentType)
                        break;
                } while (true);

                _searchItems[_searchIndex].Focus();
            }));


        private RelayCommand<ModalWindow> _cancelCommand;
        public RelayCommand<ModalWindow> CancelCommand =>
        _cancelCommand ?? (_cancelCommand =
            new RelayCommand<ModalWindow>(window =>
            {
                window.DialogResult = false;
                window.Close();
            }));

        private RelayCommand<ModalWindow> _saveCommand;
        public RelayCommand<ModalWindow> SaveCommand =>
        _saveCommand ?? (_saveCommand =
            new RelayCommand<ModalWindow>(window =>
            {
                // The dialog closes with a true result only when every loaded setting saves;
                // otherwise it stays open on the failing setting.
                if (!SaveSettings()) return;
                window.DialogResult = true;
                window.Close();
            }));

        #endregion

        #region Private fields

        /// <summary>
        /// Tab types from the first Init call, reused to rebuild the tabs after a template is
        /// applied.
        /// </summary>
        private List<Type> _initList;
        private List<SearchMatchingItem> _searchItems;
        /// <summary>
        /// Position in _searchItems of the currently focused match.
        /// </summary>
        private int _searchIndex;
        private readonly ISettingsTemplateService _settingsTemplateService;

        /// <summary>
        /// Characters rejected in template names by IsValidFileName.
        /// </summary>
        private readonly char[] _errorFileSymbols =
        {
            '^', '<', '>', ';', '|', '"', '/', ',', '\\', ':', '=', '?',
            '\'', '*'
        };

        /// <summary>
        /// Border colours of the template name box for a valid and an invalid name.
        /// </summary>
        private readonly Color _templateColorDefault = new Color
        { A = 255, R = 117, G = 117, B = 117 };

        private readonly Color _templateColorError = new Color
        { A = 255, R = 238, G = 45, B = 58 };
        #endregion

        public ITerminalViewModel Terminal { get; }
        public ObservableCollection<ISettingsTemplateConfig> TemplateCollection { get; private set; }
        public ObservableCollection<ISettingTab> TabCollection { get; protected set; }
        public ObservableCollection<TabButton> ButtonCollection { get; protected set; }

        public SettingsWindowViewModel(ITerminalViewModel terminal)
        {
            // Resolved from the Host service locator rather than injected; Terminal is assigned
            // before InitProperties because InitTemplate reads Terminal.ExpertData.
            _settingsTemplateService = Host.GetService<ISettingsTemplateService>();

            Terminal = terminal;

            InitProperties();
        }

        #region Private methods

        protected void InitProperties()
        {
            InitTemplate();

            TabCollection = new ObservableCollection<ISettingTab>();
            ButtonCollection = new ObservableCollection<TabButton>();
            _searchItems = new List<SearchMatchingItem>();
            // Reading SearchChangedCommand and SearchEnterCommand here creates both commands
            // lazily.
            SearchContext = new TextBoxContext(SearchChangedCommand, SearchEnterCommand, null)
            {
                Placeholder = SearchPlaceholder
            };
        }

        protected void InitTemplate()
        {
            TemplateBoxInfo = TemplateBoxL.Info.Default;
            // This brush instance is kept; ChangeTemplateBoxBrush changes its Color in place
            // instead of replacing it.
            TemplateBoxBrush = new SolidColorBrush(_templateColorDefault);

            TemplateCreateContext = new TextBoxWithButtonViewModel
            {
                IsValid = true,
                Placeholder = TemplateBoxL.Placeholder,
                ButtonText = TemplateBoxL.ButtonText,
                ButtonCommand = TemplateBoxButtonCommand
            };

            // The default entry always comes first and is built from ExpertData.GetDefault with
            // IsDefault set.
            TemplateCollection = new ObservableCollection<ISettingsTemplateConfig>()
            {
                new SettingsTemplateConfig(
                    TemplateBoxL.DefaultTemplateName,
                    Terminal.ExpertData.GetDefault())
                {
                    IsDefault = true
                }
            };

            _settingsTemplateService.GetTemplateByType(
                Terminal.ExpertData.TradingPlatform,
                    Terminal.ExpertData.EaType).ForEach(TemplateCollection.Add);
        }

        /// <summary>
        /// Marks only the templates whose name equals the given name as applied; entries that are
        /// not SettingsTemplateConfig are left unchanged.
        /// </summary>
        private void SetViewAppliedTemplate(string name)
        {
            TemplateCollection.ForEach(t =>
            {
                if (!(t is SettingsTemplateConfig sT)) return;
                sT.IsApplied = t.Name == name;
            });
        }

        /// <summary>
        /// Buttons are appended, so callers must clear ButtonCollection first, as
        /// ApplyTemplateCommand does; an empty list or an activeTabType not in the list makes First
        /// throw InvalidOperationException.
        /// </summary>
        public void Init(List<Type> initList, Type activeTabType = null)
        {
            if (_initList == null) _initList = initList;

            initList.ForEach(tabType => ButtonCollection.Add(new TabButton(
                new Types
                {
                    Tab = tabType,
                    Platform = Terminal.Platform,
                    Expert = Terminal.Type,
                },
                LoadCommand, ClickCommand, ClickPredicate)));

            if (activeTabType == null)
                ButtonCollection.First().State = TabButtonState.Active;
            else
                ButtonCollection.First(b => b.TabType == activeTabType).State = TabButtonState.Active;
        }

        /// <summary>
        /// Picks the first constructor that has any TerminalViewModel parameter and invokes it with
        /// Terminal as its only argument, so that constructor must take exactly one argument; the
        /// tab's StateChangedHandler is what this factory hands back to the TabButton.
        /// </summary>
        private Action<TabButtonState> LoadCommand(Type type)
        {
            var control = (ISettingTab)type.GetConstructors().First(c =>
                c.GetParameters().Any(p => p.ParameterType == typeof(TerminalViewModel)))
                .Invoke(new object[] { Terminal });

            TabCollection.Add(control);
            return control.BaseContext.StateChangedHandler;
        }

        /// <summary>
        /// When the clicked button has become Active, every other Active button is set Inactive.
        /// </summary>
        private void ClickCommand(TabButton btn)
        {
            if (btn.State != TabButtonState.Active) return;
            ButtonCollection.ForEach(b =>
            {
                if (b != btn && b.State == TabButtonState.Active)
                    b.State = TabButtonState.Inactive;
            });
        }

        /// <summary>
        /// Returns true only when some other button is Active; with no other active button it
        /// returns false.
        /// </summary>
        private bool ClickPredicate(TabButton btn)
        {
            return ButtonCollection.Any(b => b != btn && b.State == TabButtonState.Active);
        }

        /// <param name="type">TabType</param>
        /// <returns>TabButton</returns>
        private TabButton GetButtonByType(Type type)
        {
            // Returns null when no button has this tab type.
            return ButtonCollection.FirstOrDefault(b => b.TabType == type);
        }

        /// <summary>
        /// Walks loaded tabs in TabCollection order and their settings in order, writing each into
        /// Terminal; tabs never loaded into TabCollection are not visited, and settings before a
        /// failing one stay written.
        /// </summary>
        private bool SaveSettings()
        {
            foreach (var tab in TabCollection)
            {
                foreach (var setting in tab.BaseContext.Settings)
                {
                    if (setting.Save(Terminal)) continue;

                    // A failing setting must be a UserControl so it can be focused and animated;
                    // any other type throws NotSupportedException.
                    if (!(setting is UserControl userControl))
                        throw new NotSupportedException("SettingItem is not UserControl");

                    // The button is found by the tab control's runtime type, which matches the tab
                    // type LoadCommand constructed.
                    GetButtonByType(tab.GetType()).State = TabButtonState.Active;
                    userControl.Focus();
                    Models.Helpers.StartAnimation(userControl, ErrorAnimation);
                    return false;
                }

            }

            return true;
        }

        #endregion

        #region Properties

        #region TemplateBox

        private SolidColorBrush _templateBoxBrush;
        public SolidColorBrush TemplateBoxBrush
        {
            get => _templateBoxBrush;
            set => Set(ref _templateBoxBrush, value);
        }

        private void ChangeTemplateBoxBrush(bool isValid)
        {
            // Because the same brush object is mutated, the property change is raised explicitly,
            // since Set is not called.
            TemplateBoxBrush.Color = isValid ? _templateColorDefault : _templateColorError;
            OnPropertyChanged(nameof(TemplateBoxBrush));
        }

        private string _templateBoxInfo;
        public string TemplateBoxInfo
        {
            get => _templateBoxInfo;
            set => Set(ref _templateBoxInfo, value);
        }

        private TextBoxWithButtonViewModel _templateCreateContext;
        public TextBoxWithButtonViewModel TemplateCreateContext
        {
            get => _templateCreateContext;
            set => Set(ref _templateCreateContext, value);
        }

        #endregion

        #region Search
        private TextBoxContext _searchContext;
        public TextBoxContext SearchContext
        {
            get => _searchContext;
            set => Set(ref _searchContext, value);
        }

        #endregion

        #endregion

        #region Public classes & structures

        /// <summary>
        /// Localized texts for the template box; each item carries an English fallback text and its
        /// key name.
        /// </summary>
        public class TemplateBoxL : LocalizationNode
        {
            public static LocalizationItem ButtonText = new LocalizationItem("Create", nameof(ButtonText));
            public static LocalizationItem Placeholder = new LocalizationItem("Template name", nameof(Placeholder));
            public static LocalizationItem DefaultTemplateName = new LocalizationItem("Default", nameof(DefaultTemplateName));
            public static LocalizationItem FileName = new LocalizationItem("Name", nameof(FileName));

            public class Info : LocalizationNode
            {
                public static LocalizationItem Default = new LocalizationItem(
                    "You can save current settings as a new template to have quick access to it later on",
                    nameof(Default));

                public static LocalizationItem ErrorFileName = new LocalizationItem(
                    "Invalid template name!",
                    nameof(ErrorFileName));

                public static LocalizationItem ErrorExist = new LocalizationItem(
                    "This template name already exists, please enter another name.",
                    nameof(ErrorExist));
            }


        }

        #endregion

        #region Animations

        /// <summary>
        /// Shared by all error highlights: animates from a fixed tint to transparent over two
        /// seconds.
        /// </summary>
        private static readonly ColorAnimation ErrorAnimation = new ColorAnimation(
            Color.FromRgb(255, 235, 238), Colors.Transparent,
            new Duration(TimeSpan.FromSeconds(2)));

        #endregion

        #region LocalizeObject

        /// <summary>
        /// Used as the placeholder of SearchContext.
        /// </summary>
        public static LocalizationItem SearchPlaceholder = new LocalizationItem("Search", nameof(SearchPlaceholder));
        #endregion
    }
}
