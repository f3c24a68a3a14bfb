/*
 * Sends a ListPeople request by POST or PUT; either call may return null.
 */
using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.DTO.Requests;

namespace common_gear_lib_api.src.Services.ListPeopleDevice;

public interface IListPeopleDeviceService
{
    Task<List<DTO.People>?> PostListPeopleAsync(ListPeople listPeople);
    Task<List<DTO.People>?> PutListPeopleAsync(ListPeople listPeople);
}
