/*
 * Carries an update server's answer: the offered version, its description and its priority.
 */
using Common.Primitives.Enums;

namespace Updater.Lib
{
    public class NewVersionInfo
    {
        #region Properties
        public FileVersion Version { get; set; }

        public string Description { get; set; }

        public UpdatePriority Priority { get; set; }
        #endregion Properties
    }
}
