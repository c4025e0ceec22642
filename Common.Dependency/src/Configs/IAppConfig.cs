/*
 * Application settings for language, registration name and email, last schema load path, build
 * version and two don't-show flags, with an activation check and file save and load.
 */
using Common.Primitives.Enums;

namespace Common.Dependency.Configs
{
    public interface IAppConfig
    {
        Language Language { get; set; }

        string RegistrationName { get; set; }

        string RegistrationEmail { get; set; }

        string LastSchemaLoadPath { get; set; }

        string BuildVersion { get; set; }

        bool DontShowUpdate { get; set; }

        bool DontShowSendLogsRestartInfoBox { get; set; }

        bool IsAppActivated();

        /// <summary>
        /// Both Serialize and Deserialize default the path to null, so the file used then is chosen
        /// by the implementation.
        /// </summary>
        void Serialize(string filePath = null);

        void Deserialize(string filePath = null);
    }
}
