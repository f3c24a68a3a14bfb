namespace common_gear_lib_api.src.Models
{
    /// <summary>
    /// The command processing result, signalizes if process has succeeded.
    /// </summary>
    public class CommandProcessingResult
    {
        /// <summary>
        /// Processing success status.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Processing error message.
        /// </summary>
        public string? ErrorMessage { get; set; }

        /// <summary>
        /// The error stack trace
        /// </summary>
        public string? StackTrace { get; set; }

        /// <summary>
        /// Processing options sent from handler.
        /// </summary>
        public dynamic? Options { get; set; }

        /// <summary>
        /// Sinalizes that process were successfully succeeded.
        /// </summary>
        public static CommandProcessingResult Ok() => new() { Success = true };

        /// <summary>
        /// Sinalizes that process has failed.
        /// </summary>
        /// <param name="message">The failure message</param>
        /// <param name="options">The optional processing commands used to change it's flow.</param>
        public static CommandProcessingResult Fail(string message, string? stackTrace = null, object? options = null) => new()
        {
            Success = false,
            ErrorMessage = message,
            StackTrace = stackTrace,
            Options = options,
        };
    }
}
