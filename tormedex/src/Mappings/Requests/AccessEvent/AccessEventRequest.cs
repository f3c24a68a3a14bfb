/*
 * Builds the JSON body for an access-event search, with the filter placed under "AcsEventCond".
 * The inner class takes the shared search fields from SearchEntitiesJson and adds event type
 * codes, a time range and a person id.
 */
using Newtonsoft.Json;
using tormedex.src.Mappings.Generics;

namespace tormedex.src.Mappings.Requests.AccessEvent;

public class AccessEventRequest
{
    [JsonProperty("AcsEventCond")] 
    public AccessEvent GetAccessEvent { get; set; }
    
    public class AccessEvent : SearchEntitiesJson
    {
        [JsonProperty("major")] 
        public int MajorEventType { get; set; }
        
        [JsonProperty("minor")] 
        public int MinorEventType { get; set; }
        
        /// <summary>
        /// The start and end times are plain strings, so their format is whatever the caller
        /// supplies.
        /// </summary>
        [JsonProperty("startTime")] 
        public string StartDateFilter { get; set; }

        [JsonProperty("endTime")] 
        public string EndDateFilter { get; set; }
        
        [JsonProperty("employeeNoString")] 
        public string PersonId { get; set; }
    }
}
