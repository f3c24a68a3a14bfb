/*
 * Gives Json.NET the shape of a nested description of person fields, with UserInfo as the root.
 * Most leaf classes hold an integer min and max pair; some hold an opt string or an opt array of
 * booleans, and a few add maxSize counts. Most properties have no JsonProperty attribute, so
 * Json.NET binds them by property name and matches keys without regard to case when reading.
 * GetPersonResponse is separate: it wraps a UserData-derived object under UserInfoSearch.
 */
using Newtonsoft.Json;

namespace tormedex.src.Mappings.Responses
{
    /// <summary>
    /// Keys absent from the JSON leave reference properties null and int or bool ones at 0 or
    /// false, so check each nested object for null before use.
    /// </summary>
    public class UserInfo
    {
        #region Atributos
        public Supportfunction supportFunction { get; set; }
        public Userinfosearchcond UserInfoSearchCond { get; set; }
        public Userinfodelcond UserInfoDelCond { get; set; }
        public Employeeno2 employeeNo { get; set; }
        public Name name { get; set; }
        public Usertype userType { get; set; }
        /// <summary>
        /// Kept as strings, so their text is stored without conversion.
        /// </summary>
        public string closeDelayEnabled { get; set; }
        public Valid Valid { get; set; }
        /// <summary>
        /// Single integers rather than ranges; a JSON number outside the int range makes
        /// deserialization fail.
        /// </summary>
        public int maxBelongGroup { get; set; }
        public Belonggroup belongGroup { get; set; }
        public Password password { get; set; }
        public Localpassword localPassword { get; set; }
        public Doorright doorRight { get; set; }
        public Rightplan RightPlan { get; set; }
        public Maxopendoortime maxOpenDoorTime { get; set; }
        public Opendoortime openDoorTime { get; set; }
        public Roomnumber roomNumber { get; set; }
        public Floornumber floorNumber { get; set; }
        public string localUIRight { get; set; }
        public Userverifymode userVerifyMode { get; set; }
        public int maxRecordNum { get; set; }
        public Gender gender { get; set; }
        public bool purePwdVerifyEnable { get; set; }
        public Personinfoextends PersonInfoExtends { get; set; }
        #endregion
    }

    public class Supportfunction
    {
        #region Atributos
        public string opt { get; set; }
        #endregion
    }

    /// <summary>
    /// Groups the search entries: ranges for maxResults and fuzzySearch, an EmployeeNoList limit,
    /// three isSupport flags and three opt arrays.
    /// </summary>
    public class Userinfosearchcond
    {
        #region Atributos
        public Maxresults maxResults { get; set; }
        public Employeenolist EmployeeNoList { get; set; }
        public Fuzzysearch fuzzySearch { get; set; }
        public bool isSupportNumOfFace { get; set; }
        public bool isSupportNumOfFP { get; set; }
        public bool isSupportNumOfCard { get; set; }
        public Hasface hasFace { get; set; }
        public Hascard hasCard { get; set; }
        public Hasfingerprint hasFingerprint { get; set; }
        #endregion
    }

    public class Maxresults
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    /// <summary>
    /// maxSize is a single count and employeeNo a min and max pair; Employeenolist1, used under
    /// UserInfoDelCond, has the same shape as a separate class.
    /// </summary>
    public class Employeenolist
    {
        #region Atributos
        public int maxSize { get; set; }
        public Employeeno employeeNo { get; set; }
        #endregion
    }

    /// <summary>
    /// Employeeno, Employeeno1 and Employeeno2 share one shape, an integer min and max, and each
    /// has a different parent.
    /// </summary>
    public class Employeeno
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    public class Fuzzysearch
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    /// <summary>
    /// opt binds only a JSON array of booleans, such as [true, false]; a lone boolean or a string
    /// there makes deserialization fail.
    /// </summary>
    public class Hasface
    {
        #region Atributos
        public bool[] opt { get; set; }
        #endregion
    }

    public class Hascard
    {
        #region Atributos
        public bool[] opt { get; set; }
        #endregion
    }

    public class Hasfingerprint
    {
        #region Atributos
        public bool[] opt { get; set; }
        #endregion
    }

    public class Userinfodelcond
    {
        #region Atributos
        public Employeenolist1 EmployeeNoList { get; set; }
        #endregion
    }

    public class Employeenolist1
    {
        #region Atributos
        public int maxSize { get; set; }
        public Employeeno1 employeeNo { get; set; }
        #endregion
    }

    public class Employeeno1
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    public class Employeeno2
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    public class Name
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    public class Usertype
    {
        #region Atributos
        [JsonProperty("@opt")]
        public string Opt { get; set; }
        #endregion
    }

    /// <summary>
    /// Mixes forms: enable and timeType are text, beginTime and endTime are min and max ranges, and
    /// the two timeRange values are DateTime, which must parse or deserialization fails.
    /// </summary>
    public class Valid
    {
        #region Atributos
        public string enable { get; set; }
        public Begintime beginTime { get; set; }
        public Endtime endTime { get; set; }
        public DateTime timeRangeBegin { get; set; }
        public DateTime timeRangeEnd { get; set; }
        public Timetype timeType { get; set; }
        #endregion
    }

    public class Begintime
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    public class Endtime
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    public class Timetype
    {
        #region Atributos
        public string opt { get; set; }
        #endregion
    }

    public class Belonggroup
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    public class Password
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    public class Localpassword
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    public class Doorright
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    /// <summary>
    /// Pairs two counts, maxSize and maxPlanTemplate, with the min and max ranges of doorNo and
    /// planTemplateNo.
    /// </summary>
    public class Rightplan
    {
        #region Atributos
        public int maxSize { get; set; }
        public Doorno doorNo { get; set; }
        public int maxPlanTemplate { get; set; }
        public Plantemplateno planTemplateNo { get; set; }
        #endregion
    }

    public class Doorno
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    public class Plantemplateno
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    public class Maxopendoortime
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    public class Opendoortime
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    public class Roomnumber
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    public class Floornumber
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    public class Userverifymode
    {
        #region Atributos
        public string opt { get; set; }
        #endregion
    }

    public class Gender
    {
        #region Atributos
        public string opt { get; set; }
        #endregion
    }

    /// <summary>
    /// maxSize is a count, and value is a min and max range held in the class named Value.
    /// </summary>
    public class Personinfoextends
    {
        #region Atributos
        public int maxSize { get; set; }
        public Value value { get; set; }
        #endregion
    }

    public class Value
    {
        #region Atributos
        public int min { get; set; }
        public int max { get; set; }
        #endregion
    }

    #region Get Person
    /// <summary>
    /// Wraps the person data found under the UserInfoSearch key in a type derived from UserData.
    /// </summary>
    public class GetPersonResponse
    {
        #region Atributos
        [JsonProperty("UserInfoSearch")]
        public GetPersonData GetPerson { get; set; }
        #endregion

        #region Classes
        public class GetPersonData : Generics.UserData
        {
            /// <summary>
            /// JsonIgnore keeps this out of reading and writing, so after deserialization it is
            /// Guid.Empty until code assigns one.
            /// </summary>
            [JsonIgnore]
            public Guid Guid { get; set; }
        }
        #endregion
    }
    #endregion Get Person
}
