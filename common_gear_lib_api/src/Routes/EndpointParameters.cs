/*
 * Query parameter names for API routes; several match JsonProperty names in the request DTOs, such
 * as codRelogio and codPessoa.
 */
namespace common_gear_lib_api.src.Routes;

public static class EndpointParameters
{
    public const string ServerId = "codServidor";
    public const string DeviceId = "codRelogio";
    public const string DeviceModel = "tipoModelo";
    public const string PersonId = "codPessoa";
    public const string BiometricsType = "tipoBiometriaAcesso";
    public const string CommandStatus = "statusEnvio";
    public const string Status = "status";
    public const string LicensePlate = "placa";
}
