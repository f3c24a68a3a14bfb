using security_gear_lib_api.src.Config;
using security_gear_lib_api.src.Enumerators;

namespace security_gear_lib_api.src.Compatibility
{
    /// <summary>
    /// Classe que gerencia compatibilidade entre as versões da Api SecurityLib com o DesktopModuleSave
    /// </summary>
    public static class ApiCompatibilityManager
    {
        /// <summary>
        /// Verifica o formato da imagem que será salvo com base no módulo
        /// </summary>
        public static bool IsNewModeSaveFace(string systemModule)
        {
            // An empty module always means the old mode.
            if (string.IsNullOrWhiteSpace(systemModule)) return false;
            // A missing or unparseable service version also means the old mode, never an
            // exception.
            if (!TryParseVersion(out var apiVersion) || apiVersion == null) return false;
            // Compared against the enum name, so the text must match "AkitaSoft" exactly, case
            // included. That module needs 1.6.0; every other module needs 1.4.1.
            if (systemModule == SystemModule.AkitaSoft.ToString()) return IsVersionGreaterOrEqual(apiVersion, new Version(1, 6, 0));
            return IsVersionGreaterOrEqual(apiVersion, new Version(1, 4, 1));
        }

        /// <summary>
        /// Realiza o parse correto para obter a versão da Api SecurityLib sem o sufixo no final, pegando somente os números da versão
        /// </summary>
        private static bool TryParseVersion(out Version? version)
        {
            version = null;
            var apiVersion = AppConfig.Instance.ApiVersion; 

            try
            {
                if (!string.IsNullOrEmpty(apiVersion))
                {
                    // Keeps only the part before the first '-'. Example: "1.5.2-beta" becomes
                    // "1.5.2".
                    var cleanedVersion = apiVersion.Split('-')[0];
                    // Version.Parse throws on text like "1" or "v1.2"; the catch turns that into
                    // false.
                    version = Version.Parse(cleanedVersion);
                    return true;
                }
            }
            catch
            {
                // Retorna false caso falhe
            }

            return false;
        }

        /// <summary>
        /// Método que verifica a compatibilidade entre a versão da Api SecurityLib com o módulo Ponto ou Akita
        /// </summary>
        private static bool IsVersionGreaterOrEqual(Version currentVersion, Version minimumVersion)
        {
            // Version compares missing parts as lower, so a missing build counts as 0 and 1.6
            // equals 1.6.0.
            return new Version(currentVersion.Major, currentVersion.Minor, Math.Max(currentVersion.Build, 0)) >= minimumVersion;
        }
    }
}
