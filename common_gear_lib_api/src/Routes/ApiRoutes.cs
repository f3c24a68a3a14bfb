/*
 * Relative route paths for the server API, each under /v1. EndpointBuilder.Build takes such a path
 * and appends an optional query string.
 */
using System.Runtime.CompilerServices;

namespace common_gear_lib_api.src.Routes
{
    internal class ApiRoutes
    {
        public const string GetServer = "/v1/servidor";
        public const string CheckLicense = "/v1/equipamentos/conferirLicenca";
        public const string GetDevices = "/v1/equipamentos";
        public const string PutDeviceInfo = "/v1/equipamentos/info";
        public const string PutDeviceStatus = "/v1/equipamentos/status";
        public const string DeviceCommand = "/v1/comandoRelogio";
        public const string BiometricCommand = "/v1/comandoBiometria";
        /// <summary>
        /// Sub-path of BiometricCommand, so both routes share the /v1/comandoBiometria prefix.
        /// </summary>
        public const string BiometricCommandBatch = "/v1/comandoBiometria/incluirLote";
        public const string PostRemotelyCapturedFace = "/v1/fotoPessoa";
        public const string GetPerson = "/v1/pessoa";
        public const string ListPeopleDevice = "/v1/listaPessoaRelogio";
    }
}
