namespace britero.src.Routes
{
    /// <summary>
    /// Rotas centralizadas da API. Use como constantes nas chamadas HTTP.
    /// </summary>
    public class ApiRoutes
    {
        /// <summary>
        /// Constants, so a changed path must also be changed where services write it out.
        /// </summary>
        public const string Employee = "/v1/funcionario";

        public const string EmployeeLoad = "/v1/cargaFuncionario";

        public const string UploadRegister = "/v1/registro";
    }
}
