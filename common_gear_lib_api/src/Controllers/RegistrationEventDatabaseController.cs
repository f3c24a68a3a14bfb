/*
 * Saves registration events by handing each one to an injected RegistrationEvent repository, with
 * no validation here.
 */
using common_gear_lib_api.src.Infrastructure.Data.Repositories;
using common_gear_lib_api.src.Models;

namespace common_gear_lib_api.src.Controllers;

public class RegistrationEventDatabaseController
{
    private readonly IRepository<RegistrationEvent> _eventRepository;
    public RegistrationEventDatabaseController(IRepository<RegistrationEvent> eventRepository)
    {
        _eventRepository = eventRepository;
    }

    /// <summary>
    /// Awaits the insert, so a failure in AddAsync reaches the caller unhandled.
    /// </summary>
    public async Task SaveEventRegisterDatabase(RegistrationEvent registrationEvent)
    {
        await _eventRepository.AddAsync(registrationEvent);
    }
}
