/*
 * Gives XmlSerializer the shape of a CaptureFaceData result holding only an integer
 * captureProgress. A missing element leaves 0, and non-numeric text makes Deserialize throw.
 */
using System.Xml.Serialization;

namespace tormedex.src.Mappings.Responses.Face
{
    [XmlRoot("CaptureFaceData")]
    public class AddFaceRemotelyResponse
    {
        #region Atributos
        [XmlElement("captureProgress")]
        public int CaptureProgress { get; set; }
        #endregion
    }
}
