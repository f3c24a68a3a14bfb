/*
 * Holds one employee-registration load for a device, as exchanged with the employee-load endpoint.
 * EmployeeService fetches lists of these, filtered by device and optional status, and sends one
 * back by PUT.
 */
using Newtonsoft.Json;
using britero.src.Enumerators;

namespace britero.src.DTO
{
    public class EmployeeLoad
    {
        /// <summary>
        /// The JSON "id" is the load's sequence number, not the employee or person id.
        /// </summary>
        [JsonProperty("id")]
        public int Sequence { get; set; }

        /// <summary>
        /// Status is deserialized into EmployeeLoadStatus, and StatusDate keeps the processing time
        /// as a raw string.
        /// </summary>
        [JsonProperty("status")]
        public EmployeeLoadStatus Status { get; set; }

        [JsonProperty("dataProcessamento")]
        public string? StatusDate { get; set; }

        [JsonProperty("cpf")]
        public long Cpf { get; set; }

        [JsonProperty("nome")]
        public string? Name { get; set; }

        [JsonProperty("codPessoa")]
        public int PersonId { get; set; }

        [JsonProperty("codFuncionario")]
        public int EmployeeId { get; set; }

        [JsonProperty("biometriaFacial")]
        public string? FacialBiometrics { get; set; }

        [JsonProperty("credencial")]
        public long Credential { get; set; }

        [JsonProperty("operacao")]
        public string? Operation { get; set; }

        /// <summary>
        /// This device id matches the codRelogio filter used when loads are listed per device.
        /// </summary>
        [JsonProperty("codRelogio")]
        public int DeviceId { get; set; }

        [JsonProperty("descrRetorno")]
        public string? ReturnDescription { get; set; }
    }
}
