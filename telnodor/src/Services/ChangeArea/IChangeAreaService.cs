/*
 * Posts an area change and returns a ChangeArea result, which may be null.
 */
using telnodor.src.DTO;

namespace telnodor.src.Services.ChangeArea
{
    public interface IChangeAreaService
    {
        Task<DTO.ChangeArea?> PostChangeAreaAsync(DTO.ChangeArea changeArea);
    }
}
