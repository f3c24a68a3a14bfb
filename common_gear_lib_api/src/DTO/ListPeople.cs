/*
 * Groups a list of people under one device identifier for JSON exchange.
 */
using Newtonsoft.Json;

namespace common_gear_lib_api.src.DTO;

public class ListPeople
{
    [JsonProperty("codRelogio")]
    public int DeviceId { get; set; }

    [JsonProperty("pessoas")]
    public List<People>? People { get; set; }
}
