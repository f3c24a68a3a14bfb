namespace telnodor.src.Routes
{
    /// <summary>
    /// Relative paths on the central access-control service.
    /// </summary>
    public static class ApiRoutes
    {
        // Endpoints relacionados à administração do sistema
        public const string GetLicensePlates = "/v1/veiculo";

        // Endpoints relacionados aos eventos de acesso
        public const string PostVehicleAccess = "/v1/veiculo/inserirAcesso";
        /// <summary>
        /// Person access events go to a separate endpoint from vehicle access events.
        /// </summary>
        public const string PostPersonAccess = "/v1/acessoPessoa";
        
        // Endpoints relacionados à integração com dispositivos e atualizações em tempo real
        public const string AccessValidation = "/v1/validacao";
        /// <summary>
        /// Used by the change-area service.
        /// </summary>
        public const string PostChangeArea = "/v1/atualizaArea";
    }
}
