using Newtonsoft.Json;
using tormedex.src.Enumerators;
using tormedex.src.Mappings.Generics;

namespace tormedex.src.Mappings.Responses
{
    /// <summary>
    /// The reply to POST_SEARCH_CARD. ResultSearch is null when the CardInfoSearch key is absent.
    /// </summary>
    public class GetCardResponse
    {
        /// <summary>
        /// Resposta da pesquisa.
        /// </summary>
        [JsonProperty("CardInfoSearch")]
        public CardResultSearch? ResultSearch { get; set; }

        /// <summary>
        /// The paging fields come from SearchEntitiesJson. CardDetails may be null when no cards
        /// match.
        /// </summary>
        public class CardResultSearch : SearchEntitiesJson
        {
            /// <summary>
            /// Lista dos cartões encontrados.
            /// </summary>
            [JsonProperty("CardInfo")]
            public List<CardDetails>? CardDetails { get; set; }
        }

        public class CardDetails
        {
            /// <summary>
            /// RE do usuário (NumeroDispositivo do Colaborador).
            /// </summary>
            [JsonProperty("employeeNo")]
            public string? PersonId { get; set; }

            /// <summary>
            /// Número do cartão.
            /// </summary>
            [JsonProperty("cardNo")]
            public string? CardCode { get; set; }

            /// <summary>
            /// Habilita a verificação do Leader Card.
            /// </summary>
            [JsonProperty("leaderCard")]
            public string? LeaderCard { get; set; }

            /// <summary>
            /// Tipo do cartão.
            /// </summary>
            [JsonProperty("cardType")]
            public CardType CardType { get; set; }
        }
    }
}
