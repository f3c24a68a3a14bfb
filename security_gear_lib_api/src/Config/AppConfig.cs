using Newtonsoft.Json;
using security_gear_lib_api.src.Enumerators;

namespace security_gear_lib_api.src.Config
{
    /// <summary>
    /// Classe responsável por armazenar e gerenciar as configurações da aplicação (no caso application.json)
    /// Contendo informações da aplicação, como URL da API, credenciais de acesso, configurações de log e
    /// até informações da própria API mesmo como: nome e versão.
    /// </summary>
    internal class AppConfig
    {
        #region Variables
        /// <summary>
        /// URL da Api da Security para requisições
        /// </summary>
        [JsonProperty("urlApi")]
        public string? ApiUrl { get; set; }

        /// <summary>
        /// Login do serviço na API
        /// </summary>
        [JsonProperty("login")]
        public string? Login { get; set; }

        /// <summary>
        /// Senha do serviço na API
        /// </summary>
        [JsonProperty("password")]
        public string? Password { get; set; }

        /// <summary>
        /// Tipo de log da aplicação, sendo: INFORMATION, DEBUG, DEV, ERROR, WARNING, FATAL
        /// </summary>
        [JsonProperty("logType")]
        public LogType LogType { get; set; }

        /// <summary>
        /// Tempo de validade dos arquivos de logs da aplicação
        /// </summary>
        [JsonProperty("logDuration")]
        public int ValidityLogFiles { get; set; }

        /// <summary>
        /// Nome da API da Security que a aplicação está usando
        /// </summary>
        [JsonProperty("apiName")]
        public string? ApiName { get; set; }

        /// <summary>
        /// Versão da API da Security que a aplicação está usando
        /// </summary>
        [JsonProperty("apiVersion")]
        public string? ApiVersion { get; set; }

        /// <summary>
        /// Propriedade estática para acessar a instância única da classe, nesse caso o application.json
        /// </summary>
        private static AppConfig? _instance;

        /// <summary>
        /// Lock para garantir que apenas uma instância seja criada de maneira atômica
        /// </summary>
        private static readonly object _lock = new object();
        #endregion Variables

        /// <summary>
        /// Propriedade estática para acessar a instância única da classe no caso o json
        /// </summary>
        public static AppConfig Instance
        {
            get
            {
                // The getter never takes the lock, so two first readers can each create an
                // instance. A fresh default instance has a null ApiUrl and ApiVersion until
                // UpdateSettings runs.
                return _instance ?? (_instance = new AppConfig());
            }
        }

        /// <summary>
        /// Atualiza as configurações da instância com as novas configurações fornecidas.
        /// </summary>
        /// <param name="newSettings">Novo objeto AppConfig com as configurações atualizadas</param>
        public static void UpdateSettings(AppConfig newSettings)
        {
            lock (_lock)
            {
                // Replaces the whole object, so a reference captured earlier keeps the old
                // settings.
                _instance = newSettings;
            }
        }
    }
}
