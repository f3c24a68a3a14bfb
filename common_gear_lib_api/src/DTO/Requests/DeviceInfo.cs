using Newtonsoft.Json;

namespace common_gear_lib_api.src.DTO.Requests;

// -> Atualiza as informações de relógio de ponto
// -> Atualiza a versão do firmware e modelo do dispositivo
public class DeviceInfo
{
    /// <summary>
    /// Must match the device id used when polling commands, otherwise the server updates another
    /// clock.
    /// </summary>
    [JsonProperty("codRelogio")] public int DeviceId { get; set; } // -> Código do relógio no sistema de origem

    [JsonProperty("hikInfoModelo")] public string? ModelAndFirmware { get; set; } // -> Informa o modelo e versão do firmware do relógio separados por "/". Ex: VANTAGE-V/140327

    /// <summary>
    /// Sent as text, not bool, so the value reaches the server exactly as read from the device.
    /// </summary>
    [JsonProperty("hikSalvaImgCadastro")] public string? DeviceSaveRegistrationImage { get; set; }
}
