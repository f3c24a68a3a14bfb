/*
 * Contract for reading employees and their loads, optionally filtered by status, and for saving a
 * load's updated state.
 */
using britero.src.DTO;

namespace britero.src.Services.Employee;

public interface IEmployeeService
{
    Task<List<DTO.Employee>> GetEmployeeAsync(int personId);
    Task<List<EmployeeLoad>> GetEmployeeLoadAsync(int deviceId, int? status = null);
    Task<List<EmployeeLoad>> PutEmployeeLoadAsync(EmployeeLoad employee);
}
