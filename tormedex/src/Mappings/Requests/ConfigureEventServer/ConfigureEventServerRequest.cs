/*
 * Builds the XML body that configures HTTP event notification hosts, with root element
 * HttpHostNotificationList. Each host carries an id, a URL, its protocol and format types, an
 * address, a port and an authentication method, each written as a child element.
 */
using System.Xml.Serialization;

namespace tormedex.src.Mappings.Requests.ConfigureEventServer;

[XmlRoot("HttpHostNotificationList")]
public class ConfigureEventServerRequest
{
    /// <summary>
    /// XmlElement on a list writes each item as a repeated HttpHostNotification element directly
    /// under the root, with no extra wrapper element.
    /// </summary>
    [XmlElement("HttpHostNotification")]
    public List<HttpHostNotification> Notifications { get; set; }
    
    public class HttpHostNotification
    {
        [XmlElement("id")]
        public int Id { get; set; }
        
        [XmlElement("url")]
        public string Url { get; set; }
        
        [XmlElement("protocolType")]
        public string ProtocolType { get; set; }
        
        [XmlElement("parameterFormatType")]
        public string ParameterFormatType { get; set; }
        
        [XmlElement("addressingFormatType")]
        public string AddressingFormatType { get; set; }
        
        [XmlElement("ipAddress")]
        public string IpAddress { get; set; }
        
        /// <summary>
        /// Id and Port are ints, so they are written as 0 when left unset.
        /// </summary>
        [XmlElement("portNo")]
        public int Port { get; set; }
        
        [XmlElement("httpAuthenticationMethod")]
        public string HttpAuthenticationMethod { get; set; }
    }
}
