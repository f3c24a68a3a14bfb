/*
 * Lists devices only after the API reports a usable license, and sends device info and status
 * updates. GetDevicesAsync checks the license through ILicenseService, requires a non-zero server
 * id from AppConfig, and builds a query that varies by system module. It deserializes the response
 * into the caller's type T. The two PUT methods post their DTO to an info or status sub-route and
 * throw on a null response.
 */
using System.Net.Http;
using common_gear_lib_api.src.Config;
using common_gear_lib_api.src.DTO.Requests;
using common_gear_lib_api.src.Exceptions;
using common_gear_lib_api.src.Routes;
using common_gear_lib_api.src.Services.License;
using security_gear_lib_api.src.Api;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;

namespace common_gear_lib_api.src.Services.Device;

public class DeviceService(IServiceApi serviceApi, ILicenseService licenseService) : IDeviceService
{
    private const string ClassName = "DeviceService";

    public async Task<T> GetDevicesAsync<T>()
    {
        var validLicense = await licenseService.GetCheckLicenseAsync() ??
                           throw new InvalidLicenseException(
                               "Sem validação da licença pois a resposta da requisição está nula ou inválida!");

        // licencaValida is read by dynamic binding on whatever object the license call returned.
        string license = validLicense?.licencaValida ??
                         throw new InvalidLicenseException(
                             "Retorno obtido mas o atributo indicativo da licença é nulo!");

        // Only the exact, case-sensitive value "N" is rejected. Any other non-null value, such as
        // "S" or "n", is treated as valid.
        if (license.Equals("N"))
        {
            AppLogger.SendLog(ClassName, "Licença inválida!", LogType.FATAL);
            throw new InvalidLicenseException();
        }

        AppLogger.SendLog(ClassName, $"Licença é válida? {license}. A licença é válida e poderá listar os dispositivos!",
            LogType.INFORMATION);

        var config = AppConfig.Instance;

        var serverId = config.ServerId;
        if (serverId == 0)
            throw new Exception("O código do servidor é inválido!");

        // The model type is used only for AkitaSoft. It falls back to "HV" when the configuration
        // leaves it null.
        var deviceModelType = config.DeviceModelType ?? "HV";

        var parameters = new Dictionary<string, object>
        {
            { "codServidor", serverId }
        };

        // For other modules the request is filtered by server alone. For AkitaSoft with server 7,
        // for example, the query carries codServidor=7 and tipoModelo=HV.
        if (config.SystemModule == SystemModule.AkitaSoft)
            parameters.Add("tipoModelo", deviceModelType);

        var endpoint = EndpointBuilder.Build("/v1/equipamentos", parameters);

        var responseApi = await serviceApi.SendAsync<T>(HttpMethod.Get, endpoint);

        return responseApi ?? throw new Exception("Resposta inesperada da API ao obter a lista de dispositivos!");
    }

    public async Task<dynamic> PutDeviceInfoAsync(DeviceInfo deviceInfo)
    {
        dynamic? responseApi = await serviceApi.SendAsync<dynamic>(
            HttpMethod.Put,
            "/v1/equipamentos/info",
            deviceInfo);

        return responseApi ?? throw new Exception("Não foi possível inserir as informações do equipamento na API!");
    }

    public async Task<dynamic> PutDeviceStatusAsync(DeviceStatus deviceStatus)
    {
        dynamic? responseApi = await serviceApi.SendAsync<dynamic>(
            HttpMethod.Put,
            "/v1/equipamentos/status",
            deviceStatus);

        return responseApi ??
               throw new Exception("Não foi possível atualizar o status atual do equipamento na API!");
    }
}
