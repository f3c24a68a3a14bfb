/*
 * Sends an access validation request object and asynchronously returns an access validation
 * response.
 */
using telnodor.src.DTO.Requests;
using telnodor.src.DTO.Responses;

namespace telnodor.src.Services.AccessValidation
{
    public interface IAccessValidationApiService
    {
        Task<AccessValidationApiResponse> PostAccessValidationAsync(DTO.Requests.AccessValidation accessValidation);
    }
}
