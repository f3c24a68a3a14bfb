namespace security_gear_lib_api.src.Enumerators
{

    /// <summary>
    /// Enum que representa os níveis de log da aplicação
    /// </summary>
    public enum LogType
    {
        /// <summary>
        /// Numbering starts at 1, so a missing "logType" in the JSON deserializes as 0, which
        /// matches no name.
        /// </summary>
        INFORMATION = 1,

        DEBUG = 2,

        DEV = 3,

        ERROR = 4,

        WARNING = 5,

        FATAL = 6,
    };
}
