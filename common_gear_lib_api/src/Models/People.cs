/*
 * Person row model, filled by Dapper through the PeopleDapperMappings column names.
 */
namespace common_gear_lib_api.src.Models
{
    public class People
    {
        public int PersonId { get; set; }
        public int EmployeeId { get; set; }
        public string? Name { get; set; }
        public long? Cpf { get; set; }
    }
}
