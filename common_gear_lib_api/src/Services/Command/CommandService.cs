/*
 * Reads and writes device commands through the REST API on the "/v1/comandoRelogio" route. A GET
 * filters by device id and send status as query parameters. POST inserts and PUT updates by
 * sending the command as the body. Each call unwraps the list in ApiResponse.Data and throws when
 * the response or its Data is null, so callers never receive null, though they can get an empty
 * list.
 */
using System.Net.Http;
using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.Routes;
using security_gear_lib_api.src.Api;
using security_gear_lib_api.src.DTO.Generics;

namespace common_gear_lib_api.src.Services.Command;

public class CommandService(IServiceApi serviceApi) : ICommandService
{
    public async Task<List<DTO.Command>> GetDeviceCommandAsync(int deviceId, int commandStatus)
    {
        // Both filters are always sent, so every call must supply a status value.
        var endpoint = EndpointBuilder.Build("/v1/comandoRelogio", new Dictionary<string, object>
        {
            { "codRelogio", deviceId },
            { "statusEnvio", commandStatus }
        });

        var responseApi = await serviceApi.SendAsync<ApiResponse<DTO.Command>>(HttpMethod.Get, endpoint);

        return responseApi?.Data ??
               throw new Exception(
                   $"Não foi possível obter os comandos \"{commandStatus}\" da API! A resposta é nula ou inválida!");
    }

    public async Task<List<DTO.Command>> PostDeviceCommandAsync(DTO.Command deviceCommand)
    {
        var responseApi = await serviceApi.SendAsync<ApiResponse<DTO.Command>>(
            HttpMethod.Post,
            "/v1/comandoRelogio",
            deviceCommand);

        return responseApi?.Data ??
               throw new Exception(
                   $"Não foi possível inserir o comando na API! A resposta é nula ou inválida!");
    }

    public async Task<List<DTO.Command>> PutDeviceCommandAsync(DTO.Command deviceCommand)
    {
        var responseApi = await serviceApi.SendAsync<ApiResponse<DTO.Command>>(
            HttpMethod.Put,
            "/v1/comandoRelogio",
            deviceCommand);

        return responseApi?.Data ??
               throw new Exception(
                   $"Não foi possível atualizar o comando na API! A resposta é nula ou inválida!");
    }
}
