/*
 * Makes sure a terminal's services config lists a named service with enabled=1, as an install step
 * that needs a terminal restart. PerformAction looks in the config folder under the data folder.
 * When the file already mentions the service path, it re-enables the existing entry in place;
 * otherwise it appends a new entry, creating the folder and the file when they are absent. A blank
 * data folder makes the action do nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Common.Constants;
using WelroTor.Lib;

namespace MetaTrader.Lib.Services.Installation.Actions
{
    public class ServiceEnableAction : IInstallAction
    {
        public bool ShouldRestartTerminal => true;

        private readonly string _dataFolder;
        private readonly string _serviceName;
        private readonly string _servicePathName;

        public ServiceEnableAction(string dataFolder, string serviceName, string servicePathName)
        {
            _dataFolder = dataFolder;
            _serviceName = serviceName;
            _servicePathName = servicePathName;
        }

        public void PerformAction()
        {
            if (string.IsNullOrWhiteSpace(_dataFolder)) return;
            var configFolder = Path.Combine(_dataFolder, "config");
            var serviceInitPath = Path.Combine(configFolder, Const.GetFile[ConstFile.Services_INI]);

            if (File.Exists(serviceInitPath))
            {
                var lines = File.ReadAllLines(serviceInitPath);
                // Detection looks for the path name anywhere in any line, while EnableService
                // matches a block by its exact name= line. So an entry found here under a
                // different name is written back unchanged.
                if (lines.Any(x => x.Contains(_servicePathName)))
                {
                    EnableService(serviceInitPath, _serviceName);
                    return;
                }
                WriteServiceFile(serviceInitPath, _serviceName, _servicePathName);
                return;
            }

            if (!Directory.Exists(configFolder))
            {
                Directory.CreateDirectory(configFolder);
            }

            WriteServiceFile(serviceInitPath, _serviceName, _servicePathName);
        }

        /// <summary>
        /// Rebuilds the file line by line. After a &lt;service&gt; line whose next line is exactly
        /// name=serviceName, it copies through to &lt;/service&gt;, turning each enabled=0 line
        /// into enabled=1. All other lines are kept as they are.
        /// </summary>
        private void EnableService(string configPath, string serviceName)
        {
            var sb = new StringBuilder();
            var lines = File.ReadAllLines(configPath);
            for (var i = 0; i < lines.Length; i++)
            {
                sb.AppendLine(lines[i]);
                if (lines[i].Trim().Equals("<service>") && lines[i + 1].Trim().Equals("name=" + serviceName))
                {
                    while ((i += 1) < lines.Length)
                    {
                        sb.AppendLine(lines[i].Trim().Equals("enabled=0") ? "enabled=1" : lines[i]);
                        if (lines[i].Trim().Contains("</service>"))
                        {
                            break;
                        }
                    }
                }
            }
            Extensions.TryAction(() =>
            {
                File.WriteAllText(configPath, sb.ToString());
            },string.Empty, nameof(EnableService));
        }

        /// <summary>
        /// Keeps the existing lines and appends a block that starts on a fresh line. For example,
        /// for name X and path Y it adds &lt;service&gt;, name=X, path=Services&lt;separator&gt;Y,
        /// expertmode=5, enabled=1, an empty &lt;inputs&gt; section and &lt;/service&gt;.
        /// </summary>
        private void WriteServiceFile(string configPath, string serviceName, string servicePathName)
        {
            var contentToWrite = File.Exists(configPath) ? string.Join(Env.NL, File.ReadAllLines(configPath)) : string.Empty;
            string nl = Env.NL;
            contentToWrite += $"{nl}<service>{nl}" +
                              $"name={serviceName}{nl}" +
                              $"path=Services{Env.SEP}{servicePathName}{nl}" +
                              $"expertmode=5{nl}" +
                              $"enabled=1{nl}" +
                              $"<inputs>{nl}</inputs>{nl}" +
                              $"</service>{nl}";
            
	        Extensions.TryAction(() =>
	        {
		        File.WriteAllText(configPath, contentToWrite);
	        },string.Empty, nameof(WriteServiceFile));
        }
    }
}
