/*
 * Reads the running entry assembly's file version and requests the update-check endpoint with that
 * version in the URL. It deserializes the reply into NewVersionInfo and returns it only when
 * IsNewer reports it ahead of the running version; otherwise it returns null.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Common.Constants;
using Newtonsoft.Json;
using RestSharp;

namespace Updater.Lib
{
    public class UpdateChecker
    {
        #region Methods

        public static async Task<NewVersionInfo> CheckAsync()
        {
            var info = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
            var version = $"{info.FileMajorPart}.{info.FileMinorPart}.{info.FileBuildPart}.{info.FilePrivatePart}";
            var client = new RestClient($"{Const.GetLink[ConstLink.ApiUpdateCheck]}/{version}");
            var request = new RestRequest(string.Empty);
            var response = await client.ExecuteAsync(request);
            // Any status other than 200, or a reply without content, means no update is offered.
            if (response.StatusCode != HttpStatusCode.OK || response.Content == null) return null;
            var file = JsonConvert.DeserializeObject<NewVersionInfo>(response.Content);
            return file != null && file.Version.IsNewer(info) ? file : null;
        }
        #endregion Methods
    }
}
