using Dapper;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using security_gear_lib_api.src.Enumerators;
using Xunit;

namespace tests;

[Collection("program")]
public class CommandTests(ProgramFixture program)
{
    [Theory]
    [InlineData(200, SystemModule.AkitaSoft)]
    [InlineData(100, SystemModule.PontoSoft)]
    public async Task The_date_time_command_sets_the_device_clock(int code, SystemModule module)
    {
        // The clock is cleared first, so the assert below shows that this command set it, not an
        // earlier run.
        program.Device(1).LocalTime = null;

        // Code 200 under AkitaSoft and code 100 under PontoSoft give the same command. A run that
        // succeeded ends with StatusEnvio 3.
        var command = await program.Run(1, code, module: module);

        Assert.Equal(3, command.StatusEnvio);
        Assert.NotNull(program.Device(1).LocalTime);
    }

    [Theory]
    [InlineData(201, SystemModule.AkitaSoft)]
    [InlineData(108, SystemModule.PontoSoft)]
    public async Task The_person_sync_writes_the_server_people_with_their_cards_and_deletes_the_others(int code, SystemModule module)
    {
        var device = program.Device(1);
        // This person is not held by the server, so the sync must delete it.
        lock (device.Sync) device.People["9999"] = new System.Text.Json.Nodes.JsonObject { ["employeeNo"] = "9999", ["name"] = "Fora do servidor" };

        var command = await program.Run(1, code, module: module);

        Assert.True(command.StatusEnvio == 3, command.DescrErro + " " + command.DescrRetorno);
        // Exactly the server's people remain, and the extra one is gone.
        Assert.Equal(["1001", "1002", "1003"], device.People.Keys.Order());
        Assert.Contains(device.Cards.Values, c => c is { CardNo: "100100", EmployeeNo: "1001" });
        using var db = new SqliteConnection($"Data Source={Path.Combine(AppContext.BaseDirectory, "resources", "database", "HikvisionServiceDb.sqlite")}");
        Assert.Equal(3, db.ExecuteScalar<int>("SELECT COUNT(*) FROM PESSOAS WHERE cod_pessoa IN (1001, 1002, 1003)"));
    }

    [Theory]
    [InlineData(213, SystemModule.AkitaSoft)]
    [InlineData(113, SystemModule.PontoSoft)]
    public async Task The_user_check_reports_the_device_people_to_the_server(int code, SystemModule module)
    {
        var device = program.Device(1);
        // The device is emptied and then synced, so only the server's people are on it before the
        // check.
        lock (device.Sync) device.People.Keys.ToList().ForEach(device.RemovePerson);
        await program.Run(1, module == SystemModule.AkitaSoft ? 201 : 108, module: module);
        // The count is taken before the run, so Skip below picks only the list this run reports.
        int lists = program.Store.PeopleLists.Count;
        // A record entered on the device's menu, under an id that is not a number.
        lock (device.Sync) device.People["ABC"] = new System.Text.Json.Nodes.JsonObject { ["employeeNo"] = "ABC", ["name"] = "Cadastro no menu" };

        var command = await program.Run(1, code, module: module);
        lock (device.Sync) device.RemovePerson("ABC");

        Assert.True(command.StatusEnvio == 3, command.DescrErro + " " + command.DescrRetorno);
        var reported = program.Store.PeopleLists.Skip(lists).Single();
        // The "ABC" record is left out of the report, as its id is not a number.
        Assert.Equal([1001, 1002, 1003], reported.Pessoas!.Select(p => p.CodPessoa).Order());
        // A device that can't be read fails the search instead of answering an empty list.
        await Assert.ThrowsAnyAsync<Exception>(() => program.Services.GetRequiredService<tormedex.src.Controllers.PersonController>().GetPerson(program.ProgramDevice(3)));
    }

    [Fact]
    public async Task Employee_loads_write_or_remove_the_employee()
    {
        await program.Run(1, 201);
        var loads = program.Loads;
        // The module is global config shared with the other tests of the collection, and it is
        // restored in finally.
        security_gear_lib_api.src.Enumerators.SystemModule previous = common_gear_lib_api.src.Config.AppConfig.Instance.SystemModule;
        common_gear_lib_api.src.Config.AppConfig.Instance.SystemModule = SystemModule.PontoSoft;
        try
        {
            lock (program.Store.Sync) program.Store.EmployeeLoads.AddRange(loads);
            // This waits up to 90 for every load to reach 2, 8 or 9, then expects 2 for all of
            // them.
            await ProgramFixture.WaitFor(() => loads.All(l => l.Status is 2 or 8 or 9), 90);
        }
        finally
        {
            common_gear_lib_api.src.Config.AppConfig.Instance.SystemModule = previous;
        }

        Assert.All(loads, l => Assert.True(l.Status == 2, l.DescrRetorno));
        Assert.Contains("1001", program.Device(1).People.Keys);
        Assert.DoesNotContain("1003", program.Device(1).People.Keys);
    }

    [Fact]
    public async Task Commands_without_handler_or_with_a_bad_parameter_fail_and_an_offline_device_waits()
    {
        var offline = await program.Services.GetRequiredService<common_gear_lib_api.src.Services.Command.ICommandService>()
            .PostDeviceCommandAsync(new common_gear_lib_api.src.DTO.Command { DeviceId = 3, DeviceCommandType = 200 });

        var noHandler = await program.Run(1, 203);
        // Code 201 is given a non-numeric parameter.
        var badParameter = await program.Run(1, 201, "abc");

        Assert.Equal((9, "Comando 203 não implementado para o módulo AkitaSoft!"), (noHandler.StatusEnvio, noHandler.DescrErro));
        Assert.Equal(9, badParameter.StatusEnvio);
        Assert.Equal(1, program.Store.Commands.First(c => c.Id == offline[0].Id).StatusEnvio);
    }
}
