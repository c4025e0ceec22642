/*
 * Writes a receiver's copy settings into an existing XML config file. The protected WriteData
 * override loads the document at the given path. It first refreshes the receiver's chart comment
 * from the schema source that lists this receiver's Guid, then appends one settings node per
 * option and saves back to the same path. Most values come from the ReceiverData given to the
 * constructor. The rest come from the registry service, a hash of the terminal path and a constant
 * copier folder. Numbers and dates are formatted culture-invariant, so the written text does not
 * depend on the machine's regional settings.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using WelroTor.Lib;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using WelroTor.Lib.Data.Expert.Source;
using Common.Dependency;
using Common.Logger;
using Common.Primitives.Enums;

namespace MetaTrader.Lib.Services.Installation.Actions.Config
{
    /// <summary>
    /// Receiver-specific config action that hands the same ReceiverData and data folder to
    /// ConfigExpertAction and also keeps its own typed reference to the data.
    /// </summary>
    public class ConfigReceiverWriter : ConfigExpertAction
    {
        /// <summary>
        /// Typed reference to the constructor's argument, so WriteData can read receiver-only
        /// properties; FillCommentToReceiverInfo also writes back into this same object.
        /// </summary>
        private readonly ReceiverData _receiverData;
        /// Reciver Constructor.
        public ConfigReceiverWriter(ReceiverData receiverData, string terminalDataFolder) : base(receiverData, terminalDataFolder)
        {
            _type = "Receiver";
            _receiverData = receiverData;
        }

        /// <summary>
        /// Everything from Load to Save runs inside one TryAction delegate labelled "Save receiver
        /// config". An exception at any step, including from GetWaitForCloseType, stops the
        /// delegate before Save, so the edited document is never written back to the file.
        /// </summary>
        protected override void WriteData(string configFilePath)
        {
            Logger.Info(LoggerTag.MT_UpdateSettings, "WriteDataForReceiver");
            var document = new XmlDocument();
            WelroTor.Lib.Extensions.TryAction(() =>
            {
                document.Load(configFilePath);
                // Fetched once and used twice: SerialKey becomes the RegKey node and Key becomes
                // the MasterKey node further down.
                var registryService = Host.GetService<Common.Dependency.Registry.IRegistryService>();

                // Must run before the WriteToChart node is appended, because that node writes
                // CommentToReceiverInfo; moving this call after it would write the value as it was
                // before the refresh.
                FillCommentToReceiverInfo();

                // Element names are literal strings and do not always match the property they
                // hold, for example AutoAdjustLotSizeBasedOnEquity or SkipLotsLessThan, so
                // renaming a property leaves the written key unchanged and renaming a key changes
                // the file's contents.
                AppendChildNodeToSettingsFile(document, "PriceDifferencePips", _receiverData.PriceDifferencePips);
                AppendChildNodeToSettingsFile(document, "Slippage", _receiverData.Slippage);
                AppendChildNodeToSettingsFile(document, "ExpirationMinutes", _receiverData.ExpirationMinutes);
                AppendChildNodeToSettingsFile(document, "NumberOfTries", _receiverData.NumberOfTries);
                AppendChildNodeToSettingsFile(document, "IntervalBetweenAttempts", _receiverData.IntervalBetweenAttempts);
                AppendChildNodeToSettingsFile(document, "AutoAdjustLotSizeBasedOnBalance", _receiverData.AutoAdjustLotSizeBasedOnBalance);
                AppendChildNodeToSettingsFile(document, "AutoAdjustLotSizeBasedOnEquity", _receiverData.AutoAdjustLotSizeBasedOnAccountEquity);
                // Decimal values use InvariantCulture so the separator is always a dot: a
                // multiplier of 1.5 is written "1.5", where a comma-decimal culture's default
                // ToString would give "1,5".
                AppendChildNodeToSettingsFile(document, "LotMultiplier", _receiverData.LotMultiplier.ToString(CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "UseFixedLot", _receiverData.UseFixedLot);
                AppendChildNodeToSettingsFile(document, "LotSize", _receiverData.LotSize.ToString(CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "RiskPercentage", _receiverData.RiskPercentage.ToString(CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "RiskBalancePercentage", _receiverData.RiskBalancePercentage.ToString(CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "ReverseMode", _receiverData.ReverseMode);
                AppendChildNodeToSettingsFile(document, "Reverse_SL_TP_InReverseMode", _receiverData.Reverse_SL_TP_InReverseMode);
                AppendChildNodeToSettingsFile(document, "UseSpreadsInReverseMode", _receiverData.UseSpreadsInReverseMode);
                AppendChildNodeToSettingsFile(document, "StopLossPips", _receiverData.StopLossPips);
                AppendChildNodeToSettingsFile(document, "TakeProfitPips", _receiverData.TakeProfitPips);
                AppendChildNodeToSettingsFile(document, "Ignore_SL_TP_ForMarketOrders", _receiverData.Ignore_SL_TP_ForMarketOrders);
                AppendChildNodeToSettingsFile(document, "IgnoreSlTpForPendingOrders", _receiverData.IgnoreSlTpForPendingOrders);
                AppendChildNodeToSettingsFile(document, "AddPipsToSLTP", _receiverData.AddPipsToSLTP);
                AppendChildNodeToSettingsFile(document, "CopyExactCommentsFromMaster", _receiverData.CopyExactCommentsFromMaster);
                AppendChildNodeToSettingsFile(document, "ReplaceCommentWith", _receiverData.ReplaceCommentWith);
                // A null list is written as an empty string rather than skipped, so the
                // AllowedMagicNumbers element is present either way; a non-null list is written
                // through its own ToString.
                var allowMagicNumber = _receiverData.AllowedMagicNumbers != null ? _receiverData.AllowedMagicNumbers.ToString() : string.Empty;
                AppendChildNodeToSettingsFile(document, "AllowedMagicNumbers", allowMagicNumber);
                var disallowMagicNumber = _receiverData.DisallowedMagicNumbers != null ? _receiverData.DisallowedMagicNumbers.ToString() : string.Empty;
                AppendChildNodeToSettingsFile(document, "DisallowedMagicNumbers", disallowMagicNumber);
                var symbolAllow = _receiverData.AllowedSymbols != null ? _receiverData.AllowedSymbols.ToString() : string.Empty;
                AppendChildNodeToSettingsFile(document, "AllowedSymbols", symbolAllow);
                var symbolDisallow = _receiverData.DisallowedSymbols != null ? _receiverData.DisallowedSymbols.ToString() : string.Empty;
                AppendChildNodeToSettingsFile(document, "DisallowedSymbols", symbolDisallow);
                AppendChildNodeToSettingsFile(document, "AddSymbolPrefix", _receiverData.AddSymbolPrefix);
                AppendChildNodeToSettingsFile(document, "AddSymbolSuffix", _receiverData.AddSymbolSuffix);
                AppendChildNodeToSettingsFile(document, "SymbolsMapping", _receiverData.SymbolsMapping.ToString());
                AppendChildNodeToSettingsFile(document, "AllowAutoAdjustingSymbolName", _receiverData.AllowAutoAdjustingSymbolName);
                AppendChildNodeToSettingsFile(document, "WaitForOpenPrice", _receiverData.WaitForOpenPrice);
                // The enum goes through GetWaitForCloseType instead of its own ToString, so
                // BreakEven is written as "Break even" with a space.
                AppendChildNodeToSettingsFile(document, "WaitForCloseType", GetWaitForCloseType());
                AppendChildNodeToSettingsFile(document, "MaxLosesInPipsWhileWaitForClose", _receiverData.MaxLosesInPipsWhileWaitForClose);
                AppendChildNodeToSettingsFile(document, "MinProfitPipsWhileWaitForClose", _receiverData.MinProfitPipsWhileWaitForClose);
                AppendChildNodeToSettingsFile(document, "TopExecutionPriceBorderLong", _receiverData.TopExecutionPriceBorderLong.ToString(CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "BottomExecutionPriceBorderLong", _receiverData.BottomExecutionPriceBorderLong.ToString(CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "TopExecutionPriceBorderShort", _receiverData.TopExecutionPriceBorderShort.ToString(CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "BottomExecutionPriceBorderShort", _receiverData.BottomExecutionPriceBorderShort.ToString(CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "EnableExecutionPriceBorders", _receiverData.EnableExecutionPriceBorders);
                AppendChildNodeToSettingsFile(document, "CloseAnywayByMaxLoss", _receiverData.CloseAnywayByMaxLoss);
                AppendChildNodeToSettingsFile(document, "SetBreakEvenForNonClosed", _receiverData.SetBreakEvenForNonClosed);

                // The three stop-trading thresholds are formatted invariantly like the lot values,
                // so 2.5 is written "2.5" on any locale.
                AppendChildNodeToSettingsFile(document, "StopTradingWhenEquityIsLessThan", _receiverData.StopTradingWhenEquityIsLessThan.ToString(CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "StopTradingWhenEquityPercentIsLessThan", _receiverData.StopTradingWhenEquityPercentIsLessThan.ToString(CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "StopTradingOnDrawdownPercent", _receiverData.StopTradingOnDrawdownPercent.ToString(CultureInfo.InvariantCulture));

                AppendChildNodeToSettingsFile(document, "IsDrawdownResetAtTime", _receiverData.IsDrawdownResetAtTime);
                // The "yyyy.MM.dd HH:mm:ss" pattern uses dots between date parts and a 24-hour
                // clock, so a time of 2:05:09 pm is written as 14:05:09 after the dotted date.
                AppendChildNodeToSettingsFile(document, "DrawdownResetTime", _receiverData.DrawdownResetTime.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "StopTradingOnDrawdownValue", _receiverData.StopTradingOnDrawdownValue.ToString(CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "CloseAllPositionsOnStopTrading", _receiverData.CloseAllPositionsOnStopTrading);

                AppendChildNodeToSettingsFile(document, "MaxNumberOfOrders", _receiverData.MaxNumberOfOrders);
                AppendChildNodeToSettingsFile(document, "MaxNumberOfOrdersPerSymbol", _receiverData.MaxNumberOfOrdersPerSymbol);
                // The skip limits are taken from MinLotSize and MaxLotSize: lots under MinLotSize
                // map to SkipLotsLessThan, and lots over MaxLotSize map to SkipLotsBiggerThan.
                AppendChildNodeToSettingsFile(document, "SkipLotsLessThan", _receiverData.MinLotSize.ToString(CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "SkipLotsBiggerThan", _receiverData.MaxLotSize.ToString(CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "MaxLotSum", _receiverData.MaxLotSum.ToString(CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "Consider_Pending_In_MaxLotSum", _receiverData.ConsiderPendingInMaxLotSum);

                AppendChildNodeToSettingsFile(document, "DoNotPlayAnySounds", _receiverData.DoNotPlayAnySounds);
                AppendChildNodeToSettingsFile(document, "OpenOrderSound", _receiverData.OpenOrderSound);
                AppendChildNodeToSettingsFile(document, "CloseOrderSound", _receiverData.CloseOrderSound);
                AppendChildNodeToSettingsFile(document, "OpenPendingOrderSound", _receiverData.OpenPendingOrderSound);
                AppendChildNodeToSettingsFile(document, "ModifyOrderSound", _receiverData.ModifyOrderSound);

                AppendChildNodeToSettingsFile(document, "ShowInfoLabels", _receiverData.ShowInfoLabels);
                AppendChildNodeToSettingsFile(document, "ShowAdvancedLogs", _receiverData.ShowAdvancedLogs);

                // RegKey holds the registry service's SerialKey, which is a different property
                // from the Key written later as MasterKey.
                AppendChildNodeToSettingsFile(document, "RegKey", registryService.SerialKey);
                // TaskFolder and the Hash node further down are both SpecialHash of the same
                // MtPath, so they hold the same text for a given terminal path. Changing how one
                // is computed without the other makes them differ.
                AppendChildNodeToSettingsFile(document, "TaskFolder", Utils.SpecialHash(_receiverData.MtPath));
                // WriteToChart carries the CommentToReceiverInfo value that
                // FillCommentToReceiverInfo may have just replaced with the owning source's
                // setting.
                AppendChildNodeToSettingsFile(document, "WriteToChart", _receiverData.CommentToReceiverInfo);
                AppendChildNodeToSettingsFile(document, "SetEmptyComment", _receiverData.SetEmptyComment);
                AppendChildNodeToSettingsFile(document, "AllowAccess", _receiverData.AllowAccess);
                // The ExpirationDate key holds the IsExpirationDate flag, and the WorkingHours key
                // below holds ExpirationTime in the same dotted date-time pattern.
                AppendChildNodeToSettingsFile(document, "ExpirationDate", _receiverData.IsExpirationDate);
                AppendChildNodeToSettingsFile(document, "WorkingHours", _receiverData.ExpirationTime.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture));
                // The only value here that comes from neither the receiver nor the registry: a
                // path looked up from the shared constants table by the CopierFolder entry.
                AppendChildNodeToSettingsFile(document, "CopierFolder", Common.Constants.Const.GetPath[Common.Constants.ConstPath.CopierFolder]);
                // Guid.ToString with no format gives the hyphenated form of 32 hex digits, 36
                // characters in all; this is the same Guid that FillCommentToReceiverInfo matches
                // against source receivers.
                AppendChildNodeToSettingsFile(document, "GUID", _receiverData.Guid.ToString());
                AppendChildNodeToSettingsFile(document, "ValueAndPips", _receiverData.ValuePipsSize);
                AppendChildNodeToSettingsFile(document, "LotMultiplierSize", _receiverData.LotMultiplierSize);

                AppendChildNodeToSettingsFile(document, "IsCopySpecificTime", _receiverData.IsCopySpecificTime);
                AppendChildNodeToSettingsFile(document, "IsCopyCertainHours", _receiverData.IsCopyCertainHours);
                // The copy window start and end use the same date-time pattern as the other time
                // fields, so all of them parse the same way.
                AppendChildNodeToSettingsFile(document, "StartIntervalTime", _receiverData.StartIntervalTime.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "EndIntervalTime", _receiverData.EndIntervalTime.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "CopyWeekDay", _receiverData.CopyWeekDay);
                AppendChildNodeToSettingsFile(document, "CopyMonthDay", _receiverData.CopyMonthDay);

                AppendChildNodeToSettingsFile(document, "CopyBuy", _receiverData.CopyBuy);
                AppendChildNodeToSettingsFile(document, "CopySell", _receiverData.CopySell);
                AppendChildNodeToSettingsFile(document, "CopyBuyLimit", _receiverData.CopyBuyLimit);
                AppendChildNodeToSettingsFile(document, "CopySellLimit", _receiverData.CopySellLimit);
                AppendChildNodeToSettingsFile(document, "CopyBuyStop", _receiverData.CopyBuyStop);
                AppendChildNodeToSettingsFile(document, "CopySellStop", _receiverData.CopySellStop);
                AppendChildNodeToSettingsFile(document, "CopyModifyOrders", _receiverData.CopyModifyOrders);
                AppendChildNodeToSettingsFile(document, "CopyDeleteOrders", _receiverData.CopyDeleteOrders);
                AppendChildNodeToSettingsFile(document, "CopyPendingOrders", _receiverData.CopyPendingOrders);
                AppendChildNodeToSettingsFile(document, "CopyPendingExecutionOrders", _receiverData.CopyPendingExecutionOrders);
                AppendChildNodeToSettingsFile(document, "CopyOnlyProfitableTrades", _receiverData.CopyOnlyProfitableTrades);
                AppendChildNodeToSettingsFile(document, "CopyOnlyLosingTrades", _receiverData.CopyOnlyLosingTrades);
                AppendChildNodeToSettingsFile(document, "ProcessPendingBuyExecution", _receiverData.ProcessPendingBuyExecution);
                AppendChildNodeToSettingsFile(document, "ProcessPendingSellExecution", _receiverData.ProcessPendingSellExecution);

                AppendChildNodeToSettingsFile(document, "CopyLong", _receiverData.CopyLong);
                AppendChildNodeToSettingsFile(document, "CopyShort", _receiverData.CopyShort);

                AppendChildNodeToSettingsFile(document, "IsEnableCloseAllOrder", _receiverData.IsEnableCloseAllOrders);
                AppendChildNodeToSettingsFile(document, "PercentToCloseOrders", _receiverData.PercentToCloseOrders.ToString(CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "ValueFromBalance", _receiverData.ValueFromBalance);
                AppendChildNodeToSettingsFile(document, "IsEnablePercentClose", _receiverData.IsEnablePercentClose);
                AppendChildNodeToSettingsFile(document, "IsEnableCertainValue", _receiverData.IsEnableCertainValue);
                AppendChildNodeToSettingsFile(document, "IsEnableSourceLeverage", _receiverData.IsEnableSourceLeverage);
                // Same value as TaskFolder: both call SpecialHash on MtPath.
                AppendChildNodeToSettingsFile(document, "Hash", Utils.SpecialHash(_receiverData.MtPath));
                AppendChildNodeToSettingsFile(document, "ZeroStopLossOrderCloseInSeconds", _receiverData.OrderCloseInSeconds);
                AppendChildNodeToSettingsFile(document, "BlackListComment", _receiverData.BlackList);
                AppendChildNodeToSettingsFile(document, "WhiteListComment", _receiverData.WhiteList);

                // XML element names are case-sensitive, so the lowercase "isAllowedAccount" must
                // be kept exactly as spelled for anything looking it up by name.
                AppendChildNodeToSettingsFile(document, "isAllowedAccount", _receiverData.IsAllowedAccounts);
                AppendChildNodeToSettingsFile(document, "AllowedAccounts", _receiverData.AllowedAccounts);

                // The key says "Order" but the value is DoNotCopyEmptyComment; the key string and
                // the property name are independent.
                AppendChildNodeToSettingsFile(document, "DoNotCopyEmptyOrder", _receiverData.DoNotCopyEmptyComment);
                AppendChildNodeToSettingsFile(document, "MaximumOrderSize", _receiverData.MaximumOrderSize.ToString(CultureInfo.InvariantCulture));
                AppendChildNodeToSettingsFile(document, "IsEnabledSplitOrders", _receiverData.IsEnabledSplitOrders);
                AppendChildNodeToSettingsFile(document, "CopyModifyDeleteOAccountAllow", _receiverData.CopyModifyDeleteOAccountAllow);
                AppendChildNodeToSettingsFile(document, "MasterKey", registryService.Key);
                AppendChildNodeToSettingsFile(document, "WriteToLogExpert", _receiverData.WriteLoggingFileExperts);
                AppendChildNodeToSettingsFile(document, "CopyingOrderByType", _receiverData.CopyingOrderByType);
                AppendChildNodeToSettingsFile(document, "CopyMagicNumberToComment", _receiverData.CopyMagicNumberToComment);
                AppendChildNodeToSettingsFile(document, "SelectSymbolInMarket", _receiverData.SelectSymbolInMarket);
                // Each ignore flag is paired with its count. IgnoreBuy and IgnoreBuyCount come
                // from the IgnoreNewOrderBuy properties, and the sell pair follows the same
                // pattern.
                AppendChildNodeToSettingsFile(document, "IgnoreBuy", _receiverData.IgnoreNewOrderBuy);
                AppendChildNodeToSettingsFile(document, "IgnoreBuyCount", _receiverData.IgnoreNewOrderBuyCount);
                AppendChildNodeToSettingsFile(document, "IgnoreSell", _receiverData.IgnoreNewOrderSell);
                AppendChildNodeToSettingsFile(document, "IgnoreSellCount", _receiverData.IgnoreNewOrderSellCount);

                AppendChildNodeToSettingsFile(document, "IsEmailSend", _receiverData.IsEmailSend);
                // The UserEmail node holds EmailToSendErrors; IsEmailSend just above is the
                // matching on/off flag.
                AppendChildNodeToSettingsFile(document, "UserEmail", _receiverData.EmailToSendErrors);
                AppendChildNodeToSettingsFile(document, "IsEnableMaxDiffPrice", _receiverData.IsEnableMaxDiffPrice);
                AppendChildNodeToSettingsFile(document, "IsEnableIgnoreTimeOrders", _receiverData.IsEnableIgnoreTimeOrders);

                AppendChildNodeToSettingsFile(document, "IsAutoStartAfterAppLaunch", _receiverData.IsAutoStartAfterAppLaunch);
                // Overwrites the file that was loaded, and only after every node above was
                // appended without an exception.
                document.Save(configFilePath);
            }, "Save receiver config");
        }

        /// <summary>
        /// Maps the receiver's WaitForCloseType to the text stored in the config. Any value other
        /// than None, Master or BreakEven throws ArgumentOutOfRangeException, which aborts the
        /// whole WriteData delegate before Save. A new enum member therefore needs a case here
        /// before such receivers can be saved.
        /// </summary>
        private string GetWaitForCloseType()
        {
            switch (_receiverData.WaitForCloseType)
            {
                case WaitForCloseTypes.None:
                    return "None";
                case WaitForCloseTypes.Master:
                    return "Master";
                case WaitForCloseTypes.BreakEven:
                    return "Break even";
                default:
                    throw new ArgumentOutOfRangeException("WaitForCloseType");
            }
        }

        ///<summary> Fill Comment To ReceiverInfo. </summary>
        private void FillCommentToReceiverInfo()
        {
            // The lookup runs through Host.Dispatcher.Invoke and reads the schema view model's
            // Sources.
            Host.Dispatcher.Invoke(() =>
            {
                // Takes each source's Context.ExpertData and keeps only BaseSourceData items,
                // since OfType drops other types and nulls. It then picks the first source whose
                // Receivers contain one with this receiver's Guid; if several sources list it, the
                // first in Sources order wins.
                var r = Host.GetService<Common.Dependency.Schema.ISchemaViewModel>()
                .Sources.Select(x => x.Context.ExpertData).OfType<BaseSourceData>()
                .FirstOrDefault(x => x.Receivers.Any(y => y.Guid == _receiverData.Guid));
                // No owning source found: CommentToReceiverInfo keeps whatever value the receiver
                // data already had, and that value is what gets written.
                if (r == null)
                {
                    return;
                }
                // Copies the source's setting onto the shared ReceiverData object, so the change
                // remains on that object after this write finishes.
                _receiverData.CommentToReceiverInfo = r.CommentToReceiverInfo;
            });
        }
    }
}
