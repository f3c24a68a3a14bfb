/*
 * Gives XmlSerializer the shape of a userCheck document, keeping only the integer statusValue and
 * statusString; other elements are ignored.
 */
using System.Xml.Serialization;

namespace tormedex.src.Mappings.Responses.IDS2CD7A46G0PIZHS
{
    [XmlRoot("userCheck")]
    public class LPRLoginResponse
    {
        #region Atributos
        [XmlElement("statusValue")]
        public int StatusCode { get; set; }

        [XmlElement("statusString")]
        public string Status { get; set; }
        #endregion
    }
}
