/*
 * Posts one device register to the register endpoint and returns the API's wrapped response.
 */
using britero.src.DTO;
using security_gear_lib_api.src.Api;
using security_gear_lib_api.src.DTO.Generics;

namespace britero.src.Services.Register
{
    public class RegisterService : IRegisterService

    {
        private readonly IServiceApi _serviceApi;

        public RegisterService(IServiceApi serviceApi) => _serviceApi = serviceApi;

        public async Task<ApiResponse<DTO.Register>?> PostRegisterAsync(DTO.Register register)
        {
            var responseApi = await _serviceApi.SendAsync<ApiResponse<DTO.Register>>(HttpMethod.Post, "/v1/registro", register);

            // A null response throws, so the nullable result is never null when the call returns.
            // Data inside the response is not checked.
            return responseApi ?? throw new Exception("Não foi possível sincronizar os registros na API! A resposta é nula ou inválida!");
        }
    }
}
