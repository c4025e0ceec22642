/*
 * Finds installed MetaTrader terminals for the paths box. It scans each subfolder of the
 * "Terminal" folder under the MetaQuote constant path and looks for an origin file in that folder
 * or its direct subfolders. The first line of that file is read as the install folder, and a path
 * model is built from it with bitness and MT4/MT5 kind. Init drops folders already used by other
 * terminals and folders without a terminal*.exe. It then sorts the rest by name and picks the
 * selected entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Common.Constants;
using Common.Dependency.Terminal;
using Common.Logger;
using Common.Primitives.Enums;
using MoreLinq;
using WelroTor.Lib.UI.Controls.PathsBox;
using WelroTor.Lib.UI.Controls.PathsBox.Models;
using WelroTor.Lib.UI.Controls.Terminal;

namespace MetaTrader.Lib.UI.Controls.PathsBox
{
    public class MtPathsBoxViewModel : PathsBoxViewModel
    {
        private enum MtFoldersType
        {
            Roaming
        }

        public override void Init(List<ITerminalViewModel> excludeTerminals, bool isSettingMode = false)
        {
            // A new collection on each call, so results from a previous Init never linger.
            Collection = new ObservableCollection<TerminalPathModel>();

            // A path is kept when no listed terminal uses it. In setting mode, the selected
            // terminal's own path is also kept. Example: terminals A on folder X (selected) and B
            // on folder Y: in setting mode X stays and Y is dropped; otherwise both are dropped.
            MtFolderFind(MtFoldersType.Roaming)
                .Where(pathModel => excludeTerminals.All(terminalModel =>
                        terminalModel.ExpertData.MtPath != pathModel.Path ||
                        (isSettingMode &&
                         excludeTerminals.Find(t => t.IsSelected)?.ExpertData.MtPath == pathModel.Path)) &&
                    Directory.GetFiles(pathModel.Path, "terminal*.exe", SearchOption.TopDirectoryOnly).Length > 0)
                .OrderBy(x => x.Name)
                .ForEach(x => Collection.Add(x));
            
            // In setting mode, selects the entry matching the selected terminal's path, or null if
            // none matches. Otherwise it selects the first entry by name, or null when the list is
            // empty.
            SelectedItemProperty = isSettingMode
                ? Collection.FirstOrDefault(p =>
                    p.Path == excludeTerminals.Find(t => t.IsSelected)?.ExpertData.MtPath)
                : Collection.FirstOrDefault();
        }

        protected override TerminalPathModel GetTerminalPathModel(string path)
        {
            var model = base.GetTerminalPathModel(path);
            model.Is64Bit = Is64Bit(path);
            // When CheckIsMt5 is false, including when neither executable exists, the model is
            // marked Mt4Terminal.
            model.TradingPlatform = CheckIsMt5(path) ? TradingPlatform.Mt5Terminal : TradingPlatform.Mt4Terminal;
            return model;
        }

        private List<TerminalPathModel> MtFolderFind(MtFoldersType typeFolder)
        {
            if (typeFolder == MtFoldersType.Roaming)
            {
                return GetFoldersFromRoaming();
            }
            else
            {
                throw new ArgumentException("unknown type folders");
            }
        }

        private List<TerminalPathModel> GetFoldersFromRoaming()
        {
            var roamingFolder = Path.Combine(Const.GetPath[ConstPath.MetaQuote], "Terminal");
            // A missing Terminal folder yields an empty list, so Init shows nothing instead of
            // failing on GetDirectories.
            if (!Directory.Exists(roamingFolder))
            {
                return new List<TerminalPathModel>();
            }
            
            // Folders without a usable origin file map to null and are filtered out.
            return Directory.GetDirectories(roamingFolder)
                            .Select(GetMtPathsFromRoamingFolder)
                            .Where(mtPath => mtPath != null)
                            .ToList();
        }

        private TerminalPathModel GetMtPathsFromRoamingFolder(string directoryPath)
        {
            var originFiles = GetAllOriginFiles(directoryPath);
            if (originFiles.Count == 0)
            {
                return null;
            }
            // Only the first origin file found is used. The scanned folder comes before its
            // subfolders in the search order.
            var mtFolderPath = GetMtFolderPathFromOriginFile(originFiles.First());
            if (mtFolderPath == null)
            {
                return null;
            }

            return GetTerminalPathModel(mtFolderPath);
        }

        private List<string> GetAllOriginFiles(string directoryPath)
        {
            var originFiles = new List<string>();
            var paths = new List<string> { directoryPath };
            // Only one level of subfolders is searched.
            paths.AddRange(Directory.GetDirectories(directoryPath));
            foreach (var path in paths)
            {
                // Errors for one path are logged and that path skipped, so the remaining folders
                // are still checked.
                try
                {
                    var originFilePath = Path.Combine(path, Const.GetFile[ConstFile.Origin_TXT]);
                    if (File.Exists(originFilePath))
                    {
                        originFiles.Add(originFilePath);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(LoggerTag.MT_Utils, e, $"Error when GetAllOriginFiles directory path {path}");
                }
            }

            return originFiles;
        }

        private string GetMtFolderPathFromOriginFile(string originFilePath)
        {
            try
            {
                string path;
                using (var stream = new StreamReader(originFilePath))
                {
                    // Only the first line is read. An empty file gives null, which
                    // Directory.Exists rejects, so the method returns null.
                    path = stream.ReadLine();
                }

                return Directory.Exists(path) ? path : null;
            }
            catch (Exception e)
            {
                Logger.Error(LoggerTag.MT_Utils, e, $"Error when GetMtFolderPathFromOriginFile origin file path {originFilePath}");
                return null;
            }
        }

        public bool CheckIsMt5(string mtFolderPath)
        {
            var mtPath4 = Path.Combine(mtFolderPath, "terminal.exe");
            var mtPath5 = Path.Combine(mtFolderPath, "terminal64.exe");
            // terminal.exe wins when both executables exist. The result is MT5 only when the
            // chosen file's major version is 5.
            var mtPath = File.Exists(mtPath4) ? mtPath4 : File.Exists(mtPath5) ? mtPath5 : string.Empty;
            return !string.IsNullOrEmpty(mtPath) && FileVersionInfo.GetVersionInfo(mtPath).FileMajorPart == 5;
        }

        public static bool Is64Bit(string mtFolder)
        {
            var mtPath4 = Path.Combine(mtFolder, "terminal.exe");
            var mtPath5 = Path.Combine(mtFolder, "terminal64.exe");
            // True only when terminal64.exe exists without terminal.exe. A folder holding both
            // counts as 32-bit.
            return !File.Exists(mtPath4) && File.Exists(mtPath5);
        }
    }
}
