using System;
using System.Collections.Generic;
using System.Linq;
using Common.Dependency;
using Common.Dependency.Configs;
using Common.Dependency.Data;
using Common.Dependency.Schema;
using Common.Dependency.Sorting;
using Common.Primitives.Enums;

namespace WelroTor.App.Sorting
{
    /// <summary>
    /// Sorts the schema's source and receiver lists by the sort type and tag that the scheme's
    /// SortConfig keeps for each list.
    /// </summary>
    public class SortService : ISortService
    {
        public TerminalSortTag[] SourcesTerminalSortTagCollection { get; set; } = Enum.GetValues<TerminalSortTag>();

        public TerminalSortTag[] ReceiversTerminalSortTagCollection { get; set; } = Enum.GetValues<TerminalSortTag>();

        public void InitSorting()
        {
            TerminalsSort(RoleType.Source);
            TerminalsSort(RoleType.Receiver);
        }

        /// <summary>
        /// A sort type other than None becomes the list's kept sort type; the list is then sorted
        /// by its kept type and tag.
        /// </summary>
        public void TerminalsSort(RoleType roleType, TerminalSortType sortType = TerminalSortType.None)
        {
            var schemaConfig = Host.GetService<IConfigurationService>().SchemaConfig;
            var config = schemaConfig.SortConfig;
            var isSource = roleType == RoleType.Source;
            if (sortType != TerminalSortType.None)
            {
                if (isSource) config.SourcesSortType = sortType;
                else config.ReceiversSortType = sortType;
                schemaConfig.SortConfig = config;
            }

            var schema = Host.GetService<ISchemaViewModel>();
            var terminals = isSource ? schema.Sources : schema.Receivers;
            // The MetaTrader terminals' account and use figures are read afresh for the sort.
            var infoReader = Host.GetService<IMtInfoReader>();
            foreach (var terminal in terminals.Where(t => t.Context.Platform == PlatformType.MetaTrader))
                infoReader.Update(terminal.Context.ExpertData);
            var sorted = Sort(terminals, t => t.Context.ExpertData,
                isSource ? config.SourcesSortType : config.ReceiversSortType,
                isSource ? config.SourcesSortTag : config.ReceiversSortTag).ToList();
            for (var i = 0; i < sorted.Count; i++)
                terminals.Move(terminals.IndexOf(sorted[i]), i);
        }

        /// <summary>
        /// Orders by terminal type first when the tag asks for it, then by the sort type: names,
        /// numbers and dates ascending, the frequencies of use most used first. Disable keeps the
        /// order as it is.
        /// </summary>
        public static IEnumerable<T> Sort<T>(IEnumerable<T> items, Func<T, IExpertData> data, TerminalSortType type, TerminalSortTag tag)
        {
            var ordered = tag switch
            {
                TerminalSortTag.Ascending => items.OrderBy(i => data(i).TradingPlatform),
                TerminalSortTag.Descending => items.OrderByDescending(i => data(i).TradingPlatform),
                _ => items.OrderBy(i => 0)
            };
            var text = StringComparer.CurrentCultureIgnoreCase;
            return type switch
            {
                TerminalSortType.AccountNumber => ordered.ThenBy(i => long.TryParse(data(i).AccountNumber, out var number) ? number : long.MaxValue),
                TerminalSortType.NameTerminal => ordered.ThenBy(i => data(i).NameInScheme, text),
                TerminalSortType.NameBroker => ordered.ThenBy(i => data(i).AccountBroker, text),
                TerminalSortType.AccountName => ordered.ThenBy(i => data(i).AccountName, text),
                TerminalSortType.InstallDate => ordered.ThenBy(i => data(i).InstallDate),
                TerminalSortType.FreqOfUseCountDeal => ordered.ThenByDescending(i => data(i).CountDeal),
                TerminalSortType.FreqOfUseUpTime => ordered.ThenByDescending(i => data(i).LastSessionActiveTerminal),
                _ => ordered
            };
        }
    }
}
