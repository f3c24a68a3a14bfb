/*
 * Reply metadata that ServiceApi.HandleResponse reads, whatever the wrapped data type, to log a
 * failed reply.
 */
namespace security_gear_lib_api.src.DTO.Generics
{
    public interface IApiResponse
    {
        int Total { get; }
        string Message { get; }
        bool Success { get; }
        string? ErrorPath { get; }
        List<ApiResponseError>? Errors { get; }
        string DateTimeException { get; }
        int Status { get; }
    }
}
