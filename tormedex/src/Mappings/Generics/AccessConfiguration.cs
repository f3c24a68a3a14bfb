using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace tormedex.src.Mappings.Generics
{
    /// <summary>
    /// Access-control settings of the device (/ISAPI/AccessControl/AcsCfg), read and written back
    /// whole: keys not mapped here are kept and sent back as they came.
    /// </summary>
    public class AccessConfiguration
    {
        #region Atributos
        [JsonProperty("AcsCfg")]
        public AccessConfigurationItem? AccessConfig { get; set; }
        #endregion

        #region Classes
        public class AccessConfigurationItem
        {
            [JsonProperty("saveFacePic", NullValueHandling = NullValueHandling.Ignore)]
            public bool? SaveRegistrationImage { get; set; }

            [JsonProperty("remoteCheckDoorEnabled")]
            public bool RemoteCheckEnabled { get; set; }

            [JsonExtensionData]
            public IDictionary<string, JToken>? OtherSettings { get; set; }
        }
        #endregion
    }
}
