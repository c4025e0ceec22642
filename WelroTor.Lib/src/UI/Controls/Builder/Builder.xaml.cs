/*
 * Hosts a multi-page wizard for adding a terminal, with page controls in a panel and their view
 * models in an ordered page collection that links each page to the next and previous one.
 * BuilderViewModel.Init must run before navigation: it activates the shared TerminalViewModel,
 * shows the first page and may reroute the main page past the connections page. The Back/Cancel
 * and Next/Create commands then move through the linked pages, re-labelling the footer buttons
 * each time. The final page's successful save closes the modal with a true result after
 * serializing the terminal's data and re-sorting terminals of its type.
 */
using System.Windows;
using System.Windows.Controls;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.Builder.Pages;
using WelroTor.Lib.UI.Controls.Builder.Pages.Connections;
using WelroTor.Lib.UI.Controls.Builder.Pages.Main;
using WelroTor.Lib.UI.Controls.Checkbox;
using WelroTor.Lib.UI.Controls.Terminal;
using WelroTor.Lib.UI.Windows.Modal;
using Common.Constants;
using Common.Localization;
using Common.Dependency;
using Common.Dependency.Configs;
using Common.Primitives.Enums;
using Common.Dependency.Sorting;

namespace WelroTor.Lib.UI.Controls.Builder
{
    public partial class Builder : UserControl, ILocalizationNode
    {
        /// <summary>
        /// Null whenever DataContext is not a BuilderViewModel, so the page-adding methods below
        /// need the derived view model set as DataContext first.
        /// </summary>
        public BuilderViewModel? Context => DataContext as BuilderViewModel;

        public Builder()
        {
            this.InitComponent();
        }

        // Basic pages logic

        protected BuilderPageMain AddMainPage(PlatformType platform)
        {
            // The control goes into the visual panel and its view model into the ordered
            // collection, which links it after whatever page was added before it.
            var page = new BuilderPageMain(platform);
            PagesPanel.Children.Add(page);
            Context.Pages.Add(BuilderPage.Main, page.Context);

            return page;
        }

        protected BuilderPageConnections AddConnectionsPage()
        {
            var page = new BuilderPageConnections();
            PagesPanel.Children.Add(page);
            Context.Pages.Add(BuilderPage.Connections, page.Context);

            return page;
        }

        /// <summary>
        /// Inner header localization
        /// </summary>
        public class Header : LocalizationNode
        {
            public static LocalizationItem Source = new("New Source", nameof(Source));
            public static LocalizationItem Receiver = new("New Receiver", nameof(Receiver));
        }

        /// <summary>
        /// Inner footer localization
        /// </summary>
        public class Footer : LocalizationNode
        {
            public class PrevPage : LocalizationNode { public static LocalizationItem Back = new("Back", nameof(Back)); public static LocalizationItem Cancel = new("Cancel", nameof(Cancel)); }
            public class NextPage : LocalizationNode { public static LocalizationItem Next = new("Next", nameof(Next)); public static LocalizationItem Create = new("Create", nameof(Create)); }
            public static LocalizationItem AutoStart = new("Autostart after adding", nameof(AutoStart));
        }
    }

    /// <summary>
    /// Basic logic for UC Builder
    /// </summary>
    public abstract class BuilderViewModel : BaseViewModel
    {
        private BuilderPage _currentPage;

        private string _buttonPrevTextProperty;
        private string _buttonNextTextProperty;

        private CheckboxViewModel? _checkboxContext;

        private RelayCommand _connectAllTerminalsCommand;
        private RelayCommand _disconnectAllTerminalsCommand;

        private RelayCommand<ModalWindow>? _backCancelCommand;
        private RelayCommand<ModalWindow>? _nextSaveCommand;

        /// <summary>
        /// Connects every terminal, refreshes the connected state and highlights the arrow, in that
        /// order.
        /// </summary>
        public RelayCommand ConnectAllTerminalsCommand =>
            _connectAllTerminalsCommand ??= new RelayCommand(_ =>
            {
                Terminal.ConnectAllTerminals(true);
                Terminal.RefreshConnectedState();
                Terminal.HighlightsArrow();
            });

        public RelayCommand DisconnectAllTerminalsCommand =>
            _disconnectAllTerminalsCommand ??= new RelayCommand(_ =>
            {
                Terminal.DisconnectAllTerminals(true);
                Terminal.RefreshConnectedState();
            });

        public RelayCommand<ModalWindow>? BackCancelCommand =>
            _backCancelCommand ??= new RelayCommand<ModalWindow>(GoToPrevPage);

        public RelayCommand<ModalWindow>? NextSaveCommand =>
            _nextSaveCommand ??= new RelayCommand<ModalWindow>(GoToNextPage);

        public TerminalViewModel Terminal { get; private set; }
        public PagesCollection Pages { get; set; }

        // BuilderPage basic page cycle logic
        protected BuilderViewModel() : base()
        {
            // The collection starts empty and is filled by the derived builder's calls to the
            // page-adding methods.
            Pages = new PagesCollection();

            // The auto-start checkbox starts unchecked; IsAutoStartAfterAdd reads its state.
            CheckboxContext = new CheckboxViewModel
            {
                CheckboxTextProperty = Builder.Footer.AutoStart,
                IsCheckedProperty = false
            };

            // Create/Cancel labels describe a single-page wizard until Init recomputes the next
            // label from the real page chain.
            ButtonNextTextProperty = Builder.Footer.NextPage.Create;
            ButtonPrevTextProperty = Builder.Footer.PrevPage.Cancel;
        }

        public virtual void Init(TerminalViewModel terminalViewModel)
        {
            // The terminal is marked active here and inactive only when the last page saves in
            // GoToNextPage.
            Terminal = terminalViewModel;
            Terminal!.IsActive = true;
            Terminal!.RefreshConnectedTerminals();

            // Only the first page is initialised now; each later page is initialised when
            // GoToNextPage reaches it, which also takes its state snapshot.
            CurrentPage = Pages.FirstPage;
            Pages[CurrentPage].Init(terminalViewModel);

            var mainPage = Pages.Get<BuilderPageMainViewModel>();
            // When the main page leads to the connections page and HasAnotherTypeTerminal is
            // false, the main page's Next takes the connections page's Next, so that page is
            // skipped going forward.
            if (mainPage is { Next: BuilderPage.Connections, HasAnotherTypeTerminal: false })
            {
                mainPage.Next = Pages[BuilderPage.Connections].Next;
            }

            // Example: with pages Main then Connections skipped as above, Main.Next becomes
            // whatever followed Connections, so if that is None the button reads Create.
            ButtonNextTextProperty = (Pages[CurrentPage].Next == BuilderPage.None)
                ? Builder.Footer.NextPage.Create
                : Builder.Footer.NextPage.Next;
        }

        protected virtual void GoToPrevPage(ModalWindow window)
        {
            // On the first page the Back/Cancel button acts as Cancel and closes the window
            // without setting a dialog result.
            if (Pages[CurrentPage].Prev == BuilderPage.None)
            {
                window.Close();
            }
            else
            {
                // The page being left is hidden and told to discard its changes before the
                // previous page restores its own state and becomes visible.
                Pages[CurrentPage].VisibilityProperty = Visibility.Collapsed;
                Pages[CurrentPage].DiscardState();

                CurrentPage = Pages[CurrentPage].Prev;
                Pages[CurrentPage].RestoreState();
                Pages[CurrentPage].VisibilityProperty = Visibility.Visible;

                // Stepping back always leaves a page ahead, so the forward button can only read
                // Next here.
                ButtonNextTextProperty = Builder.Footer.NextPage.Next;
                ButtonPrevTextProperty = (Pages[CurrentPage].Prev == BuilderPage.None)
                    ? Builder.Footer.PrevPage.Cancel
                    : Builder.Footer.PrevPage.Back;
            }
        }

        protected virtual void GoToNextPage(ModalWindow window)
        {
            // A page that refuses to save keeps the wizard on that page with nothing else changed.
            if (!Pages[CurrentPage].TrySaveConfig()) return;

            if (Pages[CurrentPage].Next == BuilderPage.None)
            {
                // The window is marked successful and hidden before the follow-up work, then
                // closed only after that work finishes.
                window.DialogResult = true;
                window.Visibility = Visibility.Collapsed;
                Terminal!.IsActive = false;

                var mainPage = Pages.Get<BuilderPageMainViewModel>();
                // Choosing custom copying on the main page opens the terminal's settings with its
                // data filled in before the terminal is stored.
                if (mainPage is { SelectedRadioButton: PageMainRadioButton.ConfigureCustomCopying })
                {
                    Terminal.ShowSettingsAndFillData();
                }

                OptionsBeforeAddTerminal();

                window.Close();
            }
            else
            {
                // The next page gets the shared terminal and shows itself through its Init; Back
                // becomes available because a page now lies behind.
                CurrentPage = Pages[CurrentPage].Next;
                Pages[CurrentPage].Init(Terminal!);

                ButtonPrevTextProperty = Builder.Footer.PrevPage.Back;
                ButtonNextTextProperty = (Pages[CurrentPage].Next == BuilderPage.None)
                    ? Builder.Footer.NextPage.Create
                    : Builder.Footer.NextPage.Next;
            }
        }

        protected virtual void OptionsBeforeAddTerminal()
        {
            // The terminal's ExpertData is serialized into the schema configuration, then
            // terminals of the same type are re-sorted, both through services taken from the host.
            Host.GetService<IConfigurationService>().SchemaConfig.Serialize(Terminal.ExpertData);
            Host.GetService<ISortService>().TerminalsSort(Terminal.Type);
        }

        public BuilderPage CurrentPage
        {
            get => _currentPage;
            set => Set(ref _currentPage, value);
        }

        public string ButtonPrevTextProperty
        {
            get => _buttonPrevTextProperty;
            set => Set(ref _buttonPrevTextProperty, value);
        }

        public string ButtonNextTextProperty
        {
            get => _buttonNextTextProperty;
            set => Set(ref _buttonNextTextProperty, value);
        }

        /// <summary>
        /// Reads false when no checkbox context is set.
        /// </summary>
        public bool IsAutoStartAfterAdd => CheckboxContext?.IsCheckedProperty ?? false;

        public CheckboxViewModel CheckboxContext
        {
            get => _checkboxContext;
            set => Set(ref _checkboxContext, value);
        }
    }
}
