/*
 * Fetches the server record; the result may be null.
 */
using common_gear_lib_api.src.DTO.Responses;

namespace common_gear_lib_api.src.Services.Server;

public interface IServerService
{
    Task<ServerResponse?> GetServerAsync();
}
