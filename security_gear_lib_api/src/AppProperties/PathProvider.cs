namespace security_gear_lib_api.src.AppProperties
{
    /// <summary>
    /// Classe mantém o caminhos para caminho estáticos utilizados nas aplicações, sendo service e/ou desktop
    /// </summary>
    internal class PathProvider
    {
        /// <summary>
        /// Caminho base da aplicação
        /// </summary>
        private static readonly string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Caminho base do diretório de configuração
        /// </summary>
        public static readonly string ConfigFileDirectory = Path.Combine(BaseDirectory, "security-gear-lib-apiConfig");

        /// <summary>
        /// Caminho completo do arquivo de configuração application.json
        /// </summary>
        public static readonly string ConfigFilePath = Path.Combine(ConfigFileDirectory, "application.json");

        /// <summary>
        /// Caminho base do diretório de logs
        /// </summary>
        public static readonly string LogDirectoryPath = Path.Combine(BaseDirectory, "logs");

        /// <summary>
        /// Caminho completo do arquivo de log
        /// </summary>
        public static readonly string LogFile = Path.Combine(LogDirectoryPath, "AppLog_.log");
    }
}
