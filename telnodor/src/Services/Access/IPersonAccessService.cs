/*
 * Posts one person access event; the controller reads the response's Success, Status and Errors.
 */
using telnodor.src.DTO;
using security_gear_lib_api.src.DTO;
using security_gear_lib_api.src.DTO.Generics;

namespace telnodor.src.Services.Access
{
    public interface IPersonAccessService
    {
        Task<ApiResponse<PersonAccess>> PostPersonAccessAsync(PersonAccess personAccess);
    }
}
