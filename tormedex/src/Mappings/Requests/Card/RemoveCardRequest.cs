/*
 * Builds the card delete body under "CardInfoDelCond". It starts with an empty condition, so
 * callers can fill it in without creating one.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Requests.Card;

public class RemoveCardRequest
{
    [JsonProperty("CardInfoDelCond")]
    public DeleteCardDetail DeleteCard { get; set; } = new();
    
    public class DeleteCardDetail : CardRequest;
}
