/*
 * Response container that holds one optional UserInfo value.
 */
namespace tormedex.src.Mappings.Responses
{
    public class GetPeopleCapabilities
    {
        /// <summary>
        /// Starts as null, so callers must check it before use.
        /// </summary>
        public UserInfo? UserInfo { get; set; } = default!;
    }
}
