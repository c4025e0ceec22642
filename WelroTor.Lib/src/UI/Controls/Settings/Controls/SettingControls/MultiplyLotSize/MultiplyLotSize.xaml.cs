/*
 * Edits lot multipliers for a source account and its receivers. NumericValues holds the source
 * multiplier at index 0 and receiver i's multiplier at index i + 1. The view model fills this
 * array from the source data, and one TerminalLotSizeItem per receiver writes its edits back into
 * its own slot. Save turns the selected mode into stored values: only the source multiplier, only
 * per-receiver multipliers, or 1 everywhere. Receiver names are synced from the live terminals
 * before the view model is built, so item labels show current names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using WelroTor.Lib.Data;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.MultiplyLotSize.Controls;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.SettingSwitcher;
using WelroTor.Lib.UI.Controls.WarningPanel;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Source;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.MultiplyLotSize
{
    public partial class MultiplyLotSize : ILocalizationNode, ISettingControl
    {
        public static LocalizationItem Label = new LocalizationItem("Use custom lot size", nameof(Label));
        public static LocalizationItem Info =
            new LocalizationItem("Apply this option if Source and Receiver accounts have different balances", nameof(Info));

        public static new List<SearchItem> GetTags(RoleType _ = new RoleType())
        {
            return Helpers.ParseTags(MethodBase.GetCurrentMethod().DeclaringType,
                typeof(MultiplyLotSizeViewModel));
        }

        #region Properties

        public MultiplyLotSizeViewModel Context => DataContext as MultiplyLotSizeViewModel;

        #endregion

        public MultiplyLotSize(BaseSourceData data, IEnumerable<ITerminalViewModel> allReceivers)
        {
            InitializeComponent();
            // Must run before the view model is created, because the view model copies these names
            // into the item labels.
            UpdateReceiverInfoName(data.Receivers, allReceivers);
            DataContext = new MultiplyLotSizeViewModel(data);
        }

        /// <summary> 
        /// Update names ​​in ReceiverInfo 
        /// </summary> 
        private void UpdateReceiverInfoName(IList<ReceiverInfo> receiverInfos, IEnumerable<ITerminalViewModel> allReceivers)
        {
            foreach (var receiver in allReceivers)
            {
                // Matched by Guid; terminals with no stored ReceiverInfo are skipped.
                var receiverInfo = receiverInfos.FirstOrDefault(rInfo => receiver.ExpertData.Guid == rInfo.Guid);
                if (receiverInfo != null && receiverInfo.Name != receiver.Name)
                {
                    receiverInfo.Name = receiver.Name;
                }
            }
        }

        public bool Save(ITerminalViewModel terminal)
        {
            var data = Helpers.GetData<BaseSourceData>(terminal);
            var receiversInfo = data.Receivers;

            double[] values;

            switch (Context.SelectedItemProperty)
            {
                case MultiplyLotSizeTypes.None:
                case MultiplyLotSizeTypes.Every:
                    // Skip(1) drops the source slot; in these modes each receiver gets 1, leaving
                    // one value per receiver.
                    values = Context.NumericValues.Skip(1).Select((_) => 1.0).ToArray();
                    break;
                case MultiplyLotSizeTypes.Each:
                    // Per-receiver multipliers as edited, without the source slot.
                    values = Context.NumericValues.Skip(1).ToArray();
                    break;
                default:
                    throw new NotSupportedException();
            }

            SetReceiversLotMultiplier(receiversInfo, values);
            // Example: NumericValues [2, 1, 1.5] saves source 2 and receivers 1, 1 under Every;
            // under Each it saves source 1 and receivers 1, 1.5; under None everything becomes 1.
            data.LotMultiplier = Context.SelectedItemProperty == MultiplyLotSizeTypes.Every
                ? Context.NumericValues[0]
                : 1;
            return true;
        }

        private void SetReceiversLotMultiplier(IList<ReceiverInfo> receiversInfo, IList<double> values)
        {
            // Writes by position, so receiversInfo must be in the same order and at least as long
            // as values, which has one entry per receiver present when the view model was built.
            for (var i = 0; i < values.Count; i++)
            {
                receiversInfo[i].ReceiverLotMultiplier = values[i];
            }
        }

        public class RadioButtons : LocalizationNode
        {
            public static LocalizationItem Button_0 = new LocalizationItem("Multiply every lot by", nameof(Button_0));

            public static LocalizationItem Button_1 = new LocalizationItem("Multiply each lot by", nameof(Button_1));
        }
    }

    public class MultiplyLotSizeViewModel : BaseViewModel, ILocalizationNode
    {
        /// <summary>
        /// Item views bound in the list, one per receiver in data order.
        /// </summary>
        public ObservableCollection<TerminalLotSizeItem> Receivers { get; private set; }

        /// <summary>
        /// Remembers the selection while the switch is off, so turning it back on restores it.
        /// </summary>
        private MultiplyLotSizeTypes _tmpSelectedItem;

        public static LocalizationItem WarningInfo = new LocalizationItem(
            "Note that lot management on Receiver account(s) is configured independently, so for example, if you use a lot multiplier on Source account and on Receiver account, then the lot size for every order will be multiplied 2 times (by Source account multiplier and Receiver account multiplier)",
            nameof(WarningInfo));

        #region Properties

        private SettingSwitcherViewModel _switcherProperty;

        public SettingSwitcherViewModel SwitcherProperty
        {
            get => _switcherProperty;
            set => Set(ref _switcherProperty, value);
        }

        private MultiplyLotSizeTypes _selectedItemProperty;

        public MultiplyLotSizeTypes SelectedItemProperty
        {
            get => _selectedItemProperty;
            set => Set(ref _selectedItemProperty, value);
        }

        private double[] _numericValues;

        public double[] NumericValues
        {
            get => _numericValues;
            set => Set(ref _numericValues, value);
        }

        private List<InfoItem> _messages;

        public List<InfoItem> Messages
        {
            get => _messages;
            set => Set(ref _messages, value);
        }

        #endregion

        public MultiplyLotSizeViewModel(BaseSourceData data)
        {
            // The warning starts collapsed.
            Messages = new List<InfoItem>()
            {
                new InfoItem(WarningInfo, Visibility.Collapsed)
            };

            // Switching off saves the current mode and selects None; switching on restores the
            // saved mode.
            SwitcherProperty = new SettingSwitcherViewModel(false,
                value =>
                {
                    if (!value)
                    {
                        _tmpSelectedItem = SelectedItemProperty;
                        SelectedItemProperty = MultiplyLotSizeTypes.None;
                    }
                    else
                    {
                        SelectedItemProperty = _tmpSelectedItem;
                    }
                });

            // One extra slot holds the source multiplier at index 0.
            NumericValues = new double[data.Receivers.Count + 1];
            NumericValues[0] = data.LotMultiplier;
            for (var i = 1; i < NumericValues.Length; i++)
            {
                NumericValues[i] = data.Receivers[i - 1].ReceiverLotMultiplier;
            }

            // Initial mode: a source multiplier other than 1 selects Every even if receivers also
            // differ. Otherwise any receiver multiplier other than 1 selects Each, and with all at
            // 1 the switch stays off.
            if (data.LotMultiplier != 1)
            {
                SwitcherProperty.IsOnChecked = true;
                SelectedItemProperty = MultiplyLotSizeTypes.Every;
            }
            else if (data.Receivers.Any(r => r.ReceiverLotMultiplier != 1))
            {
                SwitcherProperty.IsOnChecked = true;
                SelectedItemProperty = MultiplyLotSizeTypes.Each;
            }

            Receivers = new ObservableCollection<TerminalLotSizeItem>();
            for (var i = 0; i < data.Receivers.Count; i++)
            {
                var itemViewModel =
                    new TerminalLotSizeItemViewModel(data.Receivers[i].Name, NumericValues[i + 1]);
                // Copies the loop variable, because a C# for loop shares one i across iterations
                // and the handler would otherwise see its final value.
                var indx = i;
                itemViewModel.ValueChange += value =>
                {
                    // Keeps NumericValues current as items are edited, which is what Save reads.
                    NumericValues[indx + 1] = value;
                };
                var itemView = new TerminalLotSizeItem(itemViewModel);
                Receivers.Add(itemView);
            }
        }
    }
}
