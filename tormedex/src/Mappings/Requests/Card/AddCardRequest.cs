/*
 * Builds a JSON body under "CardInfo" that links a card number and card type to a person id and
 * carries a delete flag. ShouldDeleteCard defaults to false, so it serializes as false when it is
 * never set.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Requests.Card;

public class AddCardRequest
{
    [JsonProperty("CardInfo")]
    public PutCardDetail PutCard { get; set; }
    
    public class PutCardDetail
    {
        [JsonProperty("employeeNo")]
        public string PersonId { get; set; }

        [JsonProperty("cardNo")]
        public string CardCode { get; set; }
        
        [JsonProperty("deleteCard")]
        public bool ShouldDeleteCard { get; set; }
        
        [JsonProperty("cardType")]
        public string CardType { get; set; }
    }
}
