/*
 * Writes an expert's XML settings file into a terminal's MQL Files folder, then creates a marker
 * file beside it. PerformAction runs UpdateSettings twice, once for the terminal data folder and
 * once for the expert's MtPath. Each run is skipped when that folder has neither MQL4 nor MQL5. A
 * run first rewrites the file as an empty settings root, then calls the overridable WriteData to
 * fill it, and creates the marker only after WriteData returns. The _type value picks the file
 * pair: "Source" means the source config with the master marker, and any other value means the
 * receiver config with the slave marker.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using Common.Constants;
using Common.Dependency.Data;
using Common.Localization;
using Common.Logger;
using Common.Primitives.Enums;
using WelroTor.Lib;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.UI.Windows.Modal;


namespace MetaTrader.Lib.Services.Installation.Actions.Config
{
	public class ConfigExpertAction : IInstallAction, IConfigExpertAction, ILocalizationNode
	{
		/// <summary>
		/// Settings updates take effect without a terminal restart, unlike the chart, file and
		/// service actions.
		/// </summary>
		public bool ShouldRestartTerminal => false;

		/// <summary>
		/// Shown in a modal window, together with the marker path, when creating the marker file
		/// still throws on retry.
		/// </summary>
		public static LocalizationItem CouldNotUpdate =
			new LocalizationItem("Could not update settings.", "CouldNotUpdate");

		public const string SETTINGS_START_ELEMENT_NAME_IN_XML = "settings";
        public const string UPDATE_MASTER_SETTINGS_FILE_NAME = "UpdateMasterSettings.txt";
        public const string UPDATE_SLAVE_SETTINGS_FILE_NAME = "UpdateSlaveSettings.txt";

        protected string _type;
        protected string _terminalDataFolder;

		protected ExpertData _expertData;


		public ConfigExpertAction()
		{
		}

		protected ConfigExpertAction(ExpertData expertData, string terminalDataFolder)
		{
			this._expertData = expertData;
            this._terminalDataFolder = terminalDataFolder;
        }

        /// <summary>
        /// The default does nothing, so the file keeps only its empty settings root. An override
        /// gets the path after CreateSettingsFile has written that root and before the marker is
        /// created.
        /// </summary>
        protected virtual void WriteData(string configFilePath)
        {
        }

        public void PerformAction()
        {
            Logger.Info(LoggerTag.MT_UpdateSettings, "SaveSettingsAs" + this._type + " for terminal '" 
                                                           + _expertData.NameInScheme + "' Path = " + _expertData.MtPath);

            UpdateSettings(_terminalDataFolder);
            UpdateSettings(_expertData.MtPath);
        }



		protected void UpdateSettings(string mtPath)
		{
			if (!Directory.Exists(Path.Combine(mtPath, "MQL4")) &&
			    !Directory.Exists(Path.Combine(mtPath, "MQL5")))
			{
				return;
			}
			Logger.Info(LoggerTag.MT_UpdateSettings,
				"Update" + this._type + "Settings Path = " + mtPath);
			// Any platform other than Mt5Terminal is treated as MQL4. For example, an MT4 platform
			// whose folder has only MQL5 passes the check above, but the path below comes back
			// empty and the run stops.
			int mqlVersion = _expertData.TradingPlatform == TradingPlatform.Mt5Terminal ? 5 : 4;
			string configFilePath = GetPathToFileInMqlFolder(mqlVersion, mtPath,
				this._type == "Source" ? Const.GetFile[ConstFile.SourceConfig_XML] : Const.GetFile[ConstFile.ReceiverConfig_XML]);
			if (string.IsNullOrWhiteSpace(configFilePath)) {
				Logger.Info(LoggerTag.MT_UpdateSettings, "config file path empty in update " 
				                                       + this._type.ToLower() + " settings");
				return;
			}
			Logger.Info(LoggerTag.MT_UpdateSettings,
				"Update" + this._type + "Settings configFilePath = " + configFilePath);
			CreateSettingsFile(configFilePath);
			Logger.Info(LoggerTag.MT_UpdateSettings, "Settings file created");
			WriteData(configFilePath);
			Logger.Info(LoggerTag.MT_UpdateSettings, "WriteDataFor"
			                                       + this._type + " - finished");
			CreateUpdateSettingsFile(mtPath,this._type == "Source" ?UPDATE_MASTER_SETTINGS_FILE_NAME : UPDATE_SLAVE_SETTINGS_FILE_NAME, _expertData.TradingPlatform);
			Logger.Info(LoggerTag.MT_UpdateSettings,
				"Update" + this._type + "Settings - finished");
		}

        /// <summary>
        /// If the document has no root element, the new element is created but never attached, so
        /// that value is not saved.
        /// </summary>
        protected void AppendChildNodeToSettingsFile(XmlDocument document, string nodeName, string innerValue)
		{
			XmlElement childElement = document.CreateElement(nodeName);
			childElement.InnerText = innerValue;
			document.DocumentElement?.AppendChild(childElement);
		}

		/// <summary>
		/// Flags are stored as "1" or "0", not as true/false.
		/// </summary>
		protected void AppendChildNodeToSettingsFile(XmlDocument document, string nodeName, bool innerValue) {
			AppendChildNodeToSettingsFile(document, nodeName, innerValue ? "1" : "0");
		}

		protected void AppendChildNodeToSettingsFile(XmlDocument document, string nodeName, int innerValue) {
			AppendChildNodeToSettingsFile(document, nodeName, innerValue.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Invariant culture keeps the text independent of the user's locale, so a decimal 1.5 is
		/// written as "1.5", never "1,5".
		/// </summary>
		protected void AppendChildNodeToSettingsFile(XmlDocument document, string nodeName, decimal innerValue) {
			AppendChildNodeToSettingsFile(document, nodeName, innerValue.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Throws on an empty terminal path and returns an empty string when MQL{version} is
		/// missing. Otherwise it creates the Files subfolder if needed, so the returned path can be
		/// written to.
		/// </summary>
		protected string GetPathToFileInMqlFolder(int mqlVersion, string pathToTerminalFolder, string fileName)
		{
			Logger.Info(LoggerTag.MT_UpdateSettings, string.Format("GetPathToFileInMql{0}Folder Path = {1}",
				mqlVersion, pathToTerminalFolder));
			if (string.IsNullOrEmpty(pathToTerminalFolder))
			{
				throw new Exception("Terminal path is not set");
			}

			string pathMql = Path.Combine(pathToTerminalFolder, string.Format("MQL{0}", mqlVersion));
			if (!Directory.Exists(pathMql))
			{
				Logger.Error(LoggerTag.MT_UpdateSettings, pathMql + " is not exist");
				return string.Empty;
			}
			string filesFolder = Path.Combine(pathMql, "Files");
			Logger.Info(LoggerTag.MT_UpdateSettings, string.Format("GetPathToFileInMql{0}Folder filesFolder = {1}",
				mqlVersion, filesFolder));
			Utils.CreateDirIfNotExist(filesFolder);
			return Path.Combine(filesFolder, fileName);
		}


		/// <summary>
		/// Creates the marker only when it is missing and never alters an existing one. The folder
		/// comes from MtUtils.GetMQLFolderPath, and tradingPlatform appears only in the error log.
		/// </summary>
		protected void CreateUpdateSettingsFile(string mtPath, string fileName, TradingPlatform tradingPlatform = TradingPlatform.Mt4Terminal)
		{
			if (string.IsNullOrEmpty(mtPath))
			{
				return;
			}
			string MQLFolderPath = MtUtils.GetMQLFolderPath(mtPath);
			if (string.IsNullOrWhiteSpace(MQLFolderPath))
			{
				return;
			}
			string updateSettingsPath = Path.Combine(Path.Combine(MQLFolderPath, "Files"),
				fileName);
			try
			{
				if (!File.Exists(updateSettingsPath))
				{
					File.Create(updateSettingsPath).Close();
				}
			}
			catch (IOException ioex)
			{
                void _LogError(Exception ex) {
                    Logger.Error(LoggerTag.MT_UpdateSettings, ex,
                        $"Error when CreateUpdateSettingsFile MT path {mtPath} file name {fileName} trading platform {tradingPlatform}");
                }
                _LogError(ioex);
				// Each retry pauses 500 ms first. counter reaches 3 after the third create, so at
				// most three more attempts are made, and the loop ends without a message if the
				// file is still absent.
				try
				{
					int counter = 0;
					while (!File.Exists(updateSettingsPath)) {
						Thread.Sleep(500);
						File.Create(updateSettingsPath).Close();
						counter++;
						if (counter > 2) break;//We have to break this cycle after some attempts!
					}
				}
				catch (Exception ex)
				{
					// A throw from any retry is logged and reported to the user with the
					// CouldNotUpdate text and the marker path.
					_LogError(ex);
					ModalWindow.ShowInfo(CouldNotUpdate, updateSettingsPath);
				}
			}
		}

        /// <summary>
        /// Overwrites the file with a UTF-8 XML declaration and an empty settings root. break
        /// leaves the loop once the root is written, disposing the writer on the way out. Every
        /// exception is swallowed and the write is retried at once, up to 10 attempts, and after 10
        /// failures the method returns without any error.
        /// </summary>
        protected static void CreateSettingsFile(string filePath) {
	        int attemptNumber = 10;
	        while(attemptNumber-- > 0)
		        try {
			        using (XmlTextWriter writer = new XmlTextWriter(filePath, Encoding.UTF8)) {
				        writer.WriteStartDocument();
				        writer.WriteStartElement(SETTINGS_START_ELEMENT_NAME_IN_XML);
				        writer.WriteEndElement();
						break;
			        }
		        }
		        catch {
			        // ignored
		        }
        }

    }
}
