/*
 * Copies a list of MtFile items into a terminal's folders, choosing each target subfolder by file
 * type and by whether the terminal is MT5. Each file goes to the MQL folder under the terminal
 * folder and to the MQL folder under the terminal's roaming path; for MT4 it also goes to type
 * folders under the terminal folder itself. A copy is skipped when the target folder is missing or
 * an existing copy has the same hash. Otherwise a running terminal is shut down, after a notice,
 * before the file is overwritten. The static GetFolderPathForFile maps a file to its folder from a
 * data folder alone, without an instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Common.Constants;
using Common.Localization;
using Common.Logger;
using Common.Primitives.Enums;
using WelroTor.Lib;
using WelroTor.Lib.UI.Windows.Modal;

namespace MetaTrader.Lib.Services.Installation.Models
{

    public class MtFileInstaller : ILocalizationNode
    {
        public bool IsMt5 { get; set; }

        private string _mtFolderInRoaming;

        /// <summary>
        /// The value is cached only once it is non-empty, so an empty lookup is repeated on every
        /// access.
        /// </summary>
        private string MtFolderInRoaming
        {
            get
            {
                if (string.IsNullOrEmpty(_mtFolderInRoaming)) _mtFolderInRoaming = MtUtils.GetTerminalPathInRoamingFolder(MtFolder);
                return _mtFolderInRoaming;

            }
        }

        /// <summary>
        /// Null when no roaming folder is found. GetOutputFolder then falls back to MtFolder, so
        /// the roaming copy repeats the MtFolder-based target.
        /// </summary>
        private string MqFolderInRoaming =>
            !string.IsNullOrEmpty(MtFolderInRoaming)
                ? Path.Combine(MtFolderInRoaming, IsMt5 ? "MQL5" : "MQL4")
                : null;

        public string MtFolder { get; set; }

        /// <summary>
        /// Null when MtFolder is empty, which also makes the MQL copy fall back to MtFolder.
        /// </summary>
        private string _mqFolder =>
            !string.IsNullOrEmpty(MtFolder) ? Path.Combine(MtFolder, IsMt5 ? "MQL5" : "MQL4") : null;

        public MtFileInstaller()
        {
        }

        /// <summary>
        /// IsMt5 is derived once here from the executable; setting MtFolder later does not
        /// recompute it.
        /// </summary>
        public MtFileInstaller(string mtFolderPath, List<MtFile> mtFiles)
        {
            MtFolder = mtFolderPath;
            MtFiles = mtFiles;
            IsMt5 = CheckIsMt5(mtFolderPath);
        }

        public List<MtFile> MtFiles { get; set; }

		/// <summary>
		/// Returns true whenever copying was attempted, even if every single copy failed, because
		/// SmartCopyMtFile logs and swallows errors.
		/// </summary>
		public bool CopyMtFiles()
		{
			if(string.IsNullOrEmpty(MtFolder)){//We have to wait until user setup Trading Platform instance!
				return false;
			}
			if(MtFiles is null) {//We have no files to copy.
				return false;
			}
			PerformCopyMtFiles();
			return true;
		}
		
		private void PerformCopyMtFiles()
		{
			foreach (var mtFile in MtFiles)
			{
				SmartCopyMtFile(mtFile);
			}
			return;
		}

		/// <summary>
		/// The copies run in order, and an exception stops the remaining copies for this file only.
		/// The error is logged at Info level and the next file continues. For MT4, the empty folder
		/// argument resolves to MtFolder.
		/// </summary>
		private void SmartCopyMtFile(MtFile mtFile) {
			try {
				if (!IsMt5) {
					CopyFileToFolder(mtFile.SourceFilePath, GetOutputFolder(mtFile, ""));
				}
				CopyFileToFolder(mtFile.SourceFilePath, GetOutputFolder(mtFile, _mqFolder));
				CopyFileToFolder(mtFile.SourceFilePath, GetOutputFolder(mtFile, MqFolderInRoaming));
			} catch (Exception e) {
				Logger.Info(LoggerTag.MT_Installation,
					$"Cannot copy file because {e.Message}");
			}
		}

		/// <summary>
		/// Never creates folders: a missing source file or target folder skips the copy silently.
		/// </summary>
		private void CopyFileToFolder(string srcFile, string outputFolder) {
			if (!File.Exists(srcFile) || !Directory.Exists(outputFolder)) {
				return;
			}
			string destFile = Path.Combine(outputFolder, Path.GetFileName(srcFile));
			if (File.Exists(destFile)) {
				ReplaceFileIfNecessary(srcFile, destFile);
			}
			else {
				File.Copy(srcFile, destFile);
			}
		}

		/// <summary>
		/// Identical hashes leave the file alone. Otherwise a terminal running at MtFolder gets the
		/// NeedRestart notice and is shut down before the overwrite.
		/// </summary>
		private void ReplaceFileIfNecessary(string sourceFilePath, string outputFilePath) {
			if (Utils.AllFilesEqualByHash(sourceFilePath, outputFilePath)) {
				return;
			}
			if (MtUtils.IsLaunched(MtFolder)) {
				ModalWindow.ShowInfo(NeedRestart);
				MtUtils.ShutDown(MtFolder);
			}
			File.Copy(sourceFilePath, outputFilePath, true);
		}

		
	    /// <summary>
	    /// An empty or null folder falls back to MtFolder.
	    /// </summary>
	    private string GetOutputFolder(MtFile mtFile, string mqlFolder = "")
	    {
			if(!string.IsNullOrEmpty(mqlFolder))
				return this.GetMtFolderForFile(mtFile, mqlFolder);
			return this.GetMtFolderForFile(mtFile);
		}

		private string GetMtFolderForFile(MtFile mtFile)
		{
			return GetMtFolderForFile(mtFile, MtFolder);
		}
		/// <summary>
		/// Unlike the instance mapping, this uses MT5-style folder names for every terminal and
		/// puts templates in terminalDataFolder\templates rather than under MQL. For example, an
		/// Indicator with MQL folder C:\D\MQL4 maps to C:\D\MQL4\Indicators. Throws when no MQL
		/// folder is found.
		/// </summary>
		public static string GetFolderPathForFile(MtFile mtFile, string terminalDataFolder)
		{
			string strMQLFolderPath = MtUtils.GetMQLFolderPath(terminalDataFolder);
			if (mtFile.FileType == MtFileType.Template && string.IsNullOrEmpty(strMQLFolderPath))
			{
				throw new ArgumentOutOfRangeException("MtFolder is not set for template");
			}
			if (!string.IsNullOrEmpty(strMQLFolderPath))
			{
				string strFullFileOutputFolderPath;
				switch (mtFile.FileType)
				{
					case MtFileType.ExpertAdvisor:
						strFullFileOutputFolderPath = Path.Combine(strMQLFolderPath, "Experts");
						break;
					case MtFileType.Library:
						strFullFileOutputFolderPath = Path.Combine(strMQLFolderPath, "Libraries");
						break;
					case MtFileType.Script:
						strFullFileOutputFolderPath = Path.Combine(strMQLFolderPath, "Scripts");
						break;
					case MtFileType.Indicator:
						strFullFileOutputFolderPath = Path.Combine(strMQLFolderPath, "Indicators");
						break;
					case MtFileType.Template:
						strFullFileOutputFolderPath = Path.Combine(terminalDataFolder, "templates");
						break;
					case MtFileType.Preset:
						strFullFileOutputFolderPath = Path.Combine(strMQLFolderPath, "Presets");
						break;
					case MtFileType.OtherFiles:
						strFullFileOutputFolderPath = Path.Combine(strMQLFolderPath, "Files");
						break;
					case MtFileType.Images:
						strFullFileOutputFolderPath = Path.Combine(strMQLFolderPath, "Images");
						break;
					case MtFileType.Services:
						strFullFileOutputFolderPath = Path.Combine(strMQLFolderPath, "Services");
						break;
					default:
						throw new ArgumentOutOfRangeException("GetOutputFolder error");
				}
				return strFullFileOutputFolderPath;
			}
			throw new Exception("MtFolder contains build less than 574");
		}

		/// <summary>
		/// MT5 uses capitalized top-level folders; MT4 nests everything under "experts".
		/// </summary>
		private string GetMtFolderForFile(MtFile mtFile, string mqlFolder)
		{
			// An empty folder is rejected here for templates and, by the exception at the end, for
			// every other type.
			if (string.IsNullOrEmpty(mqlFolder) && mtFile.FileType == MtFileType.Template)
			{
				throw new ArgumentOutOfRangeException("GetOutputFolder error mtFile is null");
			}
			
			if (!string.IsNullOrEmpty(mqlFolder))
			{
				string strFullFileOutputFolderPath;
				switch (mtFile.FileType)
				{
					// For example, MT4 with C:\T\MQL4 puts a Library in
					// C:\T\MQL4\experts\libraries, while MT5 with C:\T\MQL5 uses
					// C:\T\MQL5\Libraries.
					case MtFileType.ExpertAdvisor:
						strFullFileOutputFolderPath = IsMt5 ? Path.Combine(mqlFolder, "Experts") :
							Path.Combine(mqlFolder, "experts");
						break;
					case MtFileType.Library:
						strFullFileOutputFolderPath = IsMt5 ? Path.Combine(mqlFolder, "Libraries") :
							Path.Combine(mqlFolder, "experts", "libraries");
						break;
					case MtFileType.Script:
						strFullFileOutputFolderPath = IsMt5 ? Path.Combine(mqlFolder, "Scripts") :
							Path.Combine(mqlFolder, "experts", "scripts");
						break;
					case MtFileType.Indicator:
						strFullFileOutputFolderPath = IsMt5 ? Path.Combine(mqlFolder, "Indicators") :
							Path.Combine(mqlFolder, "experts", "indicators");
						break;
					case MtFileType.Template:
						// MT5 templates go to templates under the roaming path derived from
						// mqlFolder, not inside the MQL folder.
						strFullFileOutputFolderPath = IsMt5 
							? Path.Combine(MtUtils.GetTerminalPathInRoamingFolder(mqlFolder), "templates") :
							Path.Combine(mqlFolder, "experts", "templates");
						break;
					case MtFileType.Preset:
						strFullFileOutputFolderPath = IsMt5 ? Path.Combine(mqlFolder, "Presets") :
							Path.Combine(mqlFolder, "experts", "presets");
						break;
					case MtFileType.OtherFiles:
						strFullFileOutputFolderPath = IsMt5 ? Path.Combine(mqlFolder, "Files") :
							Path.Combine(mqlFolder, "experts", "files");
						break;
					case MtFileType.Images:
						strFullFileOutputFolderPath = IsMt5 ? Path.Combine(mqlFolder, "Images") :
							Path.Combine(mqlFolder, "experts", "images");
						break;
					case MtFileType.Services:
						strFullFileOutputFolderPath = IsMt5 ? Path.Combine(mqlFolder, "Services") :
							Path.Combine(mqlFolder, "experts", "services");
						break;
					default:
						throw new ArgumentOutOfRangeException("GetOutputFolder error");
				}

				return strFullFileOutputFolderPath;
			}

			throw new Exception("MtFolder contains build less than 574");
		}

		/// <summary>
		/// Checks terminal.exe, then terminal64.exe, and treats the terminal as MT5 only when the
		/// file found has major version 5. A folder with neither file counts as MT4.
		/// </summary>
		private bool CheckIsMt5(string mtFolderPath)
		{
			string terminalPath = Path.Combine(mtFolderPath, "terminal.exe");
			if (!File.Exists(terminalPath))
			{
				terminalPath = terminalPath.Replace(".exe", "64.exe");
			}
			return File.Exists(terminalPath) && FileVersionInfo.GetVersionInfo(terminalPath).FileMajorPart == 5;
		}

		/// <summary>
		/// Shown before a running terminal is shut down so a changed file can be overwritten.
		/// </summary>
		public static LocalizationItem NeedRestart = new LocalizationItem("We need to restart your Trading terminal, please save your work in it and press OK.", "NeedRestart");
    }
}
