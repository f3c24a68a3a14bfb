/*
 * Checks that saving the same event or person twice leaves one row in the program's database.
 * Services are resolved from a fresh scope of the shared fixture, and the row counts are read with
 * a direct SQLite connection.
 */
using common_gear_lib_api.src.Controllers;
using common_gear_lib_api.src.Infrastructure.Data.Repositories;
using common_gear_lib_api.src.Models;
using Dapper;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace tests;

[Collection("program")]
public class RepositoryTests(ProgramFixture program)
{
    [Fact]
    public async Task An_event_or_a_person_saved_again_keeps_one_row()
    {
        // A new scope is used so the scoped repository and controller can be resolved.
        var services = program.Services.CreateScope().ServiceProvider;
        using var db = new SqliteConnection($"Data Source={Path.Combine(AppContext.BaseDirectory, "resources", "database", "HikvisionServiceDb.sqlite")}");

        // An event with no person, plate or device serial, read from the device a second time.
        var events = services.GetRequiredService<IRepository<RegistrationEvent>>();
        var time = new DateTimeOffset(2026, 1, 2, 3, 4, 5, TimeSpan.FromHours(-3));
        // Both calls add an identical event for device 9, which has no other events.
        for (int i = 0; i < 2; i++)
            await events.AddAsync(new RegistrationEvent { DeviceId = 9, EventDateTime = time, AccessType = "1" });
        // Despite the two AddAsync calls, one row exists.
        Assert.Equal(1, db.ExecuteScalar<int>("SELECT COUNT(*) FROM EVENTOS WHERE cod_relogio = 9"));

        // A person already stored, sent again under a changed name.
        var people = services.GetRequiredService<PeopleController>();
        await people.SavePeopleDatabase(new People { PersonId = 9001, EmployeeId = 9001, Name = "Dora Reis", Cpf = 11122233344 });
        // The second save changes only the name. The count proves it updated the stored row
        // instead of adding one.
        await people.SavePeopleDatabase(new People { PersonId = 9001, EmployeeId = 9001, Name = "Dora Reis Lima", Cpf = 11122233344 });
        Assert.Equal(1, db.ExecuteScalar<int>("SELECT COUNT(*) FROM PESSOAS WHERE cod_pessoa = 9001"));
    }
}
