/*
 * Gives XmlSerializer the shape of a plate search result. The root holds the search id and status.
 * Its LicensePlateInfoList child holds the match counts, the paging position, the page size and
 * the plate entries, which appear as repeated LicensePlateInfo elements directly inside that
 * child, because the list uses XmlElement rather than an array wrapper.
 */
using System.Xml.Serialization;

namespace tormedex.src.Mappings.Responses.DSTCG405E
{
    [XmlRoot(ElementName = "LPListAuditSearchResult")]
    public class GetLicensePlateResponse
    {
        #region Atributos
        [XmlElement("searchID")]
        public int SearchId { get; set; }

        /// <summary>
        /// XmlSerializer accepts true, false, 1 or 0 here; any other text makes Deserialize throw,
        /// and a missing element leaves false.
        /// </summary>
        [XmlElement("responseStatus")]
        public bool Status { get; set; }

        [XmlElement("responseStatusStrg")]
        public string StatusMessage { get; set; }

        [XmlElement("LicensePlateInfoList")]
        public LicensePlateInfoList LicensePlateInfoList { get; set; }
        #endregion
    }

    [XmlRoot(ElementName = "LicensePlateInfoList")]
    public class LicensePlateInfoList
    {
        #region Atributos
        /// <summary>
        /// A missing numOfMatches leaves 0, the same value as the explicit initializer.
        /// </summary>
        [XmlElement("numOfMatches")]
        public int AmountResults { get; set; } = 0;

        [XmlElement("totalMatches")]
        public int TotalResults { get; set; } = 0;

        [XmlElement("searchResultPosition")]
        public int SearchResultPosition { get; set; }

        [XmlElement("maxResults")]
        public int MaxItemsBySearch { get; set; }

        [XmlElement(ElementName = "LicensePlateInfo")]
        public List<SearchLicensePlates> LicensePlateInfo { get; set; }
        #endregion
    }

    /// <summary>
    /// XmlRoot only applies when this type is the document root; when nested, the element name
    /// comes from the XmlElement attribute on the list property.
    /// </summary>
    [XmlRoot(ElementName = "LicensePlateInfo")]
    public class SearchLicensePlates
    {
        #region Atributos
        [XmlElement("id")]
        public string Id { get; set; }

        [XmlElement("LicensePlate")]
        public string LicensePlate { get; set; }

        [XmlElement("type")]
        public string Type { get; set; }

        [XmlElement("cardNo")]
        public string TagCard { get; set; }

        /// <summary>
        /// Kept as text, so any date format in the element is accepted unchanged.
        /// </summary>
        [XmlElement("effectiveTime")]
        public string EffectiveTime { get; set; }

        [XmlElement("createTime")]
        public string CreateTime { get; set; }
        #endregion
    }
}
