using Newtonsoft.Json;

namespace common_gear_lib_api.src.DTO.Responses.BiometricCommand;

// -> Confirmação de que a pessoa foi cadastrada na base de biometria facial(remota) da API. 
//    No envio da confirmação, a aplicação não conseguiu processar facialmente a pessoa, entretanto ela está cadastrada na base remota de biometria facial
public class PostFacialBiometricsCommand
{
    /// <summary>
    /// The number must be echoed unchanged from the incoming biometric record so the server can
    /// match this confirmation to it.
    /// </summary>
    [JsonProperty("nroBiometria")] public int BiometricsNumber { get; set; } // -> Encaminhe o número da biometria conforme obtido no objeto de entrada

    [JsonProperty("codPessoa")] public int PersonId { get; set; }

    /// <summary>
    /// Kept as a string, not the BiometricsType enum, because it carries the server's own type
    /// names.
    /// </summary>
    [JsonProperty("tipoBiometriaAcesso")] public string BiometricsType { get; set; } // -> Facial ou Facial2 dependendo do grupo de dispositivos do relógio

    [JsonProperty("dataVigencia")] public DateTime EffectiveDate { get; set; } // -> Encaminhe a data de vigência da biometria conforme obtido no objeto de entrada

    /// <summary>
    /// Typed as object so a missing end date can be sent as null; any value is serialized as given.
    /// </summary>
    [JsonProperty("dataFimVigencia")] public object ExpirationDate { get; set; } // -> Encaminhe a data de fim de vigência da biometria conforme obtido no objeto de entrada
}
