/*
 * Builds the XML body CaptureFaceDataCond that XmlSerializer writes, with a captureInfrared flag
 * and a dataType element.
 */
using System.Xml.Serialization;

namespace tormedex.src.Mappings.Requests.Face
{
    [XmlRoot("CaptureFaceDataCond")]
    public class AddFaceRemotelyRequest
    {
        #region Atributos
        [XmlElement("captureInfrared")]
        public bool CaptureInfrared { get; set; }

        /// <summary>
        /// Starts as binary, so the element is always written unless the caller assigns null, which
        /// XmlSerializer omits.
        /// </summary>
        [XmlElement("dataType")]
        public string DataType { get; set; } = "binary";
        #endregion
    }
}
