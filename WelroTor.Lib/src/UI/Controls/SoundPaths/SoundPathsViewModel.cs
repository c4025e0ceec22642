/*
 * View model for choosing and previewing .wav sound files. The browse command opens a file dialog
 * in the folder of the current selection. It adds the chosen path to ItemsSource if that path is
 * not already there, then selects it. The play command plays the selected path through one shared
 * SoundPlayer. Both commands are created on first access and reused after that, and ItemsSource
 * must be set before browsing because the command reads it and adds to it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Forms;

using WelroTor.Lib.UI.Commands.Base;
using Common.Constants;
using Common.Localization;

namespace WelroTor.Lib.UI.Controls.SoundPaths
{
    public class SoundPathsViewModel : BaseViewModel, ILocalizationNode
    {
        private RelayCommand _buttonCommand;
        private RelayCommand _playCommand;
        private readonly SoundPlayer _player;
        private IList<string> _itemsSource;
        private string _selectedItem;
        private string _label;
        /// <summary>
        /// The starting text is the ButtonBrowse localization item converted to a string.
        /// </summary>
        private string _buttonText = (string)ButtonBrowse;

        public RelayCommand ButtonCommand
        {
            get
            {
                return _buttonCommand ?? (_buttonCommand = new RelayCommand(
                   (_) =>
                   {
                       // If the last Env.SEP is at index 4, dir is the first four characters. An
                       // empty selection, or one without a separator, gives an empty
                       // InitialDirectory.
                       int sepIndex = string.IsNullOrEmpty(SelectedItem) ? -1 : SelectedItem.LastIndexOf(Env.SEP);
                       string dir = sepIndex < 0 ? string.Empty : SelectedItem.Substring(0, sepIndex);

                       OpenFileDialog dialog = new OpenFileDialog
                       {
                           Filter = "Sound(.wav)|*.wav",
                           InitialDirectory = dir
                       };

                       if (dialog.ShowDialog() != DialogResult.OK)
                           return;

                       // The string equality test is ordinal and case-sensitive, so the same file
                       // chosen with different casing is added again.
                       string soundPath = ItemsSource.FirstOrDefault(path => path == dialog.FileName);
                       if (soundPath == null)
                       {
                           soundPath = dialog.FileName;
                           ItemsSource.Add(soundPath);
                       }
                       SelectedItem = soundPath;
                   }, null));
            }
        }

        public RelayCommand PlayCommand
        {
            get
            {
                return _playCommand ?? (_playCommand = new RelayCommand(
                   (_) =>
                   {
                       // Setting SoundLocation swaps the source of the single reused player, so a
                       // new Play replaces the previous sound.
                       _player.SoundLocation = SelectedItem;
                       _player.Play();
                   }, null));
            }
        }

        public SoundPathsViewModel()
        {
            _player = new SoundPlayer();
        }

        public string ButtonText
        {
            get { return _buttonText; }
            set { Set(ref _buttonText, value); }
        }

        public DataTemplate ItemTemplate
        {
            get
            {
                return SoundPaths.DefaultItemTemplate;
            }
        }

        public IList<string> ItemsSource
        {
            get { return _itemsSource; }
            set { Set(ref _itemsSource, value); }
        }

        public string SelectedItem
        {
            get { return _selectedItem; }
            set { Set(ref _selectedItem, value); }
        }

        public string Label
        {
            get { return _label; }
            set { Set(ref _label, value); }
        }

        public static LocalizationItem ButtonBrowse = new LocalizationItem
        (
            "Browse",
            nameof(ButtonBrowse)
        );
    }
}
