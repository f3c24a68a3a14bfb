/*
 * Gives XmlSerializer the shape of a CaptureFingerPrint result: template text under fingerData,
 * the fingerNo, and an integer fingerPrintQuality. Any integer whose element is missing stays 0.
 */
using System.Xml.Serialization;

namespace tormedex.src.Mappings.Responses.Fingerprint
{
    [XmlRoot("CaptureFingerPrint")]
    public class AddFingerprintRemotelyResponse
    {
        #region Atributos
        [XmlElement("fingerData")]
        public string FingerprintTemplate { get; set; }

        [XmlElement("fingerNo")]
        public int FingerprintId { get; set; }

        [XmlElement("fingerPrintQuality")]
        public int FingerprintQuality { get; set; }
        #endregion
    }
}
