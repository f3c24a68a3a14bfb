/*
 * Maps one employee record from the API's JSON, binding the Portuguese keys to English property
 * names through JsonProperty.
 */
using Newtonsoft.Json;

namespace britero.src.DTO
{
    public class Employee
    {
        [JsonProperty("codFuncionario")]
        public int Id { get; set; }

        [JsonProperty("cpf")]
        public long Cpf { get; set; }

        [JsonProperty("nome")]
        public string Name { get; set; } = null!;

        /// <summary>
        /// Hire and dismissal dates stay as nullable raw strings, so no date parsing happens here.
        /// </summary>
        [JsonProperty("dataAdmissao")]
        public string? HireDate { get; set; }

        [JsonProperty("dataDemissaoPonto")]
        public string? DismissalDate { get; set; }
    }
}
