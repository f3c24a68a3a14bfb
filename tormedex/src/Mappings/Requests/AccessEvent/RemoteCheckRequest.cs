/*
 * Builds a JSON body under "RemoteCheck" that answers one event, found by its serial number, with
 * a result and a message.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Requests.AccessEvent;

public class RemoteCheckRequest
{
    [JsonProperty("RemoteCheck")]
    public AccessValidation AccessEvent { get; set; }
    
    public class AccessValidation
    {
        [JsonProperty("serialNo")] 
        public int EventId { get; set; }
        
        /// <summary>
        /// This is a string rather than a bool, so its text is sent as given.
        /// </summary>
        [JsonProperty("checkResult")] 
        public string AccessSuccess { get; set; }
        
        [JsonProperty("info")] 
        public string Message { get; set; }
    }
}
