/*
 * Saves People records through an injected generic repository and adds no checks of its own.
 */
using common_gear_lib_api.src.Infrastructure.Data.Repositories;
using common_gear_lib_api.src.Models;

namespace common_gear_lib_api.src.Controllers;

public class PeopleController
{
    private readonly IRepository<People> _peopleRepository;
    public PeopleController(IRepository<People> peopleRepository)
    {
        _peopleRepository = peopleRepository;
    }

    /// <summary>
    /// Awaits AddAsync, so any repository exception reaches the caller.
    /// </summary>
    public async Task SavePeopleDatabase(People people)
    {
        await _peopleRepository.AddAsync(people);
    }
}
