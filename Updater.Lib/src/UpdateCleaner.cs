/*
 * Deletes the temporary updater executable that InstallUpdate created, if present; when the file
 * is absent, nothing happens.
 */
using System.IO;
using Common.Constants;

namespace Updater.Lib
{
    public static class UpdateCleaner
    {
        #region Methods

        public static void Clear()
        {
            var readyFile = Path.Combine(Const.AppPath, Const.GetFile[ConstFile.Updater_TMP_EXE]);
            if (File.Exists(readyFile)) File.Delete(readyFile);
        }
        #endregion Methods
    }
}
