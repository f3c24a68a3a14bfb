/*
 * Carries one device command in JSON, with Newtonsoft mapping each property to a fixed key. Dates
 * stay as raw strings, so any parsing is left to the caller.
 */
using Newtonsoft.Json;

using common_gear_lib_api.src.Enumerators;

namespace common_gear_lib_api.src.DTO;

public class Command
{
    [JsonProperty("id")]
    public long Id { get; set; }

    [JsonProperty("codComando")]
    public int DeviceCommandType { get; set; }

    [JsonProperty("statusEnvio")]
    public CommandStatus Status { get; set; }

    [JsonProperty("parametro")]
    public string? Parameter { get; set; }

    [JsonProperty("descrErro")]
    public string? ErrorDescription { get; set; }

    [JsonProperty("dataStatus")]
    public string? StatusDate { get; set; }

    [JsonProperty("dataInclusao")]
    public string? InclusionDate { get; set; }

    /// <summary>
    /// Nullable, so a payload without this key leaves it null rather than zero.
    /// </summary>
    [JsonProperty("codRelogio")]
    public int? DeviceId { get; set; }

    [JsonProperty("descrRetorno")]
    public string? ReturnDescription { get; set; }

}
