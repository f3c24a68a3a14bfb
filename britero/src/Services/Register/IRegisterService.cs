/*
 * Contract for posting a register record and returning the API response.
 */
using britero.src.DTO;
using security_gear_lib_api.src.DTO.Generics;

namespace britero.src.Services.Register;

public interface IRegisterService
{
    Task<ApiResponse<DTO.Register>> PostRegisterAsync(DTO.Register register);
}
