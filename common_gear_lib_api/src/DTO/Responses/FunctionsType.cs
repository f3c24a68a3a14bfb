/*
 * Pairs a function type code with its description, both read as strings from JSON.
 */
using Newtonsoft.Json;

namespace common_gear_lib_api.src.DTO.Responses;
public class FunctionsType
{
    [JsonProperty("tipoFuncao")]
    public string? FunctionType { get; set; }

    [JsonProperty("descrFuncao")]
    public string? FunctionDescription { get; set; }
}
