/*
 * Writes the source expert's settings into its existing XML config file. WriteData loads the file
 * and calls FillXmlDocWithSourceData, which appends a receivers element with one entry per
 * receiver and then a flat list of setting elements. Those values come from SourceData, the
 * registry service and shared constants. The document is then saved back over the same path. The
 * writer gets its data either from the two-argument constructor or, after the parameterless one,
 * from WithSourceExpert; that call must come before WriteData, because the fill reads _sourceData.
 */
using System;
using System.Globalization;
using System.Xml;

using Common.Constants;
using Common.Dependency;
using Common.Dependency.Data;
using Common.Dependency.Registry;
using Common.Logger;
using Common.Primitives.Enums;

using WelroTor.Lib;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.Data.Expert.MetaTrader.Source;

namespace MetaTrader.Lib.Services.Installation.Actions.Config
{
    public class ConfigSourceWriter : ConfigExpertAction, IConfigSourceWriter
    {
        /// <summary>
        /// Holds the expert data as its concrete type, so the fill can read source-only properties
        /// without casting.
        /// </summary>
        private SourceData _sourceData;

        public ConfigSourceWriter(SourceData sourceData, string terminalDataFolder) : base(sourceData, terminalDataFolder)
        {
            _type = "Source";
            _sourceData = sourceData;
        }

        public ConfigSourceWriter()
        {
        }

        /// <summary>
        /// Fluent setup for the parameterless constructor; it returns this so further calls can be
        /// chained.
        /// </summary>
        public IConfigExpertAction WithSourceExpert(IExpertData data)
        {
            _type = "Source";
            // The cast throws InvalidCastException when the data is not SourceData, and both
            // fields end up pointing at the same object.
            _expertData = _sourceData = (SourceData)data;
            // This path always uses the roaming data folder, whereas the two-argument constructor
            // takes whatever folder it is given.
            _terminalDataFolder = MtUtils.GetPathOfTerminalDataFolderByType(_sourceData.MtPath, TerminalDataFolderType.Roaming);
            return this;
        }

        protected override void WriteData(string configFilePath)
        {
            Logger.Info(LoggerTag.MT_UpdateSettings, "WriteDataForSource");

            XmlDocument document = new XmlDocument();

            Extensions.TryAction(
                () =>
                {
                    // Load needs the file to exist and hold well-formed XML. If it fails, the fill
                    // and save are not reached and the file stays as it was.
                    document.Load(configFilePath);
                    // Nodes are appended to what the file already holds; nothing existing is
                    // removed or replaced here.
                    FillXmlDocWithSourceData(document);
                    document.Save(configFilePath);
                },
                "Save source config",
                "WriteData");
        }

        private void FillXmlDocWithSourceData(XmlDocument document)
        {
            Logger.Info(LoggerTag.MT_UpdateSettings, "FillXmlDocWithSourceData");

            #region Receivers

            XmlNode receivers = document.CreateElement("receivers");
            // Without a root element the receivers node stays detached, so none of the receiver
            // entries reach the saved file.
            document.DocumentElement?.AppendChild(receivers);

            var receiverList = _sourceData.Receivers;
            // Each receiver gets name, path, lotMultiplierForReceiver, TaskFolder and Type
            // children, in that order.
            foreach (var rec in receiverList)
            {
                XmlNode receiver = document.CreateElement("receiver");
                receivers.AppendChild(receiver);

                XmlElement name = document.CreateElement("name");
                name.InnerText = rec.Name;
                receiver.AppendChild(name);

                string path;
                // The path element holds the file path for MtReceiver and the GUID for CtReceiver.
                // Any other type throws, which stops the fill before Save, so nothing is written.
                switch (rec.Type)
                {
                    case ReceiverType.MtReceiver:
                        path = rec.Path;
                        break;
                    case ReceiverType.CtReceiver:
                        path = rec.Guid.ToString();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                XmlElement xmlPath = document.CreateElement("path");
                xmlPath.InnerText = path;
                receiver.AppendChild(xmlPath);

                XmlElement lotMultiplierForReceiver = document.CreateElement("lotMultiplierForReceiver");
                // Invariant formatting keeps a point as the decimal separator, so 1.5 is written
                // "1.5" on any system culture.
                lotMultiplierForReceiver.InnerText = rec.ReceiverLotMultiplier.ToString(CultureInfo.InvariantCulture);
                receiver.AppendChild(lotMultiplierForReceiver);

                XmlElement taskFolder = document.CreateElement("TaskFolder");
                taskFolder.InnerText = rec.TaskFolder;
                receiver.AppendChild(taskFolder);

                XmlElement receiverType = document.CreateElement("Type");
                receiverType.InnerText = rec.Type.ToString();
                receiver.AppendChild(receiverType);
            }

            #endregion

            // The registry service supplies the RegKey and MasterKey values below.
            var register = Host.GetService<IRegistryService>();

            // Each call adds one element, in this order. The element names are what the file
            // carries, and several differ from the property names: UserEmail comes from
            // EmailToSendErrors, TerminalName from NameInScheme and WriteToChart from
            // CommentToReceiverInfo. Changing an element string therefore changes the file format,
            // whereas renaming a property does not.
            AppendChildNodeToSettingsFile(document, "RemoveSymbolPrefix", _sourceData.RemoveSymbolPrefix);
            AppendChildNodeToSettingsFile(document, "RemoveSymbolSuffix", _sourceData.RemoveSymbolSuffix);
            AppendChildNodeToSettingsFile(document, "CopyLong", _sourceData.CopyLong);
            AppendChildNodeToSettingsFile(document, "CopyShort", _sourceData.CopyShort);
            AppendChildNodeToSettingsFile(document, "CopyBuy", _sourceData.CopyBuy);
            AppendChildNodeToSettingsFile(document, "CopySell", _sourceData.CopySell);
            AppendChildNodeToSettingsFile(document, "CopyBuyLimit", _sourceData.CopyBuyLimit);
            AppendChildNodeToSettingsFile(document, "CopySellLimit", _sourceData.CopySellLimit);
            AppendChildNodeToSettingsFile(document, "CopyBuyStop", _sourceData.CopyBuyStop);
            AppendChildNodeToSettingsFile(document, "CopySellStop", _sourceData.CopySellStop);
            AppendChildNodeToSettingsFile(document, "CopyModifyOrders", _sourceData.CopyModifyOrders);
            AppendChildNodeToSettingsFile(document, "CopyDeleteOrders", _sourceData.CopyDeleteOrders);
            AppendChildNodeToSettingsFile(document, "CopyPendingOrders", _sourceData.CopyPendingOrders);
            AppendChildNodeToSettingsFile(document, "CopyPendingExecutionOrders", _sourceData.CopyPendingExecutionOrders);
            AppendChildNodeToSettingsFile(document, "CopyOnlyProfitableTrades", _sourceData.CopyOnlyProfitableTrades);
            // Values not pre-formatted here are passed as they are, so how they become text is
            // left to AppendChildNodeToSettingsFile.
            AppendChildNodeToSettingsFile(document, "MinimumProfitPips", _sourceData.MinimumProfitPips);
            AppendChildNodeToSettingsFile(document, "CopyOnlyLosingTrades", _sourceData.CopyOnlyLosingTrades);
            AppendChildNodeToSettingsFile(document, "MinimumLosingPips", _sourceData.MinimumLosingPips);
            // Decimal thresholds are converted with the invariant culture so the file uses a point
            // whatever the system culture.
            AppendChildNodeToSettingsFile(document, "StopTradingWhenEquityIsLessThan",
                _sourceData.StopTradingWhenEquityIsLessThan.ToString(CultureInfo.InvariantCulture));
            AppendChildNodeToSettingsFile(document, "StopTradingWhenEquityPercentIsLessThan",
                _sourceData.StopTradingWhenEquityPercentIsLessThan.ToString(CultureInfo.InvariantCulture));
            AppendChildNodeToSettingsFile(document, "StopTradingOnDrawdownPercent",
                _sourceData.StopTradingOnDrawdownPercent.ToString(CultureInfo.InvariantCulture));
            AppendChildNodeToSettingsFile(document, "IsDrawdownResetAtTime", _sourceData.IsDrawdownResetAtTime);
            // Times use a four-digit year, dots between the date parts and a 24-hour clock. The
            // invariant culture keeps those separators the same on every system.
            AppendChildNodeToSettingsFile(document, "DrawdownResetTime", _sourceData.DrawdownResetTime.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture));
            AppendChildNodeToSettingsFile(document, "StopTradingOnDrawdownValue",
                _sourceData.StopTradingOnDrawdownValue.ToString(CultureInfo.InvariantCulture));
            AppendChildNodeToSettingsFile(document, "CloseAllPositionsOnStopTrading", _sourceData.CloseAllPositionsOnStopTrading);
            AppendChildNodeToSettingsFile(document, "ShowInfoLabels", _sourceData.ShowInfoLabels);
            AppendChildNodeToSettingsFile(document, "EventSound", _sourceData.EventSound);
            AppendChildNodeToSettingsFile(document, "ProcessPendingBuyExecution", _sourceData.ProcessPendingBuyExecution);
            AppendChildNodeToSettingsFile(document, "ProcessPendingSellExecution", _sourceData.ProcessPendingSellExecution);
            AppendChildNodeToSettingsFile(document, "ShowAdvancedLogs", _sourceData.ShowAdvancedLogs);
            AppendChildNodeToSettingsFile(document, "RegKey", register.SerialKey);
            AppendChildNodeToSettingsFile(document, "ValueAndPips", _sourceData.ValuePipsSize);
            // This value comes from the shared path constants, not from the expert's data.
            AppendChildNodeToSettingsFile(document, "CopierFolder", Const.GetPath[ConstPath.CopierFolder]);
            // Guid.ToString without a format gives the 36-character hyphenated form.
            AppendChildNodeToSettingsFile(document, "GUID", _sourceData.Guid.ToString());
            AppendChildNodeToSettingsFile(document, "IsCopySpecificTime", _sourceData.IsCopySpecificTime);
            AppendChildNodeToSettingsFile(document, "IsCopyCertainHours", _sourceData.IsCopyCertainHours);
            AppendChildNodeToSettingsFile(document, "StartIntervalTime", _sourceData.StartIntervalTime.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture));
            AppendChildNodeToSettingsFile(document, "EndIntervalTime", _sourceData.EndIntervalTime.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture));
            AppendChildNodeToSettingsFile(document, "CopyWeekDay", _sourceData.CopyWeekDay);
            AppendChildNodeToSettingsFile(document, "CopyMonthDay", _sourceData.CopyMonthDay);
            // The hash is computed from the terminal path by Utils.SpecialHash.
            AppendChildNodeToSettingsFile(document, "Hash", Utils.SpecialHash(_sourceData.MtPath));
            // XML element names are case-sensitive, and this one starts in lowercase, unlike its
            // neighbours.
            AppendChildNodeToSettingsFile(document, "isAllowedAccount", _sourceData.IsAllowedAccounts);
            AppendChildNodeToSettingsFile(document, "AllowedAccounts", _sourceData.AllowedAccounts);
            AppendChildNodeToSettingsFile(document, "MasterKey", register.Key);
            AppendChildNodeToSettingsFile(document, "CopyModifyDeleteOAccountAllow", _sourceData.CopyModifyDeleteOAccountAllow);
            AppendChildNodeToSettingsFile(document, "WriteToLogExpert", _sourceData.WriteLoggingFileExperts);
            AppendChildNodeToSettingsFile(document, "CopyingOrderByType", _sourceData.CopyingOrderByType);
            AppendChildNodeToSettingsFile(document, "CustomCommentAllReceiver", _sourceData.CustomCommentAllReceiver);
            AppendChildNodeToSettingsFile(document, "OpenOrdersTrack", _sourceData.OpenOrdersTrack);
            AppendChildNodeToSettingsFile(document, "UserEmail", _sourceData.EmailToSendErrors);
            AppendChildNodeToSettingsFile(document, "TerminalName", _sourceData.NameInScheme);
            AppendChildNodeToSettingsFile(document, "IsEmailSend", _sourceData.IsEmailSend);
            AppendChildNodeToSettingsFile(document, "WriteToChart", _sourceData.CommentToReceiverInfo);
            AppendChildNodeToSettingsFile(document, "LotMultiplier", _sourceData.LotMultiplier.ToString(CultureInfo.InvariantCulture));
            AppendChildNodeToSettingsFile(document, "IsAutoStartAfterAppLaunch", _sourceData.IsAutoStartAfterAppLaunch);
            AppendChildNodeToSettingsFile(document, "CopyOrdersFromObjects", _sourceData.CopyOrdersFromObjects);
        }
    }
}
