using britero.src.DTO;
using security_gear_lib_api.src.Api;
using security_gear_lib_api.src.DTO.Generics;
using common_gear_lib_api.src.Routes;
using britero.src.Routes;

namespace britero.src.Services.Employee
{
    public class EmployeeService : IEmployeeService
    {
        private readonly IServiceApi _serviceApi;

        /// <summary>
        /// Construtor do EmployeeService.
        /// </summary>
        public EmployeeService(IServiceApi serviceApi) => _serviceApi = serviceApi;

        /// <summary>
        /// Obtem o cadastro do funcionário da API.
        /// </summary>
        /// <exception cref="Exception"></exception>
        public async Task<List<DTO.Employee>> GetEmployeeAsync(int personId)
        {
            // The person id is sent as the codPessoa parameter, while the returned records are
            // keyed by codFuncionario.
            var endpoint = EndpointBuilder.Build(ApiRoutes.Employee, new Dictionary<string, object>
            {
                { "codPessoa", personId }
            });

            var responseApi = await _serviceApi.SendAsync<ApiResponse<DTO.Employee>>(HttpMethod.Get, endpoint);

            // The API answers with a list even for one person; a null response or null Data
            // throws, but an empty list is returned as is.
            return responseApi?.Data is not null ? responseApi.Data : throw new Exception("Não foi possível obter os dados do funcionaário da API! A resposta é nula ou inválida!");
        }

        /// <summary>
        /// Obtem a lista de cargas de cadastros de funcionários da API.
        /// </summary>
        /// <exception cref="Exception"></exception>
        public async Task<List<EmployeeLoad>> GetEmployeeLoadAsync(int deviceId, int? status = null)
        {
            // The device id is always sent; the status filter is optional.
            var parameters = new Dictionary<string, object>
            {
                { "codRelogio", deviceId },
            };

            // Pending is 0, so any given status is sent; only a null status requests every load
            // for the device.
            if (status.HasValue)
                parameters.Add("status", status);

            var endpoint = EndpointBuilder.Build(ApiRoutes.EmployeeLoad, parameters);

            // A null response or null Data throws instead of returning an empty list, so callers
            // can tell a failed call from no pending loads.
            var responseApi = await _serviceApi.SendAsync<ApiResponse<EmployeeLoad>>(HttpMethod.Get, endpoint);

            return responseApi?.Data is not null ? responseApi.Data : throw new Exception("Não foi possível obter a lista de cargas de cadastros de funcionários da API! A resposta é nula ou inválida!");
        }

        /// <summary>
        /// Atualiza a lista de cargas de cadastros de funcionários da API.
        /// </summary>
        /// <exception cref="Exception"></exception>
        public async Task<List<EmployeeLoad>> PutEmployeeLoadAsync(EmployeeLoad employee)
        {
            // The endpoint is written out here and must match ApiRoutes.EmployeeLoad.
            var responseApi = await _serviceApi.SendAsync<ApiResponse<EmployeeLoad>>(HttpMethod.Put, "/v1/cargaFuncionario", employee);

            // The updated load comes back inside a list; null Data throws.
            return responseApi?.Data is not null ? responseApi.Data : throw new Exception("Não foi possível atualizar a lista de cargas de cadastros de funcionários da API! A resposta é nula ou inválida!");
        }
    }
}
