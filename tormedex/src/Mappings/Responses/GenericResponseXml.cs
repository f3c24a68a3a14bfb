using System.Xml.Serialization;

namespace tormedex.src.Mappings.Responses
{
    /// <summary>
    /// The same status fields as GenericResponseJson, for routes that answer in XML under a
    /// ResponseStatus root.
    /// </summary>
    [XmlRoot("ResponseStatus")]
    public class GenericResponseXml
    {
        [XmlElement("requestURL")]
        public string? RequestURL { get; set; }

        /// <summary>
        /// código de status.
        /// OBS: para cadastro de ID de pessoa e impressões digitais, verifique a tabela de códigos de erro. Você pode definir um valor personalizado para essas informações para facilitar o processamento.
        /// Ponto de atenção quando inserir pessoa (/ISAPI/AccessControl/UserInfo/Setup?format = json) e status (7: retornando falha). Validação do equipamento, data de expiração ou validade menor que a data atual.
        /// </summary>
        [XmlElement("statusCode")]
        public int Status { get; set; }

        /// <summary>
        /// Descrição do código de resposta.
        /// </summary>
        [XmlElement("statusString")]
        public string StatusMessage { get; set; } = string.Empty;

        /// <summary>
        /// Código de resposta detalhado.
        /// </summary>
        [XmlElement("subStatusCode")]
        public string SubStatusMessage { get; set; } = string.Empty;

        /// <summary>
        /// código de retorno de erro (caso ocorra algum erro).
        /// </summary>
        [XmlElement("errorCode")]
        public int ErrorCode { get; set; }

        /// <summary>
        /// Mensagem de erro (caso ocorra algum erro).
        /// </summary>
        [XmlElement("errorMsg")]
        public string? ErrorMessage { get; set; }
    }
}
