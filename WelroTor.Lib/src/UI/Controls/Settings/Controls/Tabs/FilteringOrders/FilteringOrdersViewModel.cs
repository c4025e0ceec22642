/*
 * Defines the order filtering tab. GetTags returns the tab's own tags, the tags of the two
 * controls shared by both roles, and then the tags of the role's own filters, two for Source and
 * six for Receiver. InitSource and InitReceiver fill SettingCollection with the same controls.
 * They place the role-specific filters first and the shared order type and pending order controls
 * after them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.Data.Expert.Source;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CommentList.Blacklist;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CommentList.Whitelist;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CopyingOrdersByType;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CopyPendingOrders;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CurrencyPairsFilter;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.FilterLotSize;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.FilteringCurValue;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.FilterNumOrders;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.MagicNumFilter;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.TrackTheNum;
using WelroTor.Lib.UI.Controls.Settings.Models;
using WelroTor.Lib.UI.Controls.Terminal;
using Common.Primitives.Enums;
using System;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.Tabs.FilteringOrders
{
    /// <inheritdoc />
    public class FilteringOrdersViewModel : BaseTabViewModel
    {
        /// <summary>
        /// Получить теги
        /// </summary>
        /// <param name="rootType"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<SearchItem> GetTags(Type rootType, RoleType type)
        {
            // Combines the tags for the root type with the tags for this class, which reflection
            // supplies as the declaring type.
            var result = Helpers.ParseTags(rootType, MethodBase.GetCurrentMethod()?.DeclaringType);

            #region Both tab

            // Order type and pending order copying exist on both tabs, so their tags are added
            // before the role check.
            Helpers.AddRangesMore(result, new[]
            {
                CopyingOrdersByType.GetTags(),
                CopyPendingOrders.GetTags()
            });

            #endregion

            #region Source tab

            // For Source the result ends with four control tag lists after the root and tab tags,
            // and for Receiver with eight. Roles other than these two keep only the shared lists.
            if (type == RoleType.Source)
            {
                Helpers.AddRangesMore(result, new[]
                {
                    TrackTheNum.GetTags(),
                    FilteringCurValue.GetTags()
                });
            }

            #endregion

            #region Receiver tab

            else if (type == RoleType.Receiver)
            {
                // Whitelist and Blacklist come last here, as they do in the receiver layout.
                Helpers.AddRangesMore(result, new[]
                {
                    FilterNumOrders.GetTags(),
                    FilterLotSize.GetTags(),
                    CurrencyPairsFilter.GetTags(),
                    MagicNumFilter.GetTags(),
                    Whitelist.GetTags(),
                    Blacklist.GetTags()
                });
            }

            #endregion

            return result;
        }

        /// <inheritdoc />
        public FilteringOrdersViewModel(TerminalViewModel terminal) : base(terminal)
        {
        }

        /// <inheritdoc />
        protected override void InitSource()
        {
            // The source filters need the expert data as source data, while the shared controls
            // take it as general ExpertData. The cast uses `as`, so a mismatched type yields null
            // for that control.
            SettingCollection = new ObservableCollection<System.Windows.Controls.UserControl>
            {
                new Title(),
                new Separator(),
                new TrackTheNum(Terminal.ExpertData as BaseSourceData),
                new Separator(),
                new FilteringCurValue(Terminal.ExpertData as BaseSourceData),

                new Separator(),
                new CopyingOrdersByType(Terminal.ExpertData as ExpertData),
                new CopyPendingOrders(Terminal.ExpertData as ExpertData)
            };
        }

        /// <inheritdoc />
        protected override void InitReceiver()
        {
            // Separators split the receiver layout into groups: the order count, lot size,
            // currency pair and magic number filters, then the shared order type controls, then
            // the CommentList whitelist and blacklist controls.
            SettingCollection = new ObservableCollection<System.Windows.Controls.UserControl>
            {
                new Title(),
                new Separator(),
                new FilterNumOrders(Terminal.ExpertData as BaseReceiverData),
                new Separator(),
                new FilterLotSize(Terminal.ExpertData as BaseReceiverData),
                new Separator(),
                new CurrencyPairsFilter(Terminal.ExpertData as BaseReceiverData),
                new MagicNumFilter(Terminal.ExpertData as BaseReceiverData),

                new Separator(),
                new CopyingOrdersByType(Terminal.ExpertData as ExpertData),
                new CopyPendingOrders(Terminal.ExpertData as ExpertData),

                new Separator(),
                new Whitelist(Terminal.ExpertData as BaseReceiverData),
                new Blacklist(Terminal.ExpertData as BaseReceiverData)
            };
        }
    }
}
