/*
 * Plate and tag pair read from the vehicle endpoint; Id and both delete flags are JsonIgnore, so
 * only code sets them.
 */
using Newtonsoft.Json;

namespace telnodor.src.DTO.Responses;

public class LicensePlateApi
{
    [JsonProperty("placa")] public string LicensePlate { get; set; }
    [JsonProperty("tag")] public string Tag { get; set; }

    [JsonIgnore] public string? Id { get; set; }
    [JsonIgnore] public bool DeleteFromDevice { get; set; }
    [JsonIgnore] public bool DeleteAll { get; set; }
}
