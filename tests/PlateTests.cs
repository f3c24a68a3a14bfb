using stubs.CentralServer;
using Xunit;

namespace tests;

[Collection("program")]
public class PlateTests(ProgramFixture program)
{
    /// <summary>
    /// The two models keep the tag in different fields: device 5 in CardId, device 2 in CardNo.
    /// </summary>
    [Theory]
    [InlineData(2)] // DS-TCG405-E
    [InlineData(5)] // iDS-2CD7A46G0/P-IZHS
    public async Task The_device_ends_with_exactly_the_server_plates_and_they_are_removed_one_or_all(int deviceId)
    {
        lock (program.Store.Sync)
            for (int i = program.Store.Vehicles.Count(v => v.CodRelogio == deviceId); i < 18; i++)
                program.Store.Vehicles.Add(new Vehicle($"TST{deviceId}A{i:D2}", $"40{deviceId}{i:D4}", deviceId));
        // The server holds one plate twice, with the same tag: the device gets it once.
        lock (program.Store.Sync)
            program.Store.Vehicles.Add(program.Store.Vehicles.Last(v => v.CodRelogio == deviceId) with { });
        // Vehicle is a record, so Distinct compares entries by value and drops the copy added
        // above.
        var server = program.Store.Vehicles.Where(v => v.CodRelogio == deviceId).Distinct().ToList();
        var device = program.Device(deviceId);
        lock (device.Sync)
        {
            device.Plates.Clear();
            // A plate the server lacks, which the sync must delete.
            device.Plates.Add(new() { Id = "1", LicensePlate = "OLD0A00", CardNo = "1", ListType = "allowList" });
            // A server plate under card 999, which the sync must rewrite with the server's tag.
            device.Plates.Add(new() { Id = "2", LicensePlate = server[0].Placa!, CardNo = "999", CardId = "999", ListType = "allowList" });
        }

        var synced = await program.Run(deviceId, 206);

        // On failure, the message shows the error and reply texts from the server.
        Assert.True(synced.StatusEnvio == 3, synced.DescrErro + synced.DescrRetorno);
        // Compares sorted (plate, tag) pairs, so the order on the device does not matter.
        Assert.Equal(server.Select(v => (v.Placa, v.Tag)).Order(), device.Plates.Select(p => ((string?)p.LicensePlate, (string?)(deviceId == 5 ? p.CardId : p.CardNo))).Order());

        // Command 207 with a plate number removes only that plate.
        var one = await program.Run(deviceId, 207, server[1].Placa);

        Assert.Equal(3, one.StatusEnvio);
        Assert.Equal(server.Count - 1, device.Plates.Count);
        Assert.DoesNotContain(device.Plates, p => p.LicensePlate == server[1].Placa);

        // Command 207 with no parameter empties the device's plate list.
        var all = await program.Run(deviceId, 207);

        Assert.Equal(3, all.StatusEnvio);
        Assert.Empty(device.Plates);
    }
}
