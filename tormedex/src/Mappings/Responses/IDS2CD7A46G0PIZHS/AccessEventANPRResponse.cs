/*
 * Gives XmlSerializer the shape of an EventNotificationAlert: the dateTime text and an ANPR child
 * with licensePlate and vehicleListName. Unknown elements are skipped. A root element with another
 * name or namespace makes Deserialize throw.
 */
using System.Xml.Serialization;

namespace tormedex.src.Mappings.Responses.IDS2CD7A46G0PIZHS
{
    [XmlRoot(ElementName = "EventNotificationAlert")]
    public class AccessEventANPRResponse
    {
        /// <summary>
        /// XmlIgnore leaves this null after reading; code fills it in afterwards.
        /// </summary>
        [XmlIgnore]
        public string EventPicturesPath { get; set; }

        [XmlElement("dateTime")]
        public string AccessDateTime { get; set; }

        [XmlElement("ANPR")]
        public ANPRDetails ANPR { get; set; }

        public class ANPRDetails
        {
            [XmlElement("licensePlate")]
            public string LicensePlate { get; set; }

            [XmlElement("vehicleListName")]
            public string ListType { get; set; }
        }
    }
}
