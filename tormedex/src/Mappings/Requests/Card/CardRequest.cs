/*
 * Abstract base for card search and delete conditions, adding person-id and card-number lists to
 * the shared search fields. Each entry is wrapped in its own object, so the JSON holds arrays like
 * [{"employeeNo": ...}] rather than bare strings.
 */
using Newtonsoft.Json;
using tormedex.src.Mappings.Generics;

namespace tormedex.src.Mappings.Requests.Card;

public abstract class CardRequest : SearchEntitiesJson
{
    /// <summary>
    /// Neither list is initialized, so both stay null until a caller assigns them.
    /// </summary>
    [JsonProperty("EmployeeNoList")]
    public List<PersonIdItem> PersonIdList { get; set; }
    
    [JsonProperty("CardNoList")]
    public List<CardListItem> CardList { get; set; }
    
    public class CardListItem
    {
        [JsonProperty("cardNo")]
        public string CardCode { get; set; }
    }
    
    public class PersonIdItem
    {
        [JsonProperty("employeeNo")]
        public string PersonId { get; set; }
    }
}
