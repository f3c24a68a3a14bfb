using Newtonsoft.Json;

namespace common_gear_lib_api.src.DTO.Requests;

public class BiometricsCommand
{
    /// <summary>
    /// The server's biometric slot number; it is part of how a record is told apart from the
    /// person's other biometrics.
    /// </summary>
    [JsonProperty("nroBiometria")] public int BiometricsNumber { get; set; } // -> Número de 0 a 9, para as digitais geralmente a cada 10 é uma nova provavelmente se refere ao intervalo da biometria

    [JsonProperty("codPessoa")] public int PersonId { get; set; } // -> Código da pessoa no sistema de origem

    [JsonProperty("codServidor")] public int ServerId { get; set; } // -> Código do servidor do sistema de acesso da pessoa

    /// <summary>
    /// Compared as a free string; the enum BiometricsType in this library holds different names and
    /// is not used here.
    /// </summary>
    [JsonProperty("tipoBiometriaAcesso")] public string BiometricsType { get; set; } // -> "Digital", "dtmdigital", "Facial", "Facial2"

    /// <summary>
    /// Kept as text so the server's format passes through without a DateTime round trip.
    /// </summary>
    [JsonProperty("dataVigencia")] public string EffectiveDate { get; set; } // -> Data de vigência da biometria com precisão em segundos

    /// <summary>
    /// Null means the biometric has no end date.
    /// </summary>
    [JsonProperty("dataFimVigencia")] public string? ExpirationDate { get; set; } // -> Data de fim de vigência da biometria com precisão em segundos

    [JsonProperty("template1")]
    public string? Biometrics1 { get; set; } // -> Base64 da primeira digital (utilizado tambem na facial -> primeira empresa utiliza somente 1 parâmetro)

    [JsonProperty("template2")]
    public string? Biometrics2 { get; set; } // -> Base64 da segunda digital (facial não utiliza template 3. Se houver foto do rosto, selecionar e armazenar apenas o rosto)

    [JsonProperty("template3")] public string? Biometrics3 { get; set; } // -> Base64 da terceira digital

    /// <summary>
    /// Face image travels separately from the three template fields; any of them may be null.
    /// </summary>
    [JsonProperty("imagemFace")] public string? FaceImage { get; set; } // -> Base64 da imagem da face
}

/// <summary>
/// Sends several templates of one person and one type in a single request, so the slot number moves
/// into each Template.
/// </summary>
public class BiometricsCommandBatch
{
    [JsonProperty("codPessoa")] public int PersonId { get; set; }

    [JsonProperty("tipoBiometriaAcesso")] public string BiometricsType { get; set; }
    // -> "Digital"
    //      - Recomendado que utilize a classificação do ProtoType com GROUP = 3 (Escrece em Item3)
    //      - Se usar os demais formatos(templates de base64) a classificação do ProtoType será diferente
    // -> "Facial"
    //      - Átenção nesse formato, deve ser enviado o base64 aos campos template do model BiometricsCommandBatchTemplates

    [JsonProperty("dataVigencia")] public string EffectiveDate { get; set; } // -> Data de Vigência conforme obtido no objeto de entrada

    /// <summary>
    /// Each entry keeps its own slot number; a null or empty list sends no templates.
    /// </summary>
    [JsonProperty("templates")] public List<Template> Templates { get; set; }

    public class Template
    {
        [JsonProperty("nroBiometria")]
        public int BiometricsNumber
        {
            get; set;
        } // -> Número da biometria conforme obtido no objeto de entrada

        [JsonProperty("template1")]
        public string? Biometrics1
        {
            get; set;
        } // -> Base64 da primeira digital

        [JsonProperty("template2")]
        public string? Biometrics2
        {
            get; set;
        } // -> Base64 da segunda digital

        [JsonProperty("template3")]
        public string? Biometrics3
        {
            get; set;
        } // -> Base64 da terceira digital
    }
}
