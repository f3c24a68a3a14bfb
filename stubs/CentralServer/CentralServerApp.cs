// Stand-in for the central server, used for tries and tests on this machine: the routes the program
// calls (../shared/central-server-api.md), answered from ServerStore. Loopback only. The licence check
// always refuses.
// A test starts it in-process: var app = CentralServerApp.Build(["--urls", "http://127.0.0.1:0"]);
// await app.StartAsync(); then app.Urls holds the address and app.Services.GetRequiredService<ServerStore>() the data.
using System.Text.Json.Serialization;

namespace stubs.CentralServer;

public static class CentralServerApp
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        string urls = builder.Configuration["urls"] ?? "http://127.0.0.1:5080";
        foreach (string url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            if (new Uri(url).Host != "127.0.0.1")
                throw new ArgumentException($"The central server stand-in binds to 127.0.0.1 only, not {url}");
        builder.WebHost.UseUrls(urls);

        string dataPath = builder.Configuration["data"]
            ?? Path.Combine(Path.GetDirectoryName(typeof(CentralServerApp).Assembly.Location)!, "data.json");
        builder.Services.AddSingleton(ServerStore.Load(dataPath));
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull);

        var app = builder.Build();
        var store = app.Services.GetRequiredService<ServerStore>();

        // Every route but /v1/autenticacao needs "Authorization: <token>" of a live token.
        app.Use(async (ctx, next) =>
        {
            if (ctx.Request.Path.Equals("/v1/autenticacao", StringComparison.OrdinalIgnoreCase)
                || store.IsActiveToken(ctx.Request.Headers.Authorization.ToString()))
            {
                await next(ctx);
                return;
            }
            ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
            await ctx.Response.WriteAsJsonAsync(new { success = false, status = 401, message = "Token inválido ou ausente", path = ctx.Request.Path.Value });
        });

        MapRoutes(app, store);
        return app;
    }

    // ApiResponse<T> of SEC/DTO/Generics/ApiResponse.cs; "data" is always a list.
    private static IResult Wrapped(HttpContext ctx, IEnumerable<object> data, int status = 200, string message = "Sucesso") =>
        Results.Json(new
        {
            success = status == 200,
            status,
            message,
            data,
            path = ctx.Request.Path.Value,
            errors = Array.Empty<object>(),
            timestamp = DateTime.Now.ToString("s")
        }, statusCode: status);

    // Keeps a record the program uploads, or answers 208 when the same record (same natural key) came before.
    private static IResult Keep<T>(HttpContext ctx, ServerStore store, List<T> list, T item, Func<T, T, bool> same) where T : class
    {
        lock (store.Sync)
        {
            if (list.Any(held => same(held, item)))
                return Wrapped(ctx, [], 208, "Registro já recebido anteriormente");
            list.Add(item);
        }
        return Wrapped(ctx, [item]);
    }

    // Answers the held items that pass the query's filter, wrapped, optionally in another shape.
    private static IResult Listed<T>(HttpContext ctx, ServerStore store, List<T> items, Func<T, bool> keep, Func<T, object>? shape = null) where T : class
    {
        lock (store.Sync) return Wrapped(ctx, items.Where(keep).Select(shape ?? (item => item)).ToList());
    }

    private static void MapRoutes(WebApplication app, ServerStore store)
    {
        object sync = store.Sync;
        string Now() => DateTime.Now.ToString("s");

        app.MapPost("/v1/autenticacao", (Login login) =>
            login.Email == store.Login && login.Senha == store.Password
                ? Results.Json(new { token = store.IssueToken() })
                : Results.Json(new { success = false, status = 401, message = "Login ou senha inválidos" }, statusCode: 401));

        app.MapGet("/v1/apiInfo", () => Results.Json(store.ApiInfo));

        app.MapGet("/v1/health", () =>
            Results.Json(new { status = "Healthy", checks = new[] { new { name = "store", status = "Healthy" } } }));

        // The stand-in never grants a licence.
        app.MapGet("/v1/equipamentos/conferirLicenca", () => Results.Json(new { licencaValida = "N" }));

        app.MapGet("/v1/equipamentos", (HttpContext ctx, int? codServidor, string? tipoModelo) =>
            Listed(ctx, store, store.Devices, d => codServidor == null || d.CodServidor == codServidor));

        app.MapPut("/v1/equipamentos/info", (DeviceInfo info) =>
        {
            lock (sync)
            {
                store.DeviceInfos.Add(info);
                var device = store.Devices.FirstOrDefault(d => d.CodRelogio == info.CodRelogio);
                if (device == null)
                    return Results.Json(new { success = false, message = $"Equipamento {info.CodRelogio} não encontrado" });
                device.HikInfoModelo = info.HikInfoModelo;
                device.HikSalvaImgCadastro = info.HikSalvaImgCadastro;
            }
            return Results.Json(new { success = true, message = $"Informações do equipamento {info.CodRelogio} atualizadas" });
        });

        app.MapPut("/v1/equipamentos/status", (HttpContext ctx, DeviceStatus status) =>
        {
            lock (sync) store.DeviceStatuses.Add(status);
            return Wrapped(ctx, [status]);
        });

        app.MapGet("/v1/servidor", (HttpContext ctx, int? codServidor) =>
            Listed(ctx, store, store.Servers, s => codServidor == null || s.CodServidor == codServidor));

        app.MapGet("/v1/comandoRelogio", (HttpContext ctx, int? codRelogio, int? statusEnvio) =>
            Listed(ctx, store, store.Commands, c => (codRelogio == null || c.CodRelogio == codRelogio) && (statusEnvio == null || c.StatusEnvio == statusEnvio)));

        app.MapPut("/v1/comandoRelogio", (HttpContext ctx, Command sent) =>
        {
            lock (sync)
            {
                var held = store.Commands.FirstOrDefault(c => c.Id == sent.Id);
                if (held == null)
                    return Wrapped(ctx, [], 404, $"Comando {sent.Id} não encontrado");
                held.StatusEnvio = sent.StatusEnvio;
                held.DescrErro = sent.DescrErro;
                held.DescrRetorno = sent.DescrRetorno;
                held.DataStatus = sent.DataStatus ?? Now();
                return Wrapped(ctx, [held]);
            }
        });

        // How work is handed to the program: the new command waits as Pending (1) for its device.
        app.MapPost("/v1/comandoRelogio", (HttpContext ctx, Command sent) =>
        {
            lock (sync)
            {
                sent.Id = store.Commands.Count == 0 ? 1 : store.Commands.Max(c => c.Id) + 1;
                if (sent.StatusEnvio == 0) sent.StatusEnvio = 1;
                sent.DataInclusao = Now();
                store.Commands.Add(sent);
            }
            return Wrapped(ctx, [sent]);
        });

        app.MapGet("/v1/pessoa", (HttpContext ctx, int? codRelogio, int? codPessoa) =>
            Listed(ctx, store, store.People, p => (codRelogio == null || p.CodRelogios == null || p.CodRelogios.Contains(codRelogio.Value))
                                                  && (codPessoa == null || codPessoa <= 0 || p.CodPessoa == codPessoa)));

        // POST carries one person, PUT every person on the device; the device's biometric flags are taken over.
        app.MapMethods("/v1/listaPessoaRelogio", ["POST", "PUT"], (HttpContext ctx, ListPeople list) =>
        {
            lock (sync)
            {
                store.PeopleLists.Add(list);
                var answer = (list.Pessoas ?? []).Select(item =>
                {
                    var person = store.People.FirstOrDefault(p => p.CodPessoa == item.CodPessoa);
                    if (person == null)
                        return item with { Updated = false, Errors = [new { cause = $"Pessoa {item.CodPessoa} não encontrada" }] };
                    person.BiometriaFacial = item.BiometriaFacial ?? person.BiometriaFacial;
                    person.BiometriaDigital = item.BiometriaDigital ?? person.BiometriaDigital;
                    return new PeopleItem(person.CodPessoa, person.BiometriaFacial, person.BiometriaDigital, true, null);
                }).ToList();
                return Wrapped(ctx, answer);
            }
        });

        // Answered in the GetBiometricCommand shape (COM/DTO/Responses/BiometricCommand/GetBiometricCommand.cs).
        app.MapGet("/v1/comandoBiometria", (HttpContext ctx, int? codPessoa, string? tipoBiometriaAcesso) =>
            Listed(ctx, store, store.Biometrics,
                b => (codPessoa == null || codPessoa <= 0 || b.CodPessoa == codPessoa)
                     && (string.IsNullOrEmpty(tipoBiometriaAcesso) || b.TipoBiometriaAcesso == tipoBiometriaAcesso),
                b => new
                {
                    b.NroBiometria,
                    controlePessoa = new { id = b.CodPessoa, nomePessoa = store.People.FirstOrDefault(p => p.CodPessoa == b.CodPessoa)?.NomePessoa },
                    tipoBiometriaAcesso = new
                    {
                        id = b.TipoBiometriaAcesso,
                        descr = b.TipoBiometriaAcesso == "Hikvision" ? "Facial" : "Digital",
                        tecnologiaBiometria = "Hikvision"
                    },
                    b.DataVigencia, b.DataFimVigencia, b.Template1, b.Template2, b.Template3, b.ImagemFace
                }));

        // A face read from a device (command 210).
        app.MapPost("/v1/comandoBiometria", (HttpContext ctx, Biometric face) =>
        {
            lock (sync)
            {
                store.FacesReceived.Add(face);
                Hold(store, face);
            }
            return Wrapped(ctx, [new { face.NroBiometria, face.CodPessoa, face.TipoBiometriaAcesso, face.DataVigencia }]);
        });

        // Fingerprints read from a device (commands 1/3, 221).
        app.MapPost("/v1/comandoBiometria/incluirLote", (HttpContext ctx, BiometricBatch batch) =>
        {
            lock (sync)
            {
                store.FingerprintBatchesReceived.Add(batch);
                foreach (var t in batch.Templates ?? [])
                    Hold(store, new Biometric
                    {
                        NroBiometria = t.NroBiometria, CodPessoa = batch.CodPessoa, TipoBiometriaAcesso = batch.TipoBiometriaAcesso,
                        DataVigencia = batch.DataVigencia, Template1 = t.Template1, Template2 = t.Template2, Template3 = t.Template3
                    });
            }
            return Results.Json(new { success = true, message = $"{batch.Templates?.Count ?? 0} digital(is) da pessoa {batch.CodPessoa} incluída(s)", path = ctx.Request.Path.Value });
        });

        app.MapPost("/v1/fotoPessoa", (Photo photo) =>
        {
            lock (sync) store.Photos.Add(photo);
            return Results.Json(new { success = true, message = $"Foto da pessoa {photo.CodPessoa} recebida" });
        });

        app.MapGet("/v1/veiculo", (HttpContext ctx, int? codRelogio, string? placa) =>
            Listed(ctx, store, store.Vehicles,
                v => (codRelogio == null || v.CodRelogio == codRelogio) && (string.IsNullOrEmpty(placa) || string.Equals(v.Placa, placa, StringComparison.OrdinalIgnoreCase)),
                v => new { v.Placa, v.Tag }));

        app.MapPost("/v1/veiculo/inserirAcesso", (HttpContext ctx, VehicleAccess access) =>
            Keep(ctx, store, store.VehicleAccessRecords, access, (a, b) =>
                a.CodRelogio == b.CodRelogio && a.DataAcesso == b.DataAcesso && a.PlacaVeiculo == b.PlacaVeiculo));

        app.MapPost("/v1/acessoPessoa", (HttpContext ctx, PersonAccess access) =>
            Keep(ctx, store, store.AccessRecords, access, (a, b) =>
                a.CodRelogio == b.CodRelogio && a.DataAcesso == b.DataAcesso && a.CodCartao == b.CodCartao && a.CodPessoa == b.CodPessoa));

        // A punch is known by its uuid.
        app.MapPost("/v1/registro", (HttpContext ctx, Register punch) =>
            Keep(ctx, store, store.Punches, punch, (a, b) => a.Uuid == b.Uuid));

        // Remote validation: granted (1) when the card belongs to a held person of that device on an unblocked lane.
        app.MapPost("/v1/validacao", (AccessValidation request) =>
        {
            Person? person;
            lock (sync)
            {
                store.Validations.Add(request);
                long.TryParse(request.CodCartao, out long card);
                person = card == 0 ? null : store.People.FirstOrDefault(p =>
                    (p.CodRelogios == null || p.CodRelogios.Contains(request.CodRelogio))
                    && p.Faixas.Any(f => f.CodCartao == card && f.Bloqueado == "0"));
            }
            bool granted = person != null;
            return Results.Json(new
            {
                tipoPessoa = granted ? "P" : "",
                statusAcesso = granted ? 1 : 0,
                mensagem = granted ? $"Acesso liberado - {person!.NomePessoa}" : "Acesso negado",
                tipoBip = granted ? 1 : 2,
                codRelogio = request.CodRelogio,
                liberacaoCatraca = granted ? 1 : 0,
                nivelAtual = 0,
                registro = granted ? person!.CodPessoa.ToString() : ""
            });
        });

        app.MapPost("/v1/atualizaArea", (ChangeArea change) =>
        {
            lock (sync) store.AreaUpdates.Add(change);
            return Results.Json(change);
        });

        app.MapGet("/v1/funcionario", (HttpContext ctx, int? codPessoa) =>
            Listed(ctx, store, store.Employees, e => codPessoa == null || e.CodPessoa == codPessoa));

        app.MapGet("/v1/cargaFuncionario", (HttpContext ctx, int? codRelogio, int? status) =>
            Listed(ctx, store, store.EmployeeLoads, l => (codRelogio == null || l.CodRelogio == codRelogio) && (status == null || l.Status == status)));

        app.MapPut("/v1/cargaFuncionario", (HttpContext ctx, EmployeeLoad sent) =>
        {
            lock (sync)
            {
                var held = store.EmployeeLoads.FirstOrDefault(l => l.Id == sent.Id);
                if (held == null)
                    return Wrapped(ctx, [], 404, $"Carga {sent.Id} não encontrada");
                held.Status = sent.Status;
                held.DataProcessamento = sent.DataProcessamento ?? Now();
                held.DescrRetorno = sent.DescrRetorno;
                return Wrapped(ctx, [held]);
            }
        });
    }

    // Adds a biometric, replacing the one of the same person, type and number.
    private static void Hold(ServerStore store, Biometric biometric)
    {
        store.Biometrics.RemoveAll(b => b.CodPessoa == biometric.CodPessoa && b.TipoBiometriaAcesso == biometric.TipoBiometriaAcesso
                                        && b.NroBiometria == biometric.NroBiometria);
        store.Biometrics.Add(biometric);
    }
}
