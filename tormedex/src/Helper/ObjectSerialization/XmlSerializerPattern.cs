/*
 * Serializes objects to UTF-8 XML request content and strips declarations and namespace attributes
 * from XML text.
 */
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace tormedex.src.Helper.ObjectSerialization;

public class XmlSerializerPattern : ISerializer
{
    public StringContent Serialize(object obj)
    {
        var serializer = new XmlSerializer(obj.GetType());

        using (var writer = new UTF8StringWriter())
        {
            serializer.Serialize(writer, obj);
            return new StringContent(writer.ToString(), Encoding.UTF8, "application/xml");
        }
    }

    public static string RemoveNamespaces(string xmlResponse)
    {
        string patternDeclaration = @"<\?xml.*?\?>";
        xmlResponse = Regex.Replace(xmlResponse, patternDeclaration, string.Empty);

        // Removes version and unprefixed xmlns attributes, with the whitespace before them, on any
        // element; prefixed forms such as xmlns:xsi do not match.
        string patternNamespace = @"\s(version|xmlns)=""[^""]*""";
        xmlResponse = Regex.Replace(xmlResponse, patternNamespace, string.Empty);

        return xmlResponse;
    }

    /// <summary>
    /// StringWriter reports UTF-16 by default and XmlSerializer copies that into the XML
    /// declaration; reporting UTF-8 keeps the declaration in line with the content.
    /// </summary>
    private class UTF8StringWriter : StringWriter
    {
        public override Encoding Encoding => Encoding.UTF8;
    }
}
