/*
 * Wraps the employee-load handler so that a failure while applying one load to a device comes back
 * as a failed CommandProcessingResult.
 */
using common_gear_lib_api.src.Models;
using britero.src.DTO;

namespace britero.src.Services.Employee
{
    public class EmployeeLoadProcessor
    {
        private readonly IEmployeeLoadHandler _employeeLoadHandler;
        private const string ClassName = nameof(EmployeeLoadProcessor);

        public EmployeeLoadProcessor(IEmployeeLoadHandler employeeLoadHandler) => _employeeLoadHandler = employeeLoadHandler;

        public async Task<CommandProcessingResult> ProcessEmployeeLoadAsync(EmployeeLoad employee, common_gear_lib_api.src.DTO.DeviceCommon device, CancellationToken cancellationToken)
        {
            try
            {
                return await _employeeLoadHandler.HandleEmployeeLoadAsync(employee, device, cancellationToken);
            }
            catch (Exception ex)
            {
                // Every exception is caught here, including one raised by cancellation through the
                // token. It becomes Fail with the message and stack trace, so callers must check
                // the result rather than catch.
                return CommandProcessingResult.Fail(ex.Message, ex.StackTrace);
            }
        }
    }
}
