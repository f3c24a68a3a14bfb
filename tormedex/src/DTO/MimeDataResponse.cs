/*
 * Pairs a content type with a stream of response data.
 */
using System.IO;

namespace tormedex.src.DTO
{
    public class MimeDataResponse
    {
        public string ContentType { get; set; }
        public Stream Stream { get; set; }
    }
}
