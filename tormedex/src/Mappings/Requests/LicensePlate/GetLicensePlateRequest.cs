/*
 * Builds an XML search body with root LPListAuditSearchDescription, adding a LicensePlate element
 * to the fields inherited from SearchEntitiesXml.
 */
using tormedex.src.Mappings.Generics;
using System.Xml.Serialization;

namespace tormedex.src.Mappings.Requests.LicensePlate
{
    [XmlRoot(ElementName = "LPListAuditSearchDescription")]
    public class GetLicensePlateRequest : SearchEntitiesXml
    {
        #region Atributos
        /// <summary>
        /// Has no XmlElement attribute, so the element takes the name LicensePlate; a null value
        /// omits it.
        /// </summary>
        public string LicensePlate { get; set; }
        #endregion
    }
}
