/*
 * Builds a JSON search body that places a GetPersonDetail, made of the shared search fields plus
 * an EmployeeNoList, under UserInfoSearchCond.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Requests.User
{
    public class GetPersonRequest
    {
        #region Atributos
        [JsonProperty("UserInfoSearchCond")]
        public GetPersonDetail GetPerson { get; set; }
        #endregion

        #region Classes
        public class GetPersonDetail : PersonRequest
        {
            /// <summary>
            /// Redeclares the base list with the same type and the same JSON key; PersonIdItem here
            /// is the type nested in PersonRequest.
            /// </summary>
            [JsonProperty("EmployeeNoList")]
            public new List<PersonIdItem> PersonIdList { get; set; }
        }
        #endregion
    }
}
