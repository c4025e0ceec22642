/*
 * Deletes an expert's receiver and source XML config files from both the terminal's root and
 * roaming data folders, looking in the MQL4 or MQL5 folder according to the platform. For each of
 * the two folders, both file kinds are tried in turn.
 */
using System.IO;

using Common.Constants;
using Common.Dependency.Data;
using Common.Primitives.Enums;

namespace MetaTrader.Lib.Services.Installation.Actions.Config
{
    public class ConfigRemoveAction : ConfigExpertAction, IConfigRemoveAction
    {
        public ConfigRemoveAction()
        {
        }

        public void RemoveSettings(IExpertData expertData)
        {
            // The MQL version passed on is 5 for Mt5 and 4 otherwise.
            int mqlVersion = (expertData.TradingPlatform == TradingPlatform.Mt5Terminal) ? 5 : 4;

            string[] dataFolders = { MtUtils.GetPathOfTerminalDataFolderByType(expertData.MtPath, TerminalDataFolderType.Root_Terminal), MtUtils.GetPathOfTerminalDataFolderByType(expertData.MtPath, TerminalDataFolderType.Roaming) };
            foreach (string dataFolder in dataFolders)
            {
                // A data folder that cannot be resolved is skipped rather than ending the whole
                // removal.
                if (string.IsNullOrWhiteSpace(dataFolder)) continue;
                EaType[] eaTypes = new[] { EaType.MtReceiver, EaType.MtSource };
                foreach (EaType eaType in eaTypes)
                {
                    string configFilePath = GetPathToFileInMqlFolder(mqlVersion, dataFolder, eaType == EaType.MtReceiver ? Const.GetFile[ConstFile.ReceiverConfig_XML] : Const.GetFile[ConstFile.SourceConfig_XML]);
                    // Files that are already absent are passed over, so a repeated call raises no
                    // error.
                    if (!string.IsNullOrWhiteSpace(configFilePath) && File.Exists(configFilePath))
                    {
                        File.Delete(configFilePath);
                    }
                }
            }
        }
    }
}
