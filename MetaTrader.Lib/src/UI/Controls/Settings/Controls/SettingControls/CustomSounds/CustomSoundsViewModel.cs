/*
 * Builds, for each of four trade events, the list of sound files a user can pick from and the two
 * switchers that govern them. The constructor resolves the MT4 default file names and the
 * terminal's Sounds folder, then InitCollections fills the four lists, and InitProperties creates
 * the selectors and switchers over those same lists. One index order (open, modify, open pending,
 * close) runs through the lists, the selectors and the receiver fields. Platforms other than MT4
 * throw during construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.UI;
using WelroTor.Lib.UI.Controls.SettingSwitcher;
using WelroTor.Lib.UI.Controls.SoundPaths;
using MoreLinq;

namespace MetaTrader.Lib.UI.Controls.Settings.Controls.SettingControls.CustomSounds
{
    /// <summary>
    /// Gives each event's default sound file name, relative to the Sounds folder; it becomes the
    /// first entry of that event's list when the file exists.
    /// </summary>
    public abstract class DefaultEventSoundPaths
    {
        public abstract string Open { get; }
        public abstract string Modify { get; }
        public abstract string OpenPending { get; }
        public abstract string Close { get; }
    }

    public class CustomSoundsViewModel : BaseViewModel, ILocalizationNode
    {
        private SettingSwitcherViewModel[] _switcherContexts;
        private SoundPathsViewModel[] _soundContexts;

        private List<string>[] _collections;
        private readonly string _soundsDirPath;

        private readonly DefaultEventSoundPaths _defaultPaths;

        public CustomSoundsViewModel(BaseReceiverData data)
        {
            // Only MT4 terminals are handled; any other platform throws NotSupportedException from Error.
            this._defaultPaths = data.TradingPlatform == TradingPlatform.Mt4Terminal ? new MtDefaultEventSoundPaths() :
                (DefaultEventSoundPaths) Error(data.EaType);

            // Must be set before InitCollections, which combines the default names with this
            // folder and scans it.
            this._soundsDirPath = (data.TradingPlatform == TradingPlatform.Mt4Terminal
                ? Path.Combine(data.MtPath, "Sounds")
                : (string) Error(data.EaType));

            InitCollections(
                data.OpenOrderSound,
                data.ModifyOrderSound,
                data.OpenPendingOrderSound,
                data.CloseOrderSound
            );

            InitProperties(data);
        }

        /// <summary>
        /// Always throws; the object return type lets it sit in a conditional expression, cast to
        /// whatever type that branch needs.
        /// </summary>
        private object Error(EaType type) =>
            throw new NotSupportedException($"Not Supported: {type}");

        /// <summary>
        /// Each list starts with its default path, or an empty placeholder when that file is
        /// missing, so the default stays first; folder files and the stored sound are then appended
        /// without duplicates. Example: with connect.wav present, list 0 becomes that path followed
        /// by the other folder files.
        /// </summary>
        private void InitCollections(params string[] sounds)
        {
            string[] defaults = new[]
            {
                Path.Combine(this._soundsDirPath, this._defaultPaths.Open),
                Path.Combine(this._soundsDirPath, this._defaultPaths.Modify),
                Path.Combine(this._soundsDirPath, this._defaultPaths.OpenPending),
                Path.Combine(this._soundsDirPath, this._defaultPaths.Close)
            }.Select(filePath => File.Exists(filePath) ? filePath : string.Empty).ToArray();

            this._collections = new[]
            {
                new List<string> { defaults[0] },
                new List<string> { defaults[1] },
                new List<string> { defaults[2] },
                new List<string> { defaults[3] }
            };

            for (var i = 0; i < sounds.Length; i++)
            {
                if (Directory.Exists(this._soundsDirPath))
                    foreach (string sound in Directory.GetFiles(this._soundsDirPath))
                        if (!this._collections[i].Contains(sound)) this._collections[i].Add(sound);

                // A stored sound outside the folder is still offered so the saved choice survives;
                // matching is exact string equality.
                if (!string.IsNullOrEmpty(sounds[i]) && !this._collections[i].Contains(sounds[i]))
                    this._collections[i].Add(sounds[i]);

                // Runs over all four lists on every pass; Remove drops only the first empty
                // string, which is the placeholder.
                this._collections.ForEach(c => c.Remove(string.Empty));
            }
        }

        private void InitProperties(BaseReceiverData data)
        {
            // Each selector keeps the stored sound if its list holds it, else takes the first
            // entry, or null for an empty list. Labels are out of numeric order because Label_2
            // names modify and Label_1 pending.
            SoundContexts = new[]
            {
                new SoundPathsViewModel
                {
                    Label = Paths.Label_0,
                    ItemsSource = this._collections[0],
                    SelectedItem = this._collections[0].Contains(data.OpenOrderSound)
                        ? data.OpenOrderSound
                        : this._collections[0].FirstOrDefault()
                },
                new SoundPathsViewModel
                {
                    Label = Paths.Label_2,
                    ItemsSource = this._collections[1],
                    SelectedItem = this._collections[1].Contains(data.ModifyOrderSound)
                        ? data.ModifyOrderSound
                        : this._collections[1].FirstOrDefault()
                },
                new SoundPathsViewModel
                {
                    Label = Paths.Label_1,
                    ItemsSource = this._collections[2],
                    SelectedItem = this._collections[2].Contains(data.OpenPendingOrderSound)
                        ? data.OpenPendingOrderSound
                        : this._collections[2].FirstOrDefault()
                },
                new SoundPathsViewModel
                {
                    Label = Paths.Label_3,
                    ItemsSource = this._collections[3],
                    SelectedItem = this._collections[3].Contains(data.CloseOrderSound)
                        ? data.CloseOrderSound
                        : this._collections[3].FirstOrDefault()
                }
            };

            var isPlay = !data.DoNotPlayAnySounds;

            // Built after SoundContexts because IsAnyCustom reads the selections.
            SwitcherContexts = new[]
            {
                new SettingSwitcherViewModel(isPlay, value =>
                {
                    // Turning sounds off also sets the custom switcher to off.
                    if (!value)
                        this.SwitcherContexts[1].IsOnChecked = false;
                }),
                new SettingSwitcherViewModel(IsAnyCustom(), isCustom =>
                {
                    // Switching to default puts every selector back on its list's first entry, the
                    // default file when it exists.
                    if (isCustom)
                        return;

                    for (var i = 0; i < this.SoundContexts.Length; i++)
                        this.SoundContexts[i].SelectedItem = this._collections[i].FirstOrDefault();
                })
                {
                    OnText = Custom,
                    OffText = Default
                }
            };
        }

        private bool IsAnyCustom()
        {
            // True when any selection is not at index 0 of its list; a null selection gives
            // IndexOf -1 and counts as custom.
            return (this.SoundContexts.Where((context, i) => this._collections[i].IndexOf(context.SelectedItem) != 0))
                .Any();
        }

        public SettingSwitcherViewModel[] SwitcherContexts
        {
            get => this._switcherContexts;
            set => this.Set(ref this._switcherContexts, value);
        }

        public SoundPathsViewModel[] SoundContexts
        {
            get => this._soundContexts;
            set => this.Set(ref this._soundContexts, value);
        }

        public class Paths : LocalizationNode
        {
            public static LocalizationItem Label_0 = new LocalizationItem("“Copy market order” sound:", nameof(Label_0));
            public static LocalizationItem Label_1 = new LocalizationItem("“Copy pending order” sound:", nameof(Label_1));
            public static LocalizationItem Label_2 = new LocalizationItem("“Modify order” sound:", nameof(Label_2));
            public static LocalizationItem Label_3 = new LocalizationItem("“Close order” sound:", nameof(Label_3));
        }

        public static LocalizationItem Default = new LocalizationItem("Default", nameof(Default));
        public static LocalizationItem Custom = new LocalizationItem("Custom", nameof(Custom));
    }
}
