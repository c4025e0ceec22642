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
            // The extension length passed on is 5 for Mt5 and 4 otherwise, matching the longer
            // MQL5 folder and extension names.
            int exeLength = (expertData.TradingPlatform == TradingPlatform.Mt5) ? 5 : 4;

            string[] dataFolders = { MtUtils.GetPathOfTerminalDataFolderByType(expertData.MtPath), MtUtils.GetPathOfTerminalDataFolderByType(expertData.MtPath, TerminalDataFolderType.Common) };
            foreach (string dataFolder in dataFolders)
            {
                EaType[] eaTypes = new[] { EaType.Expert, EaType.Source };
                foreach (EaType eaType in eaTypes)
                {
                    // Both the compiled and the source settings file names are tried in each data
                    // folder; a missing or blank path is skipped rather than treated as an error.
                    string configFilePath = GetPathToFileInMqlFolder(exeLength, dataFolder, eaType == EaType.Expert ? Const.GetFile[ConstFile.SettingsExe] : Const.GetFile[ConstFile.SettingsSrc]);
                    if (!string.IsNullOrWhiteSpace(configFilePath) && File.Exists(configFilePath))
                    {
                        File.Delete(configFilePath);
                    }
                }
            }
        }
    }
}
