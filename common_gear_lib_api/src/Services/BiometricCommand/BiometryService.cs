/*
 * Wraps the remote API's biometric-command and person-photo endpoints behind IBiometryService,
 * sending every call through the injected IServiceApi. The GET and the single POST unwrap the Data
 * list of a typed ApiResponse. The batch POST and the remote face upload return the raw dynamic
 * response unchanged. Each method turns a null result into an exception, and the class keeps no
 * state beyond the API client.
 */
using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.DTO.Requests;
using common_gear_lib_api.src.DTO.Responses.BiometricCommand;
using common_gear_lib_api.src.Routes;
using security_gear_lib_api.src.Api;
using security_gear_lib_api.src.DTO.Generics;
using System.Net.Http;

namespace common_gear_lib_api.src.Services.BiometricCommand
{
    public class BiometryService : IBiometryService
    {
        private IServiceApi _ServiceApi { get; set; }

        public BiometryService(IServiceApi serviceApi) => _ServiceApi = serviceApi;

        public async Task<List<GetBiometricCommand>> GetBiometricCommandAsync(PersonData person)
        {
            // The person's id and biometrics type are passed to the endpoint as named parameters
            // under the API's own keys.
            var endpoint = EndpointBuilder.Build("/v1/comandoBiometria", new Dictionary<string, object>
            {
                { "codPessoa", person.PersonId },
                { "tipoBiometriaAcesso", person.BiometricsType },
            });

            ApiResponse<GetBiometricCommand> responseApi = await _ServiceApi.SendAsync<ApiResponse<GetBiometricCommand>>(HttpMethod.Get, endpoint);

            // A null response and a response with null Data both throw, while an empty list is
            // returned as is; the message embeds the endpoint for tracing.
            return responseApi?.Data ?? throw new Exception("Resposta inválida da API referente a requisição \"" + endpoint + "\"");
        }

        public async Task<List<PostFacialBiometricsCommand>> PostBiometricsCommandAsync(BiometricsCommand biometricsCommand)
        {
            // This uses the same route as the GET, told apart only by the POST method, with the
            // command object as the request body.
            ApiResponse<PostFacialBiometricsCommand> responseApi = await _ServiceApi.SendAsync<ApiResponse<PostFacialBiometricsCommand>>(HttpMethod.Post, $"/v1/comandoBiometria", biometricsCommand);

            return responseApi?.Data ?? throw new Exception("Não foi possível enviar as biometrias para a API. A resposta é nula ou inválida!");
        }

        public async Task<dynamic> PostBiometricsCommandBatchAsync(BiometricsCommandBatch biometricsCommandBatch)
        {
            dynamic responseApi = await _ServiceApi.SendAsync<dynamic>(HttpMethod.Post, $"/v1/comandoBiometria/incluirLote", biometricsCommandBatch);

            // Only a null result throws; because the result is dynamic, no success flag or payload
            // shape is checked here.
            return responseApi ?? throw new Exception("Não foi possível enviar o lote de biometrias para a API. A resposta é nula ou inválida!");
        }

        public async Task<dynamic> PostRemotelyCapturedFaceAsync(RemotelyCapturedFace remotelyCapturedFace)
        {
            // The captured face object is posted as the body to the person-photo route.
            dynamic responseApi = await _ServiceApi.SendAsync<dynamic>(HttpMethod.Post, "/v1/fotoPessoa", remotelyCapturedFace);

            return responseApi ?? throw new Exception("Não foi possível enviar para a API a imagem da face capturada remotamente. A resposta é nula ou inválida!");
        }
    }
}
