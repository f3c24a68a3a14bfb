using Newtonsoft.Json;
using tormedex.src.Enumerators;
using tormedex.src.Mappings.Generics;

namespace tormedex.src.Mappings.Responses
{
    /// <summary>
    /// Contém os retornos das informações de uma pessoa do dispositivo.
    /// </summary>
    public class AccessEventResponse
    {
        /// <summary>
        /// Informações retornadas da consulta dos eventos de acesso.
        /// </summary>
        [JsonProperty("AcsEvent")]
        public AccessEvent? GetAccessEvent { get; set; } = default!;

        // Informações Gerais
        public class AccessEvent : SearchEntitiesJson
        {
            /// <summary>
            /// Lista de eventos.
            /// </summary>
            [JsonProperty("InfoList")]
            public List<AccessEventList>? AccessEvents { get; set; }

            /// <summary>
            /// One entry of InfoList. Unlike AccessController, the card type here is a raw int and
            /// the strings may be null.
            /// </summary>
            public class AccessEventList
            {
                /// <summary>
                /// Tipo principal do evento.
                /// </summary>
                [JsonProperty("major")]
                public int MajorEventType { get; set; }

                /// <summary>
                /// Subtipo do evento.
                /// </summary>
                [JsonProperty("minor")]
                public int MinorEventType { get; set; }

                /// <summary>
                /// Data/hora do evento capturado pela equipamento HikVision.
                /// </summary>
                [JsonProperty("time")]
                public string? EventDateTime { get; set; }

                /// <summary>
                /// Número do cartão.
                /// </summary>
                [JsonProperty("cardNo")]
                public string? CardCode { get; set; }

                /// <summary>
                /// Tipo do cartão.
                /// </summary>
                [JsonProperty("cardType")]
                public int CardType { get; set; }

                /// <summary>
                /// Nome do usuário.
                /// </summary>
                [JsonProperty("name")]
                public string? Name { get; set; }

                /// <summary>
                /// Número da porta do leitor utilizado na batida do ponto (quando o ponto for utilizado nesta configuração).
                /// </summary>
                [JsonProperty("cardReaderNo")]
                public int ReaderId { get; set; }

                /// <summary>
                /// Número da door que a verificação foi realizada.
                /// </summary>
                [JsonProperty("doorNo")]
                public int DoorId { get; set; }

                /// <summary>
                /// Número de registro do usuário utilizado no evento de acesso.
                /// </summary>
                [JsonProperty("employeeNoString")]
                public string? PersonId { get; set; }

                /// <summary>
                /// Número de série do evento.
                /// </summary>
                [JsonProperty("serialNo")]
                public int EventId { get; set; }

                /// <summary>
                /// Tipo de usuário.
                /// </summary>
                [JsonProperty("userType")]
                public string? UserType { get; set; }

                /// <summary>
                /// Modo de verificação.
                /// </summary>
                [JsonProperty("currentVerifyMode")]
                public string? CurrentVerifyMode { get; set; }

                /// <summary>
                /// Modo da máscara.
                /// </summary>
                [JsonProperty("mask")]
                public string? Mask { get; set; }

                /// <summary>
                /// Url da imagem utilizada na validação do evento de acesso retorna caminho da imagem na equipamento (https://localhost:8080/pic?E19E9A4A-4940-4E22-0047-5E7CA1D40046x1620000442,1675778230.jpg).
                /// </summary>
                [JsonProperty("pictureURL")]
                public string? UrlFaceImage { get; set; }

                /// <summary>
                /// Detalhes da captura da face.
                /// </summary>
                [JsonProperty("FaceRect")]
                public FaceImageDetails? FaceCaptureDetails { get; set; }
            }

            /// <summary>
            /// The face rectangle as sent in FaceRect. Values are floats and are not converted
            /// here.
            /// </summary>
            public class FaceImageDetails
            {
                [JsonProperty("height")]
                public float Height { get; set; }

                [JsonProperty("width")]
                public float Width { get; set; }

                [JsonProperty("x")]
                public float X { get; set; }

                [JsonProperty("y")]
                public float Y { get; set; }
            }
        }
    }
}
