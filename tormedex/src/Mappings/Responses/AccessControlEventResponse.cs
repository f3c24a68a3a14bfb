using Newtonsoft.Json;
using tormedex.src.Enumerators;

namespace tormedex.src.Mappings.Responses
{
    /// <summary>
    /// An event pushed by a terminal. The properties marked JsonIgnore are filled in locally and
    /// are never read from the payload.
    /// </summary>
    public class AccessControlEventResponse
    {
        /// <summary>
        /// Caminho da pasta com as imagens capturadas no momento da batida.
        /// </summary>
        [JsonIgnore]
        public string? EventPicturesPath { get; set; }

        /// <summary>
        /// Endereço IP do dispositivo HikVision.
        /// </summary>
        [JsonProperty("ipAddress")]
        public string IPAddress { get; set; } = string.Empty;

        /// <summary>
        /// Porta de conexão.
        /// </summary>
        [JsonProperty("portNo")]
        public int Port { get; set; }

        /// <summary>
        /// Protocolo de comunicação com o dispositivo.
        /// </summary>
        [JsonProperty("protocol")]
        public string Protocol { get; set; } = string.Empty;

        /// <summary>
        /// Endereço MAC do dispositivo HikVision.
        /// </summary>
        [JsonProperty("macAddress")]
        public string MacAddress { get; set; } = string.Empty;

        /// <summary>
        /// Canal de comunicação com a API HikVision.
        /// </summary>
        [JsonProperty("channelID")]
        public int ChannelID { get; set; }

        /// <summary>
        /// Data/hora do evento capturado pela equipamento HikVision.
        /// </summary>
        [JsonProperty("dateTime")]
        public string DateTime { get; set; } = string.Empty;

        /// <summary>
        /// Número de pessoas conectadas ao dispositivo HikVision no momento do evento.
        /// </summary>
        [JsonProperty("activePostCount")]
        public int ActivePostCount { get; set; }

        /// <summary>
        /// Tipo do evento capturado.
        /// </summary>
        [JsonProperty("eventType")]
        public string EventType { get; set; } = string.Empty;

        /// <summary>
        /// Estado do evento (Ex: Ativo).
        /// </summary>
        [JsonProperty("eventState")]
        public string EventState { get; set; } = string.Empty;

        /// <summary>
        /// Descrição do evento.
        /// </summary>
        [JsonProperty("eventDescription")]
        public string EventDescription { get; set; } = string.Empty;

        /// <summary>
        /// Dados do evento de acesso capturado.
        /// </summary>
        [JsonProperty("AccessControllerEvent")]
        public AccessController? AccessController { get; set; } = default!;

        /// <summary>
        /// Status do acesso.
        /// </summary>
        [JsonIgnore]
        public string AccessStatus { get; set; } = string.Empty;
    }

    /// <summary>
    /// The inner access-control block of a pushed event. Its JSON names differ from its property
    /// names, for example subEventType is read into MinorEventType.
    /// </summary>
    public class AccessController
    {
        /// <summary>
        /// Nome do dispositivo HikVision.
        /// </summary>
        [JsonProperty("deviceName")]
        public string DeviceName { get; set; } = string.Empty;

        /// <summary>
        /// Tipo principal do evento.
        /// </summary>
        [JsonProperty("majorEventType")]
        public int MajorEventType { get; set; }

        /// <summary>
        /// Subtipo do evento.
        /// </summary>
        [JsonProperty("subEventType")]
        public int MinorEventType { get; set; }

        /// <summary>
        /// Usuário que efetuou o acesso.
        /// </summary>
        [JsonProperty("netUser")]
        public string NetUser { get; set; } = string.Empty;

        /// <summary>
        /// Endereço do equipamento utilizado na comunicação.
        /// </summary>
        [JsonProperty("remoteHostAddr")]
        public string HostAddress { get; set; } = string.Empty;

        /// <summary>
        /// Número do cartão.
        /// </summary>
        [JsonProperty("cardNo")]
        public string CardCode { get; set; } = string.Empty;

        /// <summary>
        /// Tipo do cartão.
        /// </summary>
        [JsonProperty("cardType")]
        public CardType CardType { get; set; }

        /// <summary>
        /// Nome do usuário.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Tipo do leitor de cartão. 0-Invalido, 1-Entrada de cartão, 2-Saída de cartão.
        /// </summary>
        [JsonProperty("cardReaderKind")]
        public int CardReaderKind { get; set; }

        /// <summary>
        /// Número da door.
        /// </summary>
        [JsonProperty("doorNo")]
        public int DoorNo { get; set; }

        /// <summary>
        /// Número de registro do usuário utilizado no evento de acesso.
        /// </summary>
        [JsonProperty("employeeNoString")]
        public string PersonId { get; set; } = string.Empty;

        /// <summary>
        /// Número de série do evento.
        /// </summary>
        [JsonProperty("serialNo")]
        public int EventId { get; set; }

        /// <summary>
        /// Modo de verificação.
        /// </summary>
        [JsonProperty("currentVerifyMode")]
        public string CurrentVerifyMode { get; set; } = string.Empty;

        /// <summary>
        /// Status do evento no monitoramento em tempo real.
        /// </summary>
        [JsonProperty("currentEvent")]
        public bool CurrentEvent { get; set; }

        /// <summary>
        /// Número de série do evento anterior.
        /// </summary>
        [JsonProperty("frontSerialNo")]
        public int FrontSerialNo { get; set; }

        /// <summary>
        /// Status do ponto (CheckIn ou CheckOut).
        /// </summary>
        [JsonProperty("attendanceStatus")]
        public string AttendanceStatus { get; set; } = string.Empty;

        /// <summary>
        /// Apelido do dispositivo.
        /// </summary>
        [JsonProperty("label")]
        public string Label { get; set; } = string.Empty;

        /// <summary>
        /// Estado do botão de registro de eventos (Em visitas de monitoramento).
        /// </summary>
        [JsonProperty("statusValue")]
        public int StatusValue { get; set; }

        /// <summary>
        /// Habilita o reconhecimento de estranhos/visitantes quando o dispositivo não possui ponto configurado/cadastrado (via ISAPI).
        /// </summary>
        [JsonProperty("remoteCheck")]
        public bool RemoteCheckEnable { get; set; }

        /// <summary>
        /// Indica se o usuário utiliza máscara.
        /// </summary>
        [JsonProperty("mask")]
        public string Mask { get; set; } = string.Empty;

        /// <summary>
        /// Habilita/desabilita a verificação da senha do colaborador para a identificação do ponto.
        /// </summary>
        [JsonProperty("purePwdVerifyEnable")]
        public bool PurePwdVerifyEnable { get; set; }
    }
}
