/*
 * Reads a saved XML settings file into one copier profile: a BaseSourceData for EaType.MtSource or
 * a BaseReceiverData for EaType.MtReceiver. ReadXmlSettings loads the document and walks the
 * root's direct children in file order. It hands each element's name and text first to
 * ReadGeneralConfig for keys on the shared ExpertData base, then to ReadSourceConfig or
 * ReadReceiverConfig for that role's own keys. Each recognised key converts its text with
 * TryParseBool, a culture-bound or invariant TryParse, or a plain assignment, and writes one
 * property. ReadSourceConfig also builds ReceiverInfo entries from a nested receivers list and
 * resolves each TaskFolder to a terminal Guid through the delegate given to the constructor.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using Common.Dependency;
using Common.Primitives;
using Common.Primitives.Enums;
using WelroTor.Lib;
using WelroTor.Lib.Data;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.Data.Expert.Source;

namespace MetaTrader.Lib.Services.Problems.Settings
{
    /// <summary>
    /// This reads a saved XML configuration into a source or receiver profile. Elements it does not
    /// recognise are ignored, and values it cannot parse leave the profile's defaults in place.
    /// </summary>
    public class ConfigExpertReader
    {
        /// <summary>
        /// Called only from GetReceiverGuid, once for each TaskFolder child while a source profile
        /// is read. A reader that only loads receiver profiles never calls it.
        /// </summary>
        private readonly Func<RoleType, string, Guid> _getGuidTerminal;

        /// <summary>
        /// The delegate maps a role and a task folder name to a terminal Guid. It may be null, and
        /// in that case the lookup result is Guid.Empty.
        /// </summary>
        public ConfigExpertReader(Func<RoleType, string, Guid> getGuidTerminal)
        {
            // Stored without a null check, because GetReceiverGuid deals with a null delegate each
            // time it runs.
            _getGuidTerminal = getGuidTerminal;
        }

        /// <summary>
        /// The result is typed as ExpertData, so callers cast it to BaseSourceData or
        /// BaseReceiverData according to the EaType they passed. Elements are applied in file order
        /// and each one overwrites its property. For example, with two Slippage elements holding 3
        /// and then 5, the receiver ends with Slippage 5. Keys that are absent from the file keep
        /// whatever the profile's constructor set.
        /// </summary>
        public ExpertData ReadXmlSettings(
            string fileRead,
            EaType expertType)
        {
            // A missing file returns null without trying to read it.
            if (!File.Exists(fileRead))
                return null;

            // Load and parse errors go through TryFunc, which is labelled "Load expert error".
            return Extensions.TryFunc(() =>
            {
                // XmlDocument.Load throws on malformed XML or an unreadable file, and that throw
                // happens inside the delegate handed to TryFunc. A file deleted between the
                // File.Exists check and this load also fails here rather than returning null
                // early.
                var doc = new XmlDocument();
                doc.Load(fileRead);
                // The loop below casts every child of this root to XmlElement, so the root is
                // expected to hold only elements. Load drops insignificant whitespace because
                // PreserveWhitespace is false by default, but a comment or processing-instruction
                // child does not cast to XmlElement.
                var root = doc.DocumentElement; // config
                // A document with no root element yields null, not an empty profile.
                if (root == null)
                    return null;
                // Only Master builds a BaseSourceData and only Slave builds a BaseReceiverData.
                // That type decides which role-specific switch runs for every element.
                ExpertData expert = expertType switch
                {
                    EaType.MtSource => new BaseSourceData(),
                    EaType.MtReceiver => new BaseReceiverData(),
                    _ => null
                };

                // Only direct children of the root are read. Nested elements are read only under
                // "receivers".
                foreach (XmlElement node in root.ChildNodes)
                {
                    // XmlElement.Value is always null, so the text comes from the first child
                    // node. An empty element such as <Slippage/> gives null, and each setter below
                    // then either skips or stores string.Empty.
                    var nodeValue = node.Value ?? node.FirstChild?.Value;
                    // The shared keys are applied first and the role-specific keys second. When a
                    // name appears in both switches, as ShowInfoLabels and ValueAndPips do, the
                    // receiver switch writes last.
                    ReadGeneralConfig(node, nodeValue, ref expert);
                    // The role reader is picked by a type test on the built profile, so when the
                    // switch above produced null for another EaType, neither role-specific branch
                    // runs.
                    if (expert is BaseSourceData sourceData)
                        ReadSourceConfig(node, nodeValue, ref sourceData);
                    else if (expert is BaseReceiverData receiverData)
                        ReadReceiverConfig(node.Name, nodeValue, ref receiverData);
                }

                // Even when no element matched any key, the newly built profile is returned
                // holding only its defaults.
                return expert;
            }, "Load expert error");
        }

        /// <summary>
        /// Holds the keys stored on the ExpertData base, so it runs for both roles and must set
        /// only base properties. The ref modifier is never used to replace the object, and every
        /// case only assigns a property. Names with no case fall through untouched, which is how
        /// elements meant for the role readers pass through here.
        /// </summary>
        private void ReadGeneralConfig(XmlNode node, string nodeValue, ref ExpertData expert)
        {
            // Element names are matched case-sensitively, as the writers spell them: "GUID",
            // "isAllowedAccount" and names like "IsCopyCertainHours".
            switch (node.Name)
            {
                // For example, <CopyLong>1</CopyLong> sets CopyLong to true,
                // <CopyLong>True</CopyLong> sets it to false, and <CopyLong/> leaves the default
                // untouched. Every boolean key in the three switches follows this pattern.
                case "CopyLong":
                    if (TryParseBool(nodeValue, out bool copyLong)) expert.CopyLong = copyLong;
                    break;
                case "CopyShort":
                    if (TryParseBool(nodeValue, out bool copyShort)) expert.CopyShort = copyShort;
                    break;
                case "CopyBuy":
                    if (TryParseBool(nodeValue, out bool copyBuy)) expert.CopyBuy = copyBuy;
                    break;
                case "CopySell":
                    if (TryParseBool(nodeValue, out bool copySell)) expert.CopySell = copySell;
                    break;
                case "CopyBuyLimit":
                    if (TryParseBool(nodeValue, out bool copyBuyLimit)) expert.CopyBuyLimit = copyBuyLimit;
                    break;
                case "CopySellLimit":
                    if (TryParseBool(nodeValue, out bool copySellLimit)) expert.CopySellLimit = copySellLimit;
                    break;
                case "CopyBuyStop":
                    if (TryParseBool(nodeValue, out bool copyBuyStop)) expert.CopyBuyStop = copyBuyStop;
                    break;
                case "CopySellStop":
                    if (TryParseBool(nodeValue, out bool copySellStop)) expert.CopySellStop = copySellStop;
                    break;
                // Modify and delete copying are separate flags, each read only from its own
                // element, so a file can enable one without the other.
                case "CopyModifyOrders":
                    if (TryParseBool(nodeValue, out bool copyModifyOrders)) expert.CopyModifyOrders = copyModifyOrders;
                    break;
                case "CopyDeleteOrders":
                    if (TryParseBool(nodeValue, out bool copyDeleteOrders)) expert.CopyDeleteOrders = copyDeleteOrders;
                    break;
                case "CopyPendingOrders":
                    if (TryParseBool(nodeValue, out bool copyPendingOrders))
                        expert.CopyPendingOrders = copyPendingOrders;
                    break;
                case "CopyPendingExecutionOrders":
                    if (TryParseBool(nodeValue, out bool copyPendingExecutionOrders))
                        expert.CopyPendingExecutionOrders = copyPendingExecutionOrders;
                    break;
                case "StopTradingWhenEquityIsLessThan":
                    // NumberStyles.Any with the invariant culture accepts thousands separators,
                    // currency symbols and parentheses. For example, "1,000.50" reads as 1000.5
                    // and "(5)" reads as -5.
                    if (decimal.TryParse(nodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var stopWhenEquity))
                        expert.StopTradingWhenEquityIsLessThan = stopWhenEquity;
                    break;
                // This uses the same invariant parse as the equity amount. NumberStyles.Any also
                // allows surrounding whitespace and an exponent, so " 1e1 " reads as 10.
                case "StopTradingWhenEquityPercentIsLessThan":
                    if (decimal.TryParse(nodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var stopWhenEquityPercent))
                        expert.StopTradingWhenEquityPercentIsLessThan = stopWhenEquityPercent;
                    break;
                case "StopTradingOnDrawdownPercent":
                    if (decimal.TryParse(nodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var stopOnDrawdownPercent))
                        expert.StopTradingOnDrawdownPercent = stopOnDrawdownPercent;
                    break;
                // The reset flag and DrawdownResetTime are read independently. A flag of 1 with an
                // unparsable time still sets the flag and keeps the previous DrawdownResetTime.
                case "IsDrawdownResetAtTime":
                    if (TryParseBool(nodeValue, out bool isDrawdownResetAtTime))
                        expert.IsDrawdownResetAtTime = isDrawdownResetAtTime;
                    break;
                case "DrawdownResetTime":
                    // DateTime.TryParse uses the current culture, unlike the decimal keys. The
                    // same file can therefore read differently on machines with other regional
                    // settings.
                    if (DateTime.TryParse(nodeValue, out var drawdownResetTime))
                        expert.DrawdownResetTime = drawdownResetTime;
                    break;
                // The drawdown value and the drawdown percent are separate keys, and both can be
                // loaded from one file at the same time.
                case "StopTradingOnDrawdownValue":
                    if (decimal.TryParse(nodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var stopOnDrawdownValue))
                        expert.StopTradingOnDrawdownValue = stopOnDrawdownValue;
                    break;
                case "CloseAllPositionsOnStopTrading":
                    if (TryParseBool(nodeValue, out bool closeAllPositionsOnStopTrading))
                        expert.CloseAllPositionsOnStopTrading = closeAllPositionsOnStopTrading;
                    break;
                case "ShowInfoLabels":
                    if (TryParseBool(nodeValue, out bool showInfoLabels))
                        expert.ShowInfoLabels = showInfoLabels;
                    break;
                case "ShowAdvancedLogs":
                    if (TryParseBool(nodeValue, out bool showAdvancedLogs))
                        expert.ShowAdvancedLogs = showAdvancedLogs;
                    break;
                case "ValueAndPips":
                    // Missing text is stored as string.Empty, not null, so later readers of these
                    // string settings do not need a null check.
                    expert.ValuePipsSize = nodeValue ?? string.Empty;
                    break;
                // new Guid(string) accepts the 32-digit forms with or without hyphens and with
                // braces or parentheses. If the constructor throws, the whole element loop stops
                // inside TryFunc, so elements that follow GUID in the file are not applied.
                case "GUID":
                    // There is no TryParse on this key. Text that is missing or not a valid Guid
                    // makes the constructor throw.
                    expert.Guid = new Guid(nodeValue);
                    break;
                // These two elements only set flags. The copy window itself comes from
                // StartIntervalTime and EndIntervalTime, which are read separately and not
                // compared with each other.
                case "IsCopySpecificTime":
                    if (TryParseBool(nodeValue, out bool isCopySpecificTime))
                        expert.IsCopySpecificTime = isCopySpecificTime;
                    break;
                case "IsCopyCertainHours":
                    if (TryParseBool(nodeValue, out bool isCopyCertainHours))
                        expert.IsCopyCertainHours = isCopyCertainHours;
                    break;
                // Parsed with the current culture, like DrawdownResetTime. An end time earlier
                // than the start time is stored as given.
                case "StartIntervalTime":
                    if (DateTime.TryParse(nodeValue, out var startIntervalTime))
                        expert.StartIntervalTime = startIntervalTime;
                    break;
                case "EndIntervalTime":
                    if (DateTime.TryParse(nodeValue, out var endIntervalTime))
                        expert.EndIntervalTime = endIntervalTime;
                    break;
                case "CopyWeekDay":
                    // CopyWeekDay and CopyMonthDay keep null when the element is empty. The other
                    // string keys fall back to string.Empty.
                    expert.CopyWeekDay = nodeValue;
                    break;
                case "CopyMonthDay":
                    expert.CopyMonthDay = nodeValue;
                    break;
                // The lowercase element isAllowedAccount fills IsAllowedAccounts. AllowedAccounts
                // below holds the list as raw text, with no splitting or checking at this point.
                case "isAllowedAccount":
                    if (TryParseBool(nodeValue, out bool isAllowedAccounts))
                        expert.IsAllowedAccounts = isAllowedAccounts;
                    break;
                case "AllowedAccounts":
                    expert.AllowedAccounts = nodeValue ?? string.Empty;
                    break;
                case "CopyModifyDeleteOAccountAllow":
                    if (TryParseBool(nodeValue, out bool copyModifyDeleteOAccountAllow))
                        expert.CopyModifyDeleteOAccountAllow = copyModifyDeleteOAccountAllow;
                    break;
                // The element WriteToLogExpert fills the property WriteLoggingFileExperts.
                case "WriteToLogExpert":
                    if (TryParseBool(nodeValue, out bool writeToLogExpert))
                        expert.WriteLoggingFileExperts = writeToLogExpert;
                    break;
                case "CopyingOrderByType":
                    if (TryParseBool(nodeValue, out bool copyingOrderByType))
                        expert.CopyingOrderByType = copyingOrderByType;
                    break;
                // The profitable-only and losing-only flags are read independently, so a file can
                // set both to 1 and both are stored.
                case "CopyOnlyProfitableTrades":
                    if (TryParseBool(nodeValue, out bool copyOnlyProfitableTrades))
                        expert.CopyOnlyProfitableTrades = copyOnlyProfitableTrades;
                    break;
                case "CopyOnlyLosingTrades":
                    if (TryParseBool(nodeValue, out bool copyOnlyLosingTrades))
                        expert.CopyOnlyLosingTrades = copyOnlyLosingTrades;
                    break;
                case "ProcessPendingBuyExecution":
                    if (TryParseBool(nodeValue, out bool processPendingBuyExecution))
                        expert.ProcessPendingBuyExecution = processPendingBuyExecution;
                    break;
                case "ProcessPendingSellExecution":
                    if (TryParseBool(nodeValue, out bool processPendingSellExecution))
                        expert.ProcessPendingSellExecution = processPendingSellExecution;
                    break;
                case "IsEmailSend":
                    if (TryParseBool(nodeValue, out bool isEmailSend))
                        expert.IsEmailSend = isEmailSend;
                    break;
                // Several string keys fill properties with other names: UserEmail fills
                // EmailToSendErrors, WriteToChart fills CommentToReceiverInfo, and RegKey fills
                // SerialKey.
                case "UserEmail":
                    expert.EmailToSendErrors = nodeValue ?? string.Empty;
                    break;
                case "WriteToChart":
                    expert.CommentToReceiverInfo = nodeValue ?? string.Empty;
                    break;
                // Key text is stored exactly as it appears between the tags, including any
                // surrounding spaces, because nothing here trims it.
                case "MasterKey":
                    expert.MasterKey = nodeValue ?? string.Empty;
                    break;
                case "RegKey":
                    expert.SerialKey = nodeValue ?? string.Empty;
                    break;
                case "IsAutoStartAfterAppLaunch":
                    if (TryParseBool(nodeValue, out bool isAutoStart))
                        expert.IsAutoStartAfterAppLaunch = isAutoStart;
                    break;
            }
        }

        /// <summary>
        /// Every root element reaches both the "receivers" block and the scalar switch below. The
        /// scalar switch has no "receivers" case, so the two never overlap.
        /// </summary>
        private void ReadSourceConfig(XmlNode node, string nodeValue, ref BaseSourceData sourceData)
        {
            // Entries are appended to the Receivers list already on the profile and do not replace
            // it. Two receivers blocks in one file therefore give all entries from both,
            // duplicates included.
            if (node.Name == "receivers")
            {
                // Each <receiver> element adds one ReceiverInfo, even when all of its children are
                // empty. Children with other names are ignored.
                foreach (XmlElement receiverNode in node.ChildNodes)
                {
                    // Other children are skipped here, but the foreach cast above still expects
                    // every child of receivers to be an element.
                    if (receiverNode.Name != "receiver") continue;

                    // The Type defaults to MetaTrader. A "Type" child only overrides it when
                    // Enum.TryParse accepts the text, which is case-sensitive here.
                    var receiver = new ReceiverInfo { Type = ReceiverType.MtReceiver };
                    // Children are applied in order, so when a child name repeats, the later one
                    // overwrites the earlier value.
                    foreach (XmlElement field in receiverNode.ChildNodes)
                    {
                        // This reads the text the same way as nodeValue in ReadXmlSettings. For
                        // <name>   </name> the text is only spaces, and the check below skips it.
                        var childNodeValue = field.Value ?? field.FirstChild?.Value;
                        // Blank or whitespace-only children are skipped, so the matching receiver
                        // fields keep their defaults.
                        if (string.IsNullOrWhiteSpace(childNodeValue)) continue;

                        // Matching is exact, with lowercase name, path and
                        // lotMultiplierForReceiver but capitalised TaskFolder and Type, so a
                        // <Name> child would be ignored.
                        switch (field.Name)
                        {
                            // Name and path are stored as written. Only text that is entirely
                            // whitespace was filtered out above, so spaces around real text
                            // remain.
                            case "name":
                                receiver.Name = childNodeValue;
                                break;
                            case "path":
                                receiver.Path = childNodeValue;
                                break;
                            case "lotMultiplierForReceiver":
                                // A receiver's multiplier is parsed as double, while the receiver
                                // profile's own LotMultiplier is parsed as decimal.
                                if (double.TryParse(childNodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var lot))
                                    receiver.ReceiverLotMultiplier = lot;
                                break;
                            // Each TaskFolder child makes one blocking dispatcher call before
                            // TaskFolder is stored, so a duplicated TaskFolder calls the delegate
                            // twice and the last result wins. When the delegate is null, the
                            // receiver gets Guid.Empty.
                            case "TaskFolder":
                                receiver.Guid = GetReceiverGuid(childNodeValue);
                                receiver.TaskFolder = childNodeValue;
                                break;
                            // Enum.TryParse also accepts integer text, so "7" succeeds and stores
                            // that numeric value even when no ReceiverType member has it.
                            case "Type":
                                if (Enum.TryParse(childNodeValue, out ReceiverType type))
                                    receiver.Type = type;
                                break;
                        }
                    }
                    // The entry is added after all its children are read, even when it got no
                    // name, path or TaskFolder.
                    sourceData.Receivers.Add(receiver);
                }
            }

            switch (node.Name)
            {
                // An empty prefix or suffix element overwrites the old value with string.Empty.
                // Numeric keys behave differently and keep their old value when the text is empty.
                case "RemoveSymbolPrefix":
                    sourceData.RemoveSymbolPrefix = nodeValue ?? string.Empty;
                    break;
                case "RemoveSymbolSuffix":
                    sourceData.RemoveSymbolSuffix = nodeValue ?? string.Empty;
                    break;
                case "MinimumProfitPips":
                    // int.TryParse uses the current culture and the default integer style. A value
                    // like "10.0" or "1,000" fails, and the previous value stays.
                    if (int.TryParse(nodeValue, out var minimumProfitPips))
                        sourceData.MinimumProfitPips = minimumProfitPips;
                    break;
                // Parsed like MinimumProfitPips. " -5 " is accepted as -5, because the default
                // integer style allows surrounding whitespace and a leading sign.
                case "MinimumLosingPips":
                    if (int.TryParse(nodeValue, out var minimumLosingPips))
                        sourceData.MinimumLosingPips = minimumLosingPips;
                    break;
                case "EventSound":
                    sourceData.EventSound = nodeValue ?? string.Empty;
                    break;
                case "CustomCommentAllReceiver":
                    sourceData.CustomCommentAllReceiver = nodeValue ?? string.Empty;
                    break;
                case "OpenOrdersTrack":
                    sourceData.OpenOrdersTrack = nodeValue ?? string.Empty;
                    break;
                case "LotMultiplier":
                    // The source profile stores LotMultiplier as double. The receiver switch
                    // parses the same element name as decimal.
                    if (double.TryParse(nodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var lotMultiplier))
                        sourceData.LotMultiplier = lotMultiplier;
                    break;
                case "CopyOrdersFromObjects":
                    if (TryParseBool(nodeValue, out bool copyOrdersFromObjects))
                        sourceData.CopyOrdersFromObjects = copyOrdersFromObjects;
                    break;
            }
        }

        /// <summary>
        /// This takes only the element name, because receiver settings have no nested elements to
        /// walk.
        /// </summary>
        private void ReadReceiverConfig(string nodeName, string nodeValue, ref BaseReceiverData receiverData)
        {
            // This switch also receives every element that ReadGeneralConfig has already handled.
            // For GUID, ShowInfoLabels, ShowAdvancedLogs and ValueAndPips, it repeats the
            // assignment on the receiver profile.
            switch (nodeName)
            {
                // The same culture-bound int.TryParse serves every count, pips and seconds key in
                // this switch, so "2.5" fails and the setting keeps its previous value.
                case "PriceDifferencePips":
                    if (int.TryParse(nodeValue, out var priceDifference))
                        receiverData.PriceDifferencePips = priceDifference;
                    break;
                case "Slippage":
                    if (int.TryParse(nodeValue, out var slippage))
                        receiverData.Slippage = slippage;
                    break;
                case "ExpirationMinutes":
                    if (int.TryParse(nodeValue, out var expirationMinutes))
                        receiverData.ExpirationMinutes = expirationMinutes;
                    break;
                case "NumberOfTries":
                    if (int.TryParse(nodeValue, out var numberOfTries))
                        receiverData.NumberOfTries = numberOfTries;
                    break;
                case "IntervalBetweenAttempts":
                    if (int.TryParse(nodeValue, out var intervalBetweenAttempts))
                        receiverData.IntervalBetweenAttempts = intervalBetweenAttempts;
                    break;
                case "AutoAdjustLotSizeBasedOnBalance":
                    if (TryParseBool(nodeValue, out bool autoAdjustLotSizeBasedOnBalance))
                        receiverData.AutoAdjustLotSizeBasedOnBalance = autoAdjustLotSizeBasedOnBalance;
                    break;
                // The element AutoAdjustLotSizeBasedOnEquity fills
                // AutoAdjustLotSizeBasedOnAccountEquity, the balance element fills its own flag,
                // and the two are read independently.
                case "AutoAdjustLotSizeBasedOnEquity":
                    if (TryParseBool(nodeValue, out bool autoAdjustLotSizeBasedOnEquity))
                        receiverData.AutoAdjustLotSizeBasedOnAccountEquity = autoAdjustLotSizeBasedOnEquity;
                    break;
                // With NumberStyles.Any and the invariant culture, the comma is a group separator.
                // "1,5" therefore reads as 15, not 1.5, while "1.5" reads as 1.5.
                case "LotMultiplier":
                    if (decimal.TryParse(nodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var lotMultiplier))
                        receiverData.LotMultiplier = lotMultiplier;
                    break;
                // UseFixedLot, LotSize and the two risk percentages are all stored side by side,
                // and this reader does not choose between them.
                case "UseFixedLot":
                    if (TryParseBool(nodeValue, out bool useFixedLot))
                        receiverData.UseFixedLot = useFixedLot;
                    break;
                case "LotSize":
                    if (decimal.TryParse(nodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var lotSize))
                        receiverData.LotSize = lotSize;
                    break;
                case "RiskPercentage":
                    if (decimal.TryParse(nodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var riskPercentage))
                        receiverData.RiskPercentage = riskPercentage;
                    break;
                case "RiskBalancePercentage":
                    if (decimal.TryParse(nodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var riskBalancePercentage))
                        receiverData.RiskBalancePercentage = riskBalancePercentage;
                    break;
                case "ReverseMode":
                    if (TryParseBool(nodeValue, out bool reverseMode))
                        receiverData.ReverseMode = reverseMode;
                    break;
                case "Reverse_SL_TP_InReverseMode":
                    if (TryParseBool(nodeValue, out bool reverseSlTpInReverseMode))
                        receiverData.Reverse_SL_TP_InReverseMode = reverseSlTpInReverseMode;
                    break;
                case "UseSpreadsInReverseMode":
                    if (TryParseBool(nodeValue, out bool useSpreadsInReverseMode))
                        receiverData.UseSpreadsInReverseMode = useSpreadsInReverseMode;
                    break;
                // Stop loss and take profit are whole numbers here, so "20.5" fails the int parse
                // and the previous value stays.
                case "StopLossPips":
                    if (int.TryParse(nodeValue, out var stopLossPips))
                        receiverData.StopLossPips = stopLossPips;
                    break;
                case "TakeProfitPips":
                    if (int.TryParse(nodeValue, out var takeProfitPips))
                        receiverData.TakeProfitPips = takeProfitPips;
                    break;
                case "Ignore_SL_TP_ForMarketOrders":
                    if (TryParseBool(nodeValue, out bool ignoreSlTpForMarketOrders))
                        receiverData.Ignore_SL_TP_ForMarketOrders = ignoreSlTpForMarketOrders;
                    break;
                case "IgnoreSlTpForPendingOrders":
                    if (TryParseBool(nodeValue, out bool ignoreSlTpForPendingOrders))
                        receiverData.IgnoreSlTpForPendingOrders = ignoreSlTpForPendingOrders;
                    break;
                case "AddPipsToSLTP":
                    if (TryParseBool(nodeValue, out bool addPipsToSltp))
                        receiverData.AddPipsToSLTP = addPipsToSltp;
                    break;
                case "CopyExactCommentsFromMaster":
                    if (TryParseBool(nodeValue, out bool copyExactCommentsFromMaster))
                        receiverData.CopyExactCommentsFromMaster = copyExactCommentsFromMaster;
                    break;
                case "ReplaceCommentWith":
                    receiverData.ReplaceCommentWith = nodeValue ?? string.Empty;
                    break;
                case "AllowedMagicNumbers":
                    // CopyFrom receives the raw text, which may be null when the element is empty.
                    receiverData.AllowedMagicNumbers.CopyFrom(nodeValue);
                    break;
                case "DisallowedMagicNumbers":
                    receiverData.DisallowedMagicNumbers.CopyFrom(nodeValue);
                    break;
                case "AllowedSymbols":
                    receiverData.AllowedSymbols.CopyFrom(nodeValue);
                    break;
                case "DisallowedSymbols":
                    receiverData.DisallowedSymbols.CopyFrom(nodeValue);
                    break;
                // Unlike the list keys above, which pass raw text to CopyFrom, the prefix and
                // suffix fall back to string.Empty when the element is empty.
                case "AddSymbolPrefix":
                    receiverData.AddSymbolPrefix = nodeValue ?? string.Empty;
                    break;
                case "AddSymbolSuffix":
                    receiverData.AddSymbolSuffix = nodeValue ?? string.Empty;
                    break;
                // The mapping text goes to CopyFrom unchanged, in the same way as the magic-number
                // and symbol lists.
                case "SymbolsMapping":
                    receiverData.SymbolsMapping.CopyFrom(nodeValue);
                    break;
                case "AllowAutoAdjustingSymbolName":
                    if (TryParseBool(nodeValue, out bool allowAutoAdjusting))
                        receiverData.AllowAutoAdjustingSymbolName = allowAutoAdjusting;
                    break;
                case "WaitForOpenPrice":
                    if (TryParseBool(nodeValue, out bool waitForOpenPrice))
                        receiverData.WaitForOpenPrice = waitForOpenPrice;
                    break;
                case "WaitForCloseType":
                    // Only these three exact spellings are recognised, including the space in
                    // "Break even". Any other text, including null, keeps the current value.
                    receiverData.WaitForCloseType = nodeValue switch
                    {
                        "None" => WaitForCloseTypes.None,
                        "Master" => WaitForCloseTypes.Master,
                        "Break even" => WaitForCloseTypes.BreakEven,
                        _ => receiverData.WaitForCloseType
                    };
                    break;
                // The element names are matched as spelled here, including "MaxLoses". A file that
                // uses any other spelling is ignored for this key.
                case "MaxLosesInPipsWhileWaitForClose":
                    if (int.TryParse(nodeValue, out var maxLosses))
                        receiverData.MaxLosesInPipsWhileWaitForClose = maxLosses;
                    break;
                case "MinProfitPipsWhileWaitForClose":
                    if (int.TryParse(nodeValue, out var minProfit))
                        receiverData.MinProfitPipsWhileWaitForClose = minProfit;
                    break;
                // The four execution price borders are read independently of
                // EnableExecutionPriceBorders, so they still load when that flag is 0 or absent.
                case "TopExecutionPriceBorderLong":
                    if (decimal.TryParse(nodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var topLong))
                        receiverData.TopExecutionPriceBorderLong = topLong;
                    break;
                case "BottomExecutionPriceBorderLong":
                    if (decimal.TryParse(nodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var bottomLong))
                        receiverData.BottomExecutionPriceBorderLong = bottomLong;
                    break;
                case "TopExecutionPriceBorderShort":
                    if (decimal.TryParse(nodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var topShort))
                        receiverData.TopExecutionPriceBorderShort = topShort;
                    break;
                case "BottomExecutionPriceBorderShort":
                    if (decimal.TryParse(nodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var bottomShort))
                        receiverData.BottomExecutionPriceBorderShort = bottomShort;
                    break;
                case "EnableExecutionPriceBorders":
                    if (TryParseBool(nodeValue, out bool enableExecutionBorders))
                        receiverData.EnableExecutionPriceBorders = enableExecutionBorders;
                    break;
                case "CloseAnywayByMaxLoss":
                    if (TryParseBool(nodeValue, out bool closeAnywayByMaxLoss))
                        receiverData.CloseAnywayByMaxLoss = closeAnywayByMaxLoss;
                    break;
                case "SetBreakEvenForNonClosed":
                    if (TryParseBool(nodeValue, out bool setBreakEvenForNonClosed))
                        receiverData.SetBreakEvenForNonClosed = setBreakEvenForNonClosed;
                    break;
                case "MaxNumberOfOrders":
                    if (int.TryParse(nodeValue, out var maxOrders))
                        receiverData.MaxNumberOfOrders = maxOrders;
                    break;
                case "MaxNumberOfOrdersPerSymbol":
                    if (int.TryParse(nodeValue, out var maxOrdersPerSymbol))
                        receiverData.MaxNumberOfOrdersPerSymbol = maxOrdersPerSymbol;
                    break;
                // SkipLotsLessThan fills MinLotSize and SkipLotsBiggerThan fills MaxLotSize.
                // Nothing here checks that the minimum is below the maximum.
                case "SkipLotsLessThan":
                    if (decimal.TryParse(nodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var minLot))
                        receiverData.MinLotSize = minLot;
                    break;
                case "SkipLotsBiggerThan":
                    if (decimal.TryParse(nodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var maxLot))
                        receiverData.MaxLotSize = maxLot;
                    break;
                case "MaxLotSum":
                    if (decimal.TryParse(nodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var maxLotSum))
                        receiverData.MaxLotSum = maxLotSum;
                    break;
                // The element Consider_Pending_In_MaxLotSum fills ConsiderPendingInMaxLotSum.
                case "Consider_Pending_In_MaxLotSum":
                    if (TryParseBool(nodeValue, out bool considerPending))
                        receiverData.ConsiderPendingInMaxLotSum = considerPending;
                    break;
                case "DoNotPlayAnySounds":
                    if (TryParseBool(nodeValue, out bool doNotPlayAnySounds))
                        receiverData.DoNotPlayAnySounds = doNotPlayAnySounds;
                    break;
                // Sound settings are stored as raw text, and an empty element becomes
                // string.Empty.
                case "OpenOrderSound":
                    receiverData.OpenOrderSound = nodeValue ?? string.Empty;
                    break;
                case "CloseOrderSound":
                    receiverData.CloseOrderSound = nodeValue ?? string.Empty;
                    break;
                case "OpenPendingOrderSound":
                    receiverData.OpenPendingOrderSound = nodeValue ?? string.Empty;
                    break;
                case "ModifyOrderSound":
                    receiverData.ModifyOrderSound = nodeValue ?? string.Empty;
                    break;
                // For a receiver profile, the shared switch has already handled this element with
                // the same TryParseBool call, and this assignment writes the result again on
                // receiverData.
                case "ShowInfoLabels":
                    if (TryParseBool(nodeValue, out bool showInfoLabels))
                        receiverData.ShowInfoLabels = showInfoLabels;
                    break;
                case "ShowAdvancedLogs":
                    if (TryParseBool(nodeValue, out bool showAdvancedLogs))
                        receiverData.ShowAdvancedLogs = showAdvancedLogs;
                    break;
                case "SetEmptyComment":
                    if (TryParseBool(nodeValue, out bool setEmptyComment))
                        receiverData.SetEmptyComment = setEmptyComment;
                    break;
                case "AllowAccess":
                    if (TryParseBool(nodeValue, out bool allowAccess))
                        receiverData.AllowAccess = allowAccess;
                    break;
                case "ExpirationDate":
                    // The "ExpirationDate" element holds a flag, and it fills IsExpirationDate.
                    // The date itself comes from "WorkingHours".
                    if (TryParseBool(nodeValue, out bool isExpirationDate))
                        receiverData.IsExpirationDate = isExpirationDate;
                    break;
                case "WorkingHours":
                    // This uses the current culture, like the other DateTime keys.
                    if (DateTime.TryParse(nodeValue, out var expirationTime))
                        receiverData.ExpirationTime = expirationTime;
                    break;
                // ReadGeneralConfig's GUID case has already parsed this same text without throwing
                // by the time this line runs, so this second constructor call gets the same value.
                case "GUID":
                    // Like "GUID" in the shared switch, invalid or missing text makes the
                    // constructor throw.
                    receiverData.Guid = new Guid(nodeValue);
                    break;
                case "ValueAndPips":
                    receiverData.ValuePipsSize = nodeValue ?? string.Empty;
                    break;
                // LotMultiplierSize is kept as text, separate from the numeric LotMultiplier
                // parsed above.
                case "LotMultiplierSize":
                    receiverData.LotMultiplierSize = nodeValue ?? string.Empty;
                    break;
                // The singular element IsEnableCloseAllOrder fills IsEnableCloseAllOrders.
                case "IsEnableCloseAllOrder":
                    if (TryParseBool(nodeValue, out bool isEnableCloseAllOrders))
                        receiverData.IsEnableCloseAllOrders = isEnableCloseAllOrders;
                    break;
                case "PercentToCloseOrders":
                    // This is parsed as float with the invariant culture, so "12.5" is read the
                    // same way under every locale.
                    if (float.TryParse(nodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var percentToCloseOrders))
                        receiverData.PercentToCloseOrders = percentToCloseOrders;
                    break;
                // ValueFromBalance is stored as text, with no numeric parse at this point.
                case "ValueFromBalance":
                    receiverData.ValueFromBalance = nodeValue ?? string.Empty;
                    break;
                case "IsEnablePercentClose":
                    if (TryParseBool(nodeValue, out bool isEnablePercentClose))
                        receiverData.IsEnablePercentClose = isEnablePercentClose;
                    break;
                case "IsEnableCertainValue":
                    if (TryParseBool(nodeValue, out bool isEnableCertainValue))
                        receiverData.IsEnableCertainValue = isEnableCertainValue;
                    break;
                case "IsEnableSourceLeverage":
                    if (TryParseBool(nodeValue, out bool isEnableSourceLeverage))
                        receiverData.IsEnableSourceLeverage = isEnableSourceLeverage;
                    break;
                case "ZeroStopLossOrderCloseInSeconds":
                    // The element name "ZeroStopLossOrderCloseInSeconds" fills
                    // OrderCloseInSeconds.
                    if (int.TryParse(nodeValue, out var orderCloseInSeconds))
                        receiverData.OrderCloseInSeconds = orderCloseInSeconds;
                    break;
                // BlackListComment and WhiteListComment fill BlackList and WhiteList with their
                // raw text, or string.Empty when the element is empty.
                case "BlackListComment":
                    receiverData.BlackList = nodeValue ?? string.Empty;
                    break;
                case "WhiteListComment":
                    receiverData.WhiteList = nodeValue ?? string.Empty;
                    break;
                case "DoNotCopyEmptyOrder":
                    // The element name "DoNotCopyEmptyOrder" fills DoNotCopyEmptyComment.
                    if (TryParseBool(nodeValue, out bool doNotCopyEmptyComment))
                        receiverData.DoNotCopyEmptyComment = doNotCopyEmptyComment;
                    break;
                case "IsEnabledSplitOrders":
                    if (TryParseBool(nodeValue, out bool isEnabledSplitOrders))
                        receiverData.IsEnabledSplitOrders = isEnabledSplitOrders;
                    break;
                case "CopyMagicNumberToComment":
                    if (TryParseBool(nodeValue, out bool copyMagicNumberToComment))
                        receiverData.CopyMagicNumberToComment = copyMagicNumberToComment;
                    break;
                case "SelectSymbolInMarket":
                    if (TryParseBool(nodeValue, out bool selectSymbolInMarket))
                        receiverData.SelectSymbolInMarket = selectSymbolInMarket;
                    break;
                // IgnoreBuy and IgnoreSell fill IgnoreNewOrderBuy and IgnoreNewOrderSell, and each
                // Count element fills its matching count. Each flag is read independently of its
                // count.
                case "IgnoreBuy":
                    if (TryParseBool(nodeValue, out bool ignoreBuy))
                        receiverData.IgnoreNewOrderBuy = ignoreBuy;
                    break;
                case "IgnoreBuyCount":
                    if (int.TryParse(nodeValue, out var ignoreBuyCount))
                        receiverData.IgnoreNewOrderBuyCount = ignoreBuyCount;
                    break;
                case "IgnoreSell":
                    if (TryParseBool(nodeValue, out bool ignoreSell))
                        receiverData.IgnoreNewOrderSell = ignoreSell;
                    break;
                case "IgnoreSellCount":
                    if (int.TryParse(nodeValue, out var ignoreSellCount))
                        receiverData.IgnoreNewOrderSellCount = ignoreSellCount;
                    break;
                case "IsEnableMaxDiffPrice":
                    if (TryParseBool(nodeValue, out bool isEnableMaxDiffPrice))
                        receiverData.IsEnableMaxDiffPrice = isEnableMaxDiffPrice;
                    break;
                case "IsEnableIgnoreTimeOrders":
                    if (TryParseBool(nodeValue, out bool isEnableIgnoreTimeOrders))
                        receiverData.IsEnableIgnoreTimeOrders = isEnableIgnoreTimeOrders;
                    break;
                // Parsed like PercentToCloseOrders, as a float with the invariant culture, so "
                // 1e2 " reads as 100.
                case "MaximumOrderSize":
                    if (float.TryParse(nodeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var maximumOrderSize))
                        receiverData.MaximumOrderSize = maximumOrderSize;
                    break;
            }
        }

        /// <summary>
        /// Only the exact text "1" reads as true. Any other non-empty text, such as "true" or "0",
        /// reads as false and still counts as parsed. Null or empty text returns false, so callers
        /// keep the value they already had.
        /// </summary>
        /// <summary>
        /// The terminal Guid lookup runs on the Host dispatcher with the Receiver role and this task
        /// folder name; Invoke waits for its result.
        /// </summary>
        private Guid GetReceiverGuid(string taskFolder) =>
            Host.Dispatcher.Invoke(() => _getGuidTerminal?.Invoke(RoleType.Receiver, taskFolder) ?? Guid.Empty);

        /// <summary>
        /// The text is neither trimmed nor compared without case, so " 1" with a leading space
        /// counts as parsed and gives false.
        /// </summary>
        private bool TryParseBool(string value, out bool result)
        {
            // This is assigned before the early return because an out parameter must be set on
            // every path. Callers ignore it when the method returns false.
            result = false;
            if (string.IsNullOrEmpty(value)) return false;
            // Whitespace-only text such as " " passes the empty check above and therefore sets the
            // flag to false instead of keeping the old value.
            result = value == "1";
            return true;
        }
    }
}
