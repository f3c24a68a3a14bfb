using Newtonsoft.Json;

namespace common_gear_lib_api.src.DTO.Requests;

// -> Requisitar imagem da pessoa e cadastrar no device remoto se gravar correto
public class RemotelyCapturedFace
{
    [JsonProperty("codPessoa")] public int PersonId { get; set; } // -> Código da pessoa no sistema de origem

    /// <summary>
    /// Must follow the dd-MM-yyyy HH:mm:ss pattern; it is sent as text and not checked here.
    /// </summary>
    [JsonProperty("dataFoto")] public string EffectiveDate { get; set; } // -> Data que a biometria da face foi obtida para poder salvar (Formato: dd-MM-yyyy HH:mm:ss)

    [JsonProperty("foto")] public string FaceImageBase64 { get; set; } // -> Imagem da pessoa em Base64
}
