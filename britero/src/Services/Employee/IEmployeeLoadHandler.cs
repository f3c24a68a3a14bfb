/*
 * Contract for applying one employee load to a device. It honours cancellation and reports the
 * outcome as a CommandProcessingResult.
 */
using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.Models;
using security_gear_lib_api.src.DTO.Generics;
using britero.src.DTO;

namespace britero.src.Services.Employee;

public interface IEmployeeLoadHandler
{
    Task<CommandProcessingResult> HandleEmployeeLoadAsync(
        DTO.EmployeeLoad employee,
        DeviceCommon device,
        CancellationToken cancellationToken);
}
