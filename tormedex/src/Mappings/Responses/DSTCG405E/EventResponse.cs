/*
 * Gives Json.NET the shape of a vehicle event: ipAddress and dateTime at the top, then
 * VehicleMatchResult with a list type and a PlateInfo holding plate text, plate type and plate
 * colour.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace tormedex.src.Mappings.Responses.DSTCG405E
{
    public class VehicleAccessEventResponse
    {
        /// <summary>
        /// JsonIgnore keeps this out of both reading and writing, so after deserialization it is
        /// null until code sets it.
        /// </summary>
        [JsonIgnore]
        public string EventPicturesPath { get; set; }

        [JsonProperty("ipAddress")]
        public string IPAddress { get; set; }

        /// <summary>
        /// Kept as the raw string, so no date parsing happens while reading.
        /// </summary>
        [JsonProperty("dateTime")]
        public string AccessDateTime { get; set; }

        [JsonProperty("VehicleMatchResult")]
        public VehicleDetails Vehicle { get; set; }
    }

    public class VehicleDetails
    {
        [JsonProperty("listType")]
        public string ListType { get; set; }

        [JsonProperty("PlateInfo")]
        public LicensePlateInfo LicensePlateDetails { get; set; }
    }

    public class LicensePlateInfo
    {
        [JsonProperty("plate")]
        public string LicensePlate { get; set; }

        [JsonProperty("plateType")]
        public string LicensePlateType { get; set; }

        [JsonProperty("plateColor")]
        public string LicensePlateColor { get; set; }
    }
}
