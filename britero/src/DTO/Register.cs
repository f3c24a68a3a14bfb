using Newtonsoft.Json;

namespace britero.src.DTO
{
    /// <summary>
    /// Representa um registro enviado pelo equipamento.
    /// </summary>
    public class Register
    {
        /// <summary>
        /// Código do Equipamento.
        /// </summary>
        [JsonProperty("codRelogio")]
        public int DeviceId { get; set; }

        /// <summary>
        /// Cpf do funcionario.
        /// </summary>
        [JsonProperty("cpf")]
        public long Cpf { get; set; }

        /// <summary>
        /// Indica se o registro foi feito online.
        /// </summary>
        [JsonProperty("online")]
        public bool OnlineRegister { get; set; }

        /// <summary>
        /// Timezone do equipamento.
        /// </summary>
        [JsonProperty("utcOffset")]
        public int Timezone { get; set; }

        /// <summary>
        /// UUID do registro.
        /// </summary>
        [JsonProperty("uuid")]
        public string Uuid { get; set; } = null!;

        /// <summary>
        /// Data e hora que o registro foi feito.
        /// </summary>
        [JsonProperty("horaMarcacao")]
        public DateTime DateTimeRegister { get; set; }

        /// <summary>
        /// Código do cartão.
        /// </summary>
        [JsonProperty("codCartao")]
        public long CardCode { get; set; }
    }
}
