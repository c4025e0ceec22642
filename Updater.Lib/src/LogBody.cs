/*
 * Defines a Json.NET payload that bundles a user's contact details, their message, two archives
 * and a scheme configuration.
 */
using Newtonsoft.Json;

namespace Updater.Lib
{
    public class LogBody
    {
        #region Properties

        /// <summary>
        /// Required.Always makes Json.NET throw on serializing or deserializing if any property is
        /// missing or null. The byte arrays are written as base64 strings.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string Email { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string Subject { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string Name { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string UserMessage { get; set; }

        [JsonProperty(Required = Required.Always)]
        public byte[] AppLogArchive { get; set; }

        [JsonProperty(Required = Required.Always)]
        public byte[] AppConfigArchive { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string SchemeConfig { get; set; }
        #endregion Properties
    }
}
