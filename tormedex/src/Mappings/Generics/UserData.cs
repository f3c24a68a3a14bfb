/*
 * Maps a JSON user search result for Newtonsoft.Json: the UserInfo array becomes GetPersonDetail
 * records, each holding door plan pairs, optional extended fields and a validity window. The class
 * is abstract and extends SearchEntitiesJson, so it is used through a concrete subclass.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Generics
{
    public abstract class UserData : SearchEntitiesJson
    {
        /// <summary>
        /// Not initialised, so it stays null when the response has no UserInfo key.
        /// </summary>
        [JsonProperty("UserInfo")]
        public List<GetPersonDetail> GetListPerson { get; set; }

        public class GetPersonDetail
        {
            [JsonProperty("employeeNo")]
            public string? PersonId { get; set; }
            [JsonProperty("name")]
            public string? Name { get; set; }
            [JsonProperty("userType")]
            public string? UserType { get; set; }
            [JsonProperty("sortByNamePosition")]
            public int SortByNamePosition { get; set; }
            [JsonProperty("sortByNameFlag")]
            public string? SortByNameFlag { get; set; }
            [JsonProperty("closeDelayEnabled")]
            public bool CloseDelayEnabled { get; set; }
            [JsonProperty("belongGroup")]
            public string? BelongGroup { get; set; }
            [JsonProperty("password")]
            public string? Password { get; set; }
            [JsonProperty("doorRight")]
            public string? Door { get; set; }
            /// <summary>
            /// Each entry pairs a door number with a plan template number, which is kept as text
            /// under the name GroupId.
            /// </summary>
            [JsonProperty("RightPlan")]
            public List<GroupSettings> GroupSettings { get; set; }
            /// <summary>
            /// Integer and bool fields fall back to 0 or false when their key is absent, so a
            /// missing value cannot be told apart from a real zero.
            /// </summary>
            [JsonProperty("maxOpenDoorTime")]
            public int MaxOpenDoorTime { get; set; }
            [JsonProperty("openDoorTime")]
            public int OpenDoorTime { get; set; }
            [JsonProperty("roomNumber")]
            public int RoomNumber { get; set; }
            [JsonProperty("floorNumber")]
            public int FloorNumber { get; set; }
            [JsonProperty("localUIRight")]
            public bool LocalUIRight { get; set; }
            [JsonProperty("gender")]
            public string? Gender { get; set; }
            [JsonProperty("numOfCard")]
            public int AmountCards { get; set; }
            [JsonProperty("numOfFP")]
            public int AmountFingerprints { get; set; }
            [JsonProperty("numOfFace")]
            public int AmountFaces { get; set; }
            [JsonProperty("PersonInfoExtends")]
            public List<PersonExtendData>? PersonExtendData { get; set; }

            /// <summary>
            /// Starts as an empty DurationSettings, so it is not null when Valid is absent, though
            /// an explicit null in the JSON still replaces it.
            /// </summary>
            [JsonProperty("Valid")]
            public DurationSettings DurationSettings { get; set; } = new DurationSettings();
        }

        public class DurationSettings
        {
            [JsonProperty("enable")]
            public bool Activated { get; set; }
            [JsonProperty("beginTime")]
            public string? BeginTime { get; set; }
            [JsonProperty("endTime")]
            public string? EndTime { get; set; }
            /// <summary>
            /// Defaults to local, so serializing an object whose TimeType was never set still
            /// writes that value.
            /// </summary>
            [JsonProperty("timeType")]
            public string? TimeType { get; set; } = "local";
        }

        public class GroupSettings
        {
            [JsonProperty("doorNo")]
            public int DoorId { get; set; }
            [JsonProperty("planTemplateNo")]
            public string? GroupId { get; set; }
        }

        /// <summary>
        /// The "value" key is mapped as Cpf and the "name" key as PersonalName.
        /// </summary>
        public class PersonExtendData
        {
            [JsonProperty("value")]
            public string? Cpf { get; set; }
            [JsonProperty("name")]
            public string? PersonalName { get; set; }
        }
    }
}
