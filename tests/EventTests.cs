using System.Net.Http.Json;
using britero.src.Controllers;
using Dapper;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using security_gear_lib_api.src.Enumerators;
using stubs.Device;
using telnodor.src.Controllers;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;
using AppConfig = common_gear_lib_api.src.Config.AppConfig;

namespace tests;

/// <summary>
/// Only one upload routine may run in a process, as the program starts the one of its module: the
/// PontoSoft pass runs first, alone, then the AkitaSoft routine starts and keeps running.
/// </summary>
public class ByName : ITestCaseOrderer
{
    /// <summary>
    /// Sorts by method name, so A_ runs first, then B_, then names starting with later letters such
    /// as Events_ and Remote_.
    /// </summary>
    public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase => testCases.OrderBy(t => t.TestMethod.Method.Name);
}

/// <summary>
/// The "program" collection hands this class the shared ProgramFixture, and xUnit runs no two tests
/// of one collection in parallel. The orderer is named by type and assembly.
/// </summary>
[Collection("program")]
[TestCaseOrderer("tests.ByName", "Tests")]
public class EventTests(ProgramFixture program)
{
    /// <summary>
    /// A null cod_pessoa becomes 0 in Person, so events with no person can still be compared as
    /// plain ints.
    /// </summary>
    private record Row(int Serial, int Person, string? Plate, string? Picture, int Status);

    private static List<Row> Rows(string where, object args)
    {
        using var db = new SqliteConnection($"Data Source={Path.Combine(AppContext.BaseDirectory, "resources", "database", "HikvisionServiceDb.sqlite")}");
        // The tuple is filled by column position, so the SELECT order must match the Row
        // constructor.
        return db.Query<(int, int?, string?, string?, int)>($"SELECT cod_evento_equipamento, cod_pessoa, placa, foto, status_sincronizacao FROM EVENTOS WHERE {where}", args)
            .Select(r => new Row(r.Item1, r.Item2 ?? 0, r.Item3, r.Item4, r.Item5)).ToList();
    }

    [Fact]
    public async Task A_PontoSoft_punches_are_sent_with_the_person_cpf_and_a_resent_one_ends_already_synchronized()
    {
        // Command 108 runs on device 1 under PontoSoft and must end with status 3, the one Run
        // treats as success, before any punch is posted.
        Assert.Equal(3, (await program.Run(1, 108, module: SystemModule.PontoSoft)).StatusEnvio);
        // The "s" format writes local time as yyyy-MM-ddTHH:mm:ss with no offset, half an hour in
        // the past.
        var time = DateTimeOffset.Now.AddMinutes(-30).ToString("s");
        // Minor 75 is a facial-biometric access. The returned value is the device's serialNo,
        // which is stored as cod_evento_equipamento.
        int first = await program.Post(1, new { kind = "access", minor = 75, cardNo = "100100", time });
        int second = await program.Post(1, new { kind = "access", minor = 75, cardNo = "100200", time });
        int[] serials = [first, second];
        // Waits until both punches are stored. Without this, the passes below could run before the
        // rows exist.
        await ProgramFixture.WaitFor(() => Rows("cod_relogio = 1 AND cod_evento_equipamento IN @serials", new { serials }).Count == 2);

        // The pass reads the module from the shared settings object, so it has to be PontoSoft
        // while the passes run.
        AppConfig.Instance.SystemModule = SystemModule.PontoSoft;
        try
        {
            // The passes of the PontoSoft routine: over Pending events, then, as if the first
            // punch's answer had been lost, over ApiError ones.
            var pass = typeof(RegisterEventController).GetMethod("PostAccessEvent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!;
            // The pass is private, so it is called through reflection. The status argument picks
            // which stored events it reads and sends.
            var controller = program.Services.GetRequiredService<RegisterEventController>();
            await (Task<List<object>?>)pass.Invoke(controller, [common_gear_lib_api.src.Enumerators.EventSynchronizationStatus.Pending])!;
            // After the Pending pass, both punches show status 1.
            Assert.Equal([1, 1], Rows("cod_relogio = 1 AND cod_evento_equipamento IN @serials", new { serials }).Select(r => r.Status));
            // Only the first punch's status is rewritten to 2, so the ApiError pass below resends
            // just that one.
            using (var db = new SqliteConnection($"Data Source={Path.Combine(AppContext.BaseDirectory, "resources", "database", "HikvisionServiceDb.sqlite")}"))
                db.Execute("UPDATE EVENTOS SET status_sincronizacao = 2 WHERE cod_relogio = 1 AND cod_evento_equipamento = @first", new { first });
            await (Task<List<object>?>)pass.Invoke(controller, [common_gear_lib_api.src.Enumerators.EventSynchronizationStatus.ApiError])!;
        }
        finally
        {
            // The module is restored even if a pass throws, because every later test expects
            // AkitaSoft.
            AppConfig.Instance.SystemModule = SystemModule.AkitaSoft;
        }

        // Keyed by serial. The two device serials are distinct, so ToDictionary cannot meet a
        // duplicate key.
        var rows = Rows("cod_relogio = 1 AND cod_evento_equipamento IN @serials", new { serials }).ToDictionary(r => r.Serial);
        // The resent punch carries the same uuid, so the server refuses it as already held.
        Assert.Equal(5, rows[first].Status);
        // The second punch was not marked again, so it keeps the status 1 it got from the first
        // pass.
        Assert.Equal(1, rows[second].Status);
        // The picture path stored with the event must point to a file that exists on disk.
        Assert.True(File.Exists(rows[first].Picture), rows[first].Picture);
        // Single proves the resend added no second punch on the server for card 100100.
        Assert.Single(program.Store.Punches, p => p.Cpf == 12345678909 && p.CodCartao == 100100);
        Assert.Contains(program.Store.Punches, p => p.Cpf == 98765432100 && p.CodCartao == 100200);
    }

    [Fact]
    public async Task B_AkitaSoft_access_and_vehicle_events_are_stored_and_sent_by_the_repeating_routine()
    {
        // Command 201 runs on device 1 in the default AkitaSoft module.
        Assert.Equal(3, (await program.Run(1, 201)).StatusEnvio);
        // The repeating routine is started from a fresh scope.
        program.Services.CreateScope().ServiceProvider.GetRequiredService<AccessEventController>().TaskSynchronizeRegisters();
        await Task.Delay(1000); // its first pass has run: what comes now is sent by a later one.
        // Twenty minutes in the past, with the same "s" format as the PontoSoft test.
        var time = DateTimeOffset.Now.AddMinutes(-20).ToString("s");
        int ana = await program.Post(1, new { kind = "access", minor = 75, cardNo = "100100", time });
        // Minor 1 is an authorized-card access, so both kinds of access event are covered.
        int bruno = await program.Post(1, new { kind = "access", minor = 1, cardNo = "100200", time });
        // Device 2 posts a vehicle event and device 5 an ANPR one. Their serials are not kept,
        // because the check is made by plate.
        await program.Post(2, new { kind = "vehicle", plate = "ABC1D23", time });
        await program.Post(5, new { kind = "anpr", plate = "TST5A01", time });

        await ProgramFixture.WaitFor(() => program.Store.VehicleAccessRecords.Count(v => v.PlacaVeiculo is "ABC1D23" or "TST5A01") == 2
                                        && Rows("cod_relogio = 1 AND cod_evento_equipamento IN @serials AND status_sincronizacao = 1", new { serials = new[] { ana, bruno } }).Count == 2, 40);
        // Both minors, 75 and 1, must arrive with access status "41" and the person and card codes
        // of the server data.
        Assert.Contains(program.Store.AccessRecords, a => a is { CodPessoa: 1001, CodCartao: 100100, StatusAcesso: "41" });
        Assert.Contains(program.Store.AccessRecords, a => a is { CodPessoa: 1002, CodCartao: 100200, StatusAcesso: "41" });
        // Distinct and Order make the check independent of repeated rows and of storage order.
        Assert.Equal(["ABC1D23", "TST5A01"], Rows("placa IN ('ABC1D23', 'TST5A01')", new { }).Select(r => r.Plate).Distinct().Order());
    }

    [Fact]
    public async Task Remote_validation_answers_the_device_as_the_server_decides()
    {
        Assert.Equal(3, (await program.Run(1, 201)).StatusEnvio);
        var device = program.Device(1);

        int granted = await program.Post(1, new { kind = "access", minor = 75, cardNo = "100100", remoteCheck = true });
        int refused = await program.Post(1, new { kind = "access", minor = 75, cardNo = "100300", remoteCheck = true });

        // The answers may come in either order, so the wait needs both.
        await ProgramFixture.WaitFor(() => device.RemoteChecks.Any(r => r.SerialNo == refused) && device.RemoteChecks.Any(r => r.SerialNo == granted));
        Assert.Equal("success", device.RemoteChecks.Single(r => r.SerialNo == granted).CheckResult);
        // A refusal carries "failed" and the Info text sent back to the device.
        Assert.Equal(("failed", "Acesso negado"), (device.RemoteChecks.Single(r => r.SerialNo == refused).CheckResult, device.RemoteChecks.Single(r => r.SerialNo == refused).Info));
    }

    [Fact]
    public async Task Events_before_the_deployment_or_from_an_unmanaged_address_are_not_saved()
    {
        var stranger = DeviceApp.Build(["--address", "127.0.0.9", "--port", "8089"]);
        await stranger.StartAsync();
        try
        {
            var state = stranger.Services.GetRequiredService<DeviceState>();
            // Pointing it at device 1's receiver sends its events to the same program event
            // server.
            state.EventReceiver = program.Device(1).EventReceiver;
            using var http = new HttpClient();
            // The stranger's post itself succeeds. The test checks only that no row comes of it.
            Assert.True((await http.PostAsJsonAsync(stranger.Urls.First() + "/stub/events", new { kind = "access", minor = 75, cardNo = "100100" })).IsSuccessStatusCode);
            // A fixed timestamp earlier than the deployment. This event must be dropped.
            int old = await program.Post(1, new { kind = "access", minor = 75, cardNo = "100100", time = "2025-06-01T08:00:00-03:00" });
            int now = await program.Post(1, new { kind = "access", minor = 75, cardNo = "100200" });

            // The earlier event was posted first, so once the current one is stored it has already
            // been handled and dropped.
            await ProgramFixture.WaitFor(() => Rows("cod_relogio = 1 AND cod_evento_equipamento = @now", new { now }).Count == 1);
            Assert.Empty(Rows("cod_relogio = 1 AND cod_evento_equipamento = @old", new { old }));
            // The program logs the unknown address instead of saving its event.
            Assert.Contains("O dispositivo de IP 127.0.0.9 que gerou eventos nesse servidor não foi encontrado", ProgramFixture.Log());
        }
        finally
        {
            // Stopped in finally, so its port is freed even when an assert fails.
            await stranger.StopAsync();
        }
    }
}
