/*
 * Builds the card search body under "CardInfoSearchCond". It starts with an empty condition, so
 * callers can set its fields directly.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Requests.Card;

public class GetCardRequest
{
    [JsonProperty("CardInfoSearchCond")]
    public GetCardDetail GetCard { get; set; } = new();
    
    public class GetCardDetail : CardRequest;
}
