/*
 * Connection credentials and behavior settings of a device, extending DeviceCommon. The
 * JsonProperty attributes give the JSON keys that Newtonsoft.Json reads and writes for each value,
 * and every setting is kept as a string.
 */
using Newtonsoft.Json;
using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.Enumerators;

namespace tormedex.src.DTO
{
    public class Device : DeviceCommon
    {
        [JsonProperty("hikEndIp")]
        public string IPAddress { get; set; }
        [JsonProperty("hikPortaIp")]
        public string Port { get; set; }
        [JsonProperty("hikLogin")]
        public string Login { get; set; }
        [JsonProperty("hikSenha")]
        public string Password { get; set; }
        [JsonProperty("hikInfoModelo")]
        public string DeviceModelInfo { get; set; }
        [JsonProperty("hikModoOperacao")]
        public string OperationMode { get; set; }
        /// <summary>
        /// Both capability flags keep "S" when the JSON leaves them out, because Newtonsoft.Json
        /// assigns only the keys it finds.
        /// </summary>
        [JsonProperty("hikPermiteCadastroFace")]
        public string CanHandleFacialCommands { get; set; } = "S";
        [JsonProperty("hikPermiteCadastroDigital")]
        public string CanHandleFingerprintCommands { get; set; } = "S";
        [JsonProperty("hikSalvaImgCadastro")]
        public string SaveImageRegister { get; set; }
        [JsonProperty("hikSentidoAcesso")]
        public string AccessDirection { get; set; }
        [JsonProperty("hikTipoFuncaoPadrao")]
        public string DefaultFunctionType { get; set; }
        [JsonProperty("hikValidacaoRemota")]
        public string RemoteValidation { get; set; }
        /// <summary>
        /// These two properties are left out of JSON in both directions and are null or default
        /// until code sets them.
        /// </summary>
        [JsonIgnore]
        public DeviceOperationType DeviceOperationMode { get; set; }
        [JsonIgnore]
        public DeviceHikvisionCapabilities Capabilities { get; set; }
    }
}
