/*
 * Builds a JSON body that wraps a RemovePerson under UserInfoDelCond. RemovePerson adds nothing,
 * so it writes exactly the keys of PersonRequest.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Requests.User
{
    public class RemovePersonRequest
    {
        #region Atributos
        [JsonProperty("UserInfoDelCond")]
        public RemovePerson RemovePersonInfo { get; set; }
        #endregion

        #region Classes
        public class RemovePerson : PersonRequest 
        {
            
        }
        #endregion
    }
}
