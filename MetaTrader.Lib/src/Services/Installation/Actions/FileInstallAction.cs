/*
 * Copies one MtFile to a fixed destination path as an install step, creating the destination
 * folder first and overwriting any existing file; the terminal must restart afterwards.
 */
using System.IO;
using Common.Logger;
using WelroTor.Lib;
using MetaTrader.Lib.Services.Installation.Models;

namespace MetaTrader.Lib.Services.Installation.Actions
{
    public class FileInstallAction : IInstallAction
    {
        public bool ShouldRestartTerminal => true;

        private readonly string _destinationFilePath;
        private readonly MtFile _mtFile;

        public FileInstallAction(MtFile mtFile, string destinationFilePath)
        {
            _mtFile = mtFile;
            _destinationFilePath = destinationFilePath;
        }

        public void PerformAction()
        {
            string destinationFolder = new FileInfo(_destinationFilePath).DirectoryName;
            Utils.CreateDirIfNotExist(destinationFolder);

            Logger.Info(LoggerTag.MT_Installation, 
                $"Try to copy file {_mtFile.SourceFilePath} to the terminal folder {destinationFolder}");
            // Only IOException is logged and swallowed, so such a failed copy does not stop the
            // install. Other exceptions, such as access denied, propagate to the caller.
            try {
                File.Copy(_mtFile.SourceFilePath, _destinationFilePath, overwrite: true);
            } catch (IOException ex) {
                Logger.Error(LoggerTag.MT_Installation, ex,
                    $"Unsuccessful file copying, source file path: {_mtFile.SourceFilePath} destination file path: {_destinationFilePath}");
            }
        }
    }
}
