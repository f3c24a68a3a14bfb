/*
 * Gives XmlSerializer the shape of a userCheck document: statusValue, statusString and three
 * boolean flags. It reads the same root as LPRLoginResponse and adds the flags, each of which is
 * false when its element is missing.
 */
using System.Xml.Serialization;

namespace tormedex.src.Mappings.Responses
{
    [XmlRoot("userCheck")]
    public class LoginResponse
    {
        #region Atributos
        [XmlElement("statusValue")]
        public int StatusCode { get; set; }

        [XmlElement("statusString")]
        public string Status { get; set; }

        [XmlElement("isDefaultPassword")]
        public bool IsDefaultPassword { get; set; }

        [XmlElement("isRiskPassword")]
        public bool IsRiskPassword { get; set; }

        [XmlElement("isActivated")]
        public bool IsActivated { get; set; }
        #endregion
    }
}
