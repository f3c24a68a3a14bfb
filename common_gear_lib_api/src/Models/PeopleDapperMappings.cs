/*
 * Registers a process-wide Dapper map for People so that columns such as cod_pessoa or nome_pessoa
 * fill the matching properties. Configure must run before People queries.
 */
using Dapper;

namespace common_gear_lib_api.src.Models
{
    internal class PeopleDapperMappings
    {
        public static void Configure()
        {
            SqlMapper.SetTypeMap(
               typeof(People),
               new CustomPropertyTypeMap(
                   typeof(People),
                   (type, columnName) =>
                       type.GetProperties().FirstOrDefault(prop =>
                           GetColumnName(prop.Name) == columnName)));
        }

        /// <summary>
        /// Unlisted properties fall back to their lowercased name. The match against the column
        /// name is exact and case-sensitive.
        /// </summary>
        private static string GetColumnName(string propertyName) => propertyName switch
        {
            nameof(People.PersonId) => "cod_pessoa",
            nameof(People.EmployeeId) => "cod_funcionario",
            nameof(People.Name) => "nome_pessoa",
            nameof(People.Cpf) => "cpf",
            _ => propertyName.ToLower(),
        };
    }
}
