/*
 * Builds an XML body with root Time holding timeMode and localTime strings. XmlSerializer writes
 * each one as given and omits any left null.
 */
using System.Xml.Serialization;

namespace tormedex.src.Mappings.Requests
{
    [XmlRoot("Time")]
    public class UpdateDateTimeRequest
    {
        #region Atributos
        [XmlElement("timeMode")]
        public string TimeMode { get; set; }

        [XmlElement("localTime")]
        public string DateTimeSet { get; set; }
        #endregion
    }
}
