/*
 * Builds the XML body CaptureFingerPrintCond with a single fingerNo element taken from
 * FingerprintId; an unset value is written as 0.
 */
using System.Xml.Serialization;

namespace tormedex.src.Mappings.Requests.Fingerprint
{
    [XmlRoot("CaptureFingerPrintCond")]
    public class AddFingerprintRemotelyRequest
    {
        #region Atributos
        [XmlElement("fingerNo")]
        public int FingerprintId { get; set; }
        #endregion
    }
}
