using Dapper;
using Microsoft.Data.Sqlite;
using security_gear_lib_api.src.Enumerators;
using stubs.Device;
using Xunit;

namespace tests;

[Collection("program")]
public class EventBackupTests(ProgramFixture program)
{
    [Theory]
    [InlineData(208, SystemModule.AkitaSoft, 7001)]
    [InlineData(103, SystemModule.PontoSoft, 7101)]
    public async Task The_device_events_from_the_date_are_saved_once_each_as_pending(int code, SystemModule module, int serial)
    {
        // The device's clock is 3 hours behind UTC (fusoHorario -180); the backup starts at midnight
        // of the given day there and ends now.
        var now = DateTimeOffset.UtcNow.ToOffset(TimeSpan.FromHours(-3));
        // This is yesterday in device time, in dd/MM/yyyy, the form the command takes.
        var since = now.AddDays(-1).ToString("dd/MM/yyyy");
        using var db = new SqliteConnection($"Data Source={Path.Combine(AppContext.BaseDirectory, "resources", "database", "HikvisionServiceDb.sqlite")}");
        // An event the device posted live, saved before the backup that finds it again.
        int live = await program.Post(1, new { kind = "access", minor = 75, cardNo = "100100", employeeNo = "1001", time = now.AddHours(-3).ToString("yyyy-MM-ddTHH:mm:sszzz") });
        // The live event must stay a single row after both backups.
        int LiveRows() => db.ExecuteScalar<int>("SELECT COUNT(*) FROM EVENTOS WHERE cod_relogio = 1 AND cod_evento_equipamento = @live", new { live });
        await ProgramFixture.WaitFor(() => LiveRows() == 1);
        var device = program.Device(1);
        // The third event is 3 days old, before the start date, so the backup skips it.
        lock (device.Sync)
            device.Events.AddRange([
                new AccessEvent { Minor = 75, Time = now.AddHours(-2).ToString("yyyy-MM-ddTHH:mm:sszzz"), CardNo = "100100", EmployeeNoString = "1001", Name = "Ana Souza", SerialNo = serial },
                new AccessEvent { Minor = 1, Time = now.AddHours(-1).ToString("yyyy-MM-ddTHH:mm:sszzz"), CardNo = "100200", EmployeeNoString = "1002", Name = "Bruno Lima", SerialNo = serial + 1 },
                new AccessEvent { Minor = 75, Time = now.AddDays(-3).ToString("yyyy-MM-ddTHH:mm:sszzz"), CardNo = "100300", EmployeeNoString = "1003", Name = "Carla Dias", SerialNo = serial + 2 }]);

        // Run twice, and the second run must not add rows.
        Assert.Equal(3, (await program.Run(1, code, since, module)).StatusEnvio);
        Assert.Equal(3, (await program.Run(1, code, since, module)).StatusEnvio);
        // A date in yyyy-MM-dd is rejected.
        var bad = await program.Run(1, code, now.ToString("yyyy-MM-dd"), module);

        Assert.Equal(1, LiveRows());
        var saved = db.Query<(int Serial, int Person, int Status)>(
            "SELECT cod_evento_equipamento, cod_pessoa, status_sincronizacao FROM EVENTOS WHERE cod_relogio = 1 AND cod_evento_equipamento IN @Serials",
            new { Serials = new[] { serial, serial + 1, serial + 2 } }).ToList();
        // Only the two events inside the range are saved, once each.
        Assert.Equal([(serial, 1001), (serial + 1, 1002)], saved.Select(e => (e.Serial, e.Person)).Order());
        // Pending as saved, unless the upload routine has sent them since.
        Assert.All(saved, e => Assert.True(e.Status == 0 || program.Store.AccessRecords.Any(r => r.CodPessoa == e.Person)));
        Assert.Equal((9, "Falha ao formatar a data parametrizada! Insira a data no formato \"dd/MM/yyyy\"!"), (bad.StatusEnvio, bad.DescrErro));
    }
}
