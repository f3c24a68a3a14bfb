/*
 * Extends UserData with a UserInfo JSON key and two members kept out of JSON: a flag for an
 * existing person and a map of card numbers to CardType values.
 */
using tormedex.src.Enumerators;
using tormedex.src.Mappings.Generics;
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Requests.User
{
    public class AddPersonRequest : UserData
    {
        #region Atributos
        [JsonProperty("UserInfo")]
        public new GetPersonDetail GetPerson { get; set; }

        [JsonIgnore]
        public bool IsExistingPerson { get; set; }

        /// <summary>
        /// JsonIgnore keeps the map out of the JSON body; it stays null unless code assigns it.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, CardType> CardList { get; set; }
        #endregion
    }
}
