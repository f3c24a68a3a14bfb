/*
 * Holds the fields shared by device types, read from JSON through fixed keys. The last three
 * properties are JsonIgnore, so they never come from or go to JSON and must be filled in by code
 * after deserialization.
 */
using Newtonsoft.Json;

using common_gear_lib_api.src.Enumerators;
using common_gear_lib_api.src.DTO.Responses;

namespace common_gear_lib_api.src.DTO;

public abstract class DeviceCommon
{
    [JsonProperty("codRelogio")]
    public int Id { get; set; }

    [JsonProperty("codServidor")]
    public int ServerId { get; set; }

    [JsonProperty("codSetorAcesso")]
    public int? AccessSector { get; set; }

    [JsonProperty("descr")]
    public string? Description { get; set; }

    [JsonProperty("fusoHorario")]
    public int? Timezone { get; set; }

    [JsonProperty("tipoRelogio")]
    public string? DeviceType { get; set; }

    [JsonProperty("tiposFuncoes")]
    public List<FunctionsType>? FunctionTypeList { get; set; }

    /// <summary>
    /// Typed counterpart of the DeviceType string; since JSON skips it, it stays at
    /// default(DeviceType) until code sets it.
    /// </summary>
    [JsonIgnore]
    public DeviceType DeviceTypeEnum { get; set; }

    [JsonIgnore]
    public ConnectionDeviceStatus? ConnectionStatus { get; set; }

    [JsonIgnore]
    public DeviceDetails? DeviceDetails { get; set; }
}
