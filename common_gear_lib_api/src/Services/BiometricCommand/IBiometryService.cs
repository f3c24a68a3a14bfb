/*
 * Contract for reading a person's biometric commands and for posting single biometrics, batches
 * and remotely captured faces.
 */
using common_gear_lib_api.src.DTO.Requests;
using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.DTO.Responses.BiometricCommand;

namespace common_gear_lib_api.src.Services.BiometricCommand;

public interface IBiometryService
{
    Task<List<GetBiometricCommand>> GetBiometricCommandAsync(PersonData person);
    /// <summary>
    /// A single post returns facial confirmations, while the batch and face posts return untyped
    /// dynamic results.
    /// </summary>
    Task<List<PostFacialBiometricsCommand>> PostBiometricsCommandAsync(BiometricsCommand biometricsCommand);
    Task<dynamic?> PostBiometricsCommandBatchAsync(BiometricsCommandBatch biometricsCommandBatch);
    Task<dynamic?> PostRemotelyCapturedFaceAsync(RemotelyCapturedFace remotelyCapturedFace);
}
