/*
 * Maps a group's time-range response: seven lists keyed faixa1 to faixa7, each filled with
 * instances of its own class, Range1 to Range7, which all hold the same start and end strings.
 */
using Newtonsoft.Json;

namespace telnodor.src.DTO.Responses;

public class TimeRangeApiResponse
{
    [JsonProperty("codGrupo")] public int GroupId { get; set; }
    /// <summary>
    /// A list whose key is absent from the JSON stays null rather than empty, so code that iterates
    /// any of the seven lists without a null check throws.
    /// </summary>
    [JsonProperty("faixa1")] public List<Range1> Range1 { get; set; }
    [JsonProperty("faixa2")] public List<Range2> Range2 { get; set; }
    [JsonProperty("faixa3")] public List<Range3> Range3 { get; set; }
    [JsonProperty("faixa4")] public List<Range4> Range4 { get; set; }
    [JsonProperty("faixa5")] public List<Range5> Range5 { get; set; }
    [JsonProperty("faixa6")] public List<Range6> Range6 { get; set; }
    [JsonProperty("faixa7")] public List<Range7> Range7 { get; set; }
}
public class Range1
{
    /// <summary>
    /// Start and End keep the raw JSON strings; nothing here parses them into times or compares
    /// them, so that is left to the code that reads them.
    /// </summary>
    [JsonProperty("fim")] public string End { get; set; }
    [JsonProperty("inicio")] public string Start { get; set; }
}
public class Range2
{
    [JsonProperty("fim")] public string End { get; set; }
    [JsonProperty("inicio")] public string Start { get; set; }
}
public class Range3
{
    [JsonProperty("fim")] public string End { get; set; }
    [JsonProperty("inicio")] public string Start { get; set; }
}
public class Range4
{
    [JsonProperty("fim")] public string End { get; set; }
    [JsonProperty("inicio")] public string Start { get; set; }
}
public class Range5
{
    [JsonProperty("fim")] public string End { get; set; }
    [JsonProperty("inicio")] public string Start { get; set; }
}
public class Range6
{
    [JsonProperty("fim")] public string End { get; set; }
    [JsonProperty("inicio")] public string Start { get; set; }
}
public class Range7
{
    [JsonProperty("fim")] public string End { get; set; }
    [JsonProperty("inicio")] public string Start { get; set; }
}
