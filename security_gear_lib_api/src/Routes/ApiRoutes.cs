/*
 * Versioned API endpoint paths; the services shown repeat these strings as literals.
 */
namespace security_gear_lib_api.src.Routes;

internal class ApiRoutes
{
    public const string HealthCheck = "/v1/health";
    public const string Auth = "/v1/autenticacao";
    public const string ApiInformation = "/v1/apiInfo";
}
