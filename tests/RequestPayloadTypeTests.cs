using tormedex.src.Utils;
using Xunit;

namespace tests;

public class RequestPayloadTypeTests
{
    // A 1x1 PNG, written byte by byte: signature, IHDR, IDAT (zlib of one grey pixel) and IEND.
    private const string OnePixelPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgAAAAAgABSK+kcQAAAABJRU5ErkJggg==";

    [Fact]
    public void Payloads_are_recognised_as_image_xml_or_json()
    {
        Assert.True(RequestPayloadType.IsImage(new MemoryStream(Convert.FromBase64String(OnePixelPng))));
        Assert.False(RequestPayloadType.IsImage(new MemoryStream(new byte[] { 1, 2, 3 })));

        Assert.True(RequestPayloadType.IsXml("<ResponseStatus><statusCode>1</statusCode></ResponseStatus>"));
        Assert.False(RequestPayloadType.IsXml("{\"statusCode\":1}"));
        Assert.True(RequestPayloadType.IsJson("{\"statusCode\":1}"));
        Assert.False(RequestPayloadType.IsJson("<ResponseStatus/>"));
    }
}
