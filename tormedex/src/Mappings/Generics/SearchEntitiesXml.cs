using System.Xml.Serialization;

namespace tormedex.src.Mappings.Generics
{
    /// <summary>
    /// Search fields shared by the device's XML search requests.
    /// </summary>
    public abstract class SearchEntitiesXml
    {
        #region Atributos
        [XmlElement("searchID")]
        public string SearchId { get; set; }

        [XmlElement("searchResultPosition")]
        public int PaginationIndex { get; set; }

        [XmlElement("maxResults")]
        public int MaxItemsBySearch { get; set; }
        #endregion
    }
}
