/*
 * Fetches person data for a device; personId defaults to 0.
 */
using common_gear_lib_api.src.DTO;

namespace common_gear_lib_api.src.Services.Person;

public interface IPersonService
{
    Task<List<PersonData>> GetPersonAsync(int deviceId, int personId = 0);
}
