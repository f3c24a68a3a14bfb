using Newtonsoft.Json;

namespace tormedex.src.Mappings.Generics
{
    /// <summary>
    /// Remote check settings of the device (/ISAPI/AccessControl/remoteCheckCfg).
    /// </summary>
    public class RemoteCheckSettings
    {
        #region Atributos
        [JsonProperty("RemoteCheckCfg")]
        public RemoteCheck? ConfigureRemoteCheck { get; set; }
        #endregion

        #region Classes
        public class RemoteCheck
        {
            [JsonProperty("userType")]
            public string? UserType { get; set; }

            [JsonProperty("passMode")]
            public string? Passmode { get; set; }

            /// <summary>
            /// Seconds the device waits for the remote validation answer.
            /// </summary>
            [JsonProperty("timeout")]
            public int AccessValidationTimeout { get; set; }
        }
        #endregion
    }
}
