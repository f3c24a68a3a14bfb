/*
 * Gives XmlSerializer the shape of an LPListAuditSearchResult whose counts sit directly under the
 * root. XmlArray with XmlArrayItem expects the plate entries as LicensePlateInfo elements inside a
 * LicensePlateInfoList wrapper. The three time fields are DateTime, so their text must parse as
 * date and time or Deserialize throws.
 */
using System.Xml.Serialization;

namespace tormedex.src.Mappings.Responses.IDS2CD7A46G0PIZHS
{
    [XmlRoot("LPListAuditSearchResult")]
    public class GetLicensePlateANPRResponse
    {
        #region Atributos
        [XmlElement("searchID")]
        public int SearchId { get; set; }

        [XmlElement("responseStatus")]
        public bool Status { get; set; }

        [XmlElement("responseStatusStrg")]
        public string StatusMessage { get; set; }

        [XmlElement("numOfMatches")]
        public int AmountResults { get; set; } = 0;

        [XmlElement("totalMatches")]
        public int TotalResults { get; set; } = 0;

        /// <summary>
        /// A wrapper element with no items gives an empty list.
        /// </summary>
        [XmlArray("LicensePlateInfoList")]
        [XmlArrayItem("LicensePlateInfo")]
        public List<LicensePlateInfo> LicensePlateInfoList { get; set; }
        #endregion
    }

    public class LicensePlateInfo
    {
        #region Atributos
        [XmlElement("id")]
        public string Id { get; set; }

        /// <summary>
        /// Has no XmlElement attribute, so the element is named LicensePlate.
        /// </summary>
        public string LicensePlate { get; set; }

        [XmlElement("type")]
        public string Type { get; set; }

        /// <summary>
        /// A missing element leaves DateTime.MinValue rather than null.
        /// </summary>
        [XmlElement("createTime")]
        public DateTime CreateTime { get; set; }

        [XmlElement("effectiveTime")]
        public DateTime EffectiveTime { get; set; }

        /// <summary>
        /// Reads cardID here, while the DSTCG405E plate result maps its TagCard to cardNo.
        /// </summary>
        [XmlElement("cardID")]
        public string TagCard { get; set; }

        [XmlElement("effectiveStartDate")]
        public DateTime EffectiveStartDate { get; set; }
        #endregion
    }
}
