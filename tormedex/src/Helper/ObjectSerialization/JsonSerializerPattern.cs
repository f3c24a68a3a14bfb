/*
 * Serializes any object to indented JSON with Newtonsoft, leaving out null-valued members, and
 * sets the content type to application/json in place of StringContent's default text/plain.
 * DefaultContractResolver keeps member names as declared or as given by JsonProperty.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Net.Http.Headers;

namespace tormedex.src.Helper.ObjectSerialization;

public class JsonSerializerPattern : ISerializer
{
    public StringContent Serialize(object obj)
    {
        var settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ContractResolver = new DefaultContractResolver(),
            Formatting = Formatting.Indented
        };

        return new StringContent(
            JsonConvert.SerializeObject(obj, settings))
        {
            Headers = { ContentType = new MediaTypeHeaderValue("application/json") }
        };
    }
}
