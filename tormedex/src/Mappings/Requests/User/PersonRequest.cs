/*
 * Serves as the base search body. It adds an EmployeeNoList, an array of objects each holding one
 * employeeNo, to the SearchEntitiesJson fields. The get-person and remove-person bodies derive
 * from it.
 */
using tormedex.src.Mappings.Generics;
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Requests.User
{
    public class PersonRequest : SearchEntitiesJson
    {
        #region Atributos
        [JsonProperty("EmployeeNoList")]
        public List<PersonIdItem> PersonIdList { get; set; }
        #endregion

        #region Classes
        public class PersonIdItem
        {
            [JsonProperty("employeeNo")]
            public string PersonId { get; set; }
        }
        #endregion
    }
}
