using security_gear_lib_api.src.Enumerators;
using stubs.CentralServer;
using Xunit;

namespace tests;

[Collection("program")]
public class BiometricTests(ProgramFixture program)
{
    private static readonly string[] People = ["1001", "1002", "1003"];
    private static string Template() => Convert.ToBase64String(Guid.NewGuid().ToByteArray());
    private stubs.Device.DeviceState Device => program.Device(1);
    private List<Biometric> ServerBiometrics(string type) => program.Store.Biometrics.Where(b => b.TipoBiometriaAcesso == type).ToList();

    private async Task WithPeopleOnDevice() => Assert.Equal(3, (await program.Run(1, 201)).StatusEnvio);

    [Theory]
    [InlineData(3, SystemModule.AkitaSoft)]
    [InlineData(110, SystemModule.PontoSoft)]
    public async Task Fingerprints_of_the_device_are_sent_to_the_server(int code, SystemModule module)
    {
        await WithPeopleOnDevice();
        lock (Device.Sync)
            foreach (var person in People) Device.Fingerprints[person] = new() { [1] = Template(), [3] = Template() };
        int batches = program.Store.FingerprintBatchesReceived.Count;

        var command = await program.Run(1, code, module: module);

        Assert.True(command.StatusEnvio == 3, command.DescrErro + command.DescrRetorno);
        var sent = program.Store.FingerprintBatchesReceived.Skip(batches).ToList();
        Assert.Equal([1001, 1002, 1003], sent.Select(b => b.CodPessoa).Order());
        Assert.All(sent, b => Assert.Equal(
            [(0, Device.Fingerprints[b.CodPessoa.ToString()][1]), (2, Device.Fingerprints[b.CodPessoa.ToString()][3])],
            b.Templates!.Select(t => (t.NroBiometria, t.Template1)).OrderBy(t => t.NroBiometria)));
    }

    [Theory]
    [InlineData(13, 11, SystemModule.AkitaSoft)]
    [InlineData(111, 111, SystemModule.PontoSoft)]
    public async Task Fingerprints_of_the_server_missing_on_the_device_are_added(int code, int singleCode, SystemModule module)
    {
        await WithPeopleOnDevice();
        var server1002 = ServerBiometrics("HikvisionD").First(b => b.CodPessoa == 1002);
        lock (Device.Sync)
        {
            Device.Fingerprints.Clear();
            Device.Fingerprints["1002"] = new() { [1] = server1002.Template1! };
        }
        lock (program.Store.Sync) program.Store.Biometrics.RemoveAll(b => b.CodPessoa == 1003);

        var command = await program.Run(1, code, module: module);
        var without = await program.Run(1, singleCode, "1003", module);

        Assert.True(command.StatusEnvio == 9 && command.DescrRetorno!.Contains("[1003]"), command.DescrErro + command.DescrRetorno);
        foreach (var person in new[] { 1001, 1002 })
            Assert.Equal(ServerBiometrics("HikvisionD").Where(b => b.CodPessoa == person).Select(b => (b.NroBiometria + 1, b.Template1)),
                Device.Fingerprints[person.ToString()].Select(f => (f.Key, (string?)f.Value)));
        Assert.Equal((9, "Erro ao processar o envio de biometrias digitais para o dispositivo!"), (without.StatusEnvio, without.DescrErro));
    }

    [Theory]
    [InlineData(23, SystemModule.AkitaSoft)]
    [InlineData(112, SystemModule.PontoSoft)]
    public async Task Fingerprints_are_removed_from_the_device(int code, SystemModule module)
    {
        await WithPeopleOnDevice();
        lock (Device.Sync)
            foreach (var person in People) Device.Fingerprints[person] = new() { [1] = Template(), [2] = Template() };

        var command = await program.Run(1, code, module: module);

        Assert.Equal(3, command.StatusEnvio);
        Assert.All(People, person => Assert.Empty(Device.Fingerprints.GetValueOrDefault(person) ?? []));
    }

    [Theory]
    [InlineData(221, SystemModule.AkitaSoft)]
    [InlineData(134, SystemModule.PontoSoft)]
    public async Task A_fingerprint_captured_remotely_takes_a_free_slot_and_goes_to_the_server(int code, SystemModule module)
    {
        await WithPeopleOnDevice();
        string existing = Template();
        lock (Device.Sync) Device.Fingerprints["1002"] = new() { [1] = existing };
        int batches = program.Store.FingerprintBatchesReceived.Count;

        var command = await program.Run(1, code, "1002", module);

        Assert.True(command.StatusEnvio == 3, command.DescrErro + command.DescrRetorno);
        var sent = program.Store.FingerprintBatchesReceived.Skip(batches).Single();
        Assert.Equal(1002, sent.CodPessoa);
        Assert.Equal([0, 1], sent.Templates!.Select(t => t.NroBiometria).Order());
        Assert.Equal(existing, sent.Templates!.Single(t => t.NroBiometria == 0).Template1);
    }

    [Theory]
    [InlineData(210, SystemModule.AkitaSoft)]
    [InlineData(130, SystemModule.PontoSoft)]
    public async Task Faces_of_the_device_are_sent_to_the_server(int code, SystemModule module)
    {
        await WithPeopleOnDevice();
        var face = Convert.FromBase64String(ServerBiometrics("Hikvision")[0].ImagemFace!);
        lock (Device.Sync)
        {
            Device.Faces["1002"] = face;
            Device.Faces["1003"] = face;
        }
        int faces = program.Store.FacesReceived.Count;

        var command = await program.Run(1, code, module: module);

        Assert.True(command.StatusEnvio == 3, command.DescrErro + command.DescrRetorno);
        var sent = program.Store.FacesReceived.Skip(faces).ToList();
        Assert.Equal([1001, 1002, 1003], sent.Select(f => f.CodPessoa).Order());
        Assert.All(sent, f => Assert.Equal(Convert.ToBase64String(Device.Faces[f.CodPessoa.ToString()]), f.ImagemFace));
    }

    [Theory]
    [InlineData(211, 212, SystemModule.AkitaSoft)]
    [InlineData(131, 132, SystemModule.PontoSoft)]
    public async Task Faces_of_the_server_are_added_to_the_device_and_removed(int addCode, int removeCode, SystemModule module)
    {
        await WithPeopleOnDevice();
        var face = ServerBiometrics("Hikvision")[0];
        lock (program.Store.Sync)
            if (!program.Store.Biometrics.Any(b => b.CodPessoa == 1002 && b.TipoBiometriaAcesso == "Hikvision"))
                program.Store.Biometrics.Add(new Biometric { CodPessoa = 1002, TipoBiometriaAcesso = "Hikvision", ImagemFace = face.ImagemFace, DataVigencia = face.DataVigencia });
        lock (Device.Sync) Device.Faces.Clear();

        var added = await program.Run(1, addCode, module: module);

        Assert.True(added.StatusEnvio == 3, added.DescrErro + added.DescrRetorno);
        Assert.Equal(["1001", "1002"], Device.Faces.Keys.Order());
        Assert.Equal(face.ImagemFace, Convert.ToBase64String(Device.Faces["1002"]));

        var removed = await program.Run(1, removeCode, module: module);

        Assert.Equal(3, removed.StatusEnvio);
        Assert.Empty(Device.Faces);
    }

    [Theory]
    [InlineData(220, SystemModule.AkitaSoft)]
    [InlineData(133, SystemModule.PontoSoft)]
    public async Task A_face_captured_remotely_goes_to_the_server(int code, SystemModule module)
    {
        await WithPeopleOnDevice();
        int photos = program.Store.Photos.Count;

        var command = await program.Run(1, code, "1003", module);

        Assert.True(command.StatusEnvio == 3, command.DescrErro + command.DescrRetorno);
        var photo = program.Store.Photos.Skip(photos).Single();
        Assert.Equal(1003, photo.CodPessoa);
        Assert.Equal([0xFF, 0xD8], Convert.FromBase64String(photo.Foto!).Take(2));
    }
}
