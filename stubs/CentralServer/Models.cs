// Stand-in for the central server, used for tries and tests on this machine: the JSON items it holds,
// receives and answers. Property names go over the wire in camelCase (CodRelogio -> "codRelogio"), which
// gives the keys of the program's own DTOs ([JsonProperty] names in SEC/COM/TEL/BRI/TOR DTO folders).
namespace stubs.CentralServer;

public record Login(string? Email, string? Senha);

public record ApiInfo(string Nome, string Version);

public record Server(int CodServidor, string? EnderecoIp, string? Descr);

// COM/DTO/DeviceCommon.cs + TOR/DTO/Device.cs
public class Device
{
    public int CodRelogio { get; set; }
    public int CodServidor { get; set; }
    public int? CodSetorAcesso { get; set; }
    public string? Descr { get; set; }
    public int? FusoHorario { get; set; }
    public string? TipoRelogio { get; set; }
    public List<FunctionType> TiposFuncoes { get; set; } = new();
    public string? HikEndIp { get; set; }
    public string? HikPortaIp { get; set; }
    public string? HikLogin { get; set; }
    public string? HikSenha { get; set; }
    public string? HikInfoModelo { get; set; }
    public string? HikModoOperacao { get; set; }
    public string? HikPermiteCadastroFace { get; set; }
    public string? HikPermiteCadastroDigital { get; set; }
    public string? HikSalvaImgCadastro { get; set; }
    public string? HikSentidoAcesso { get; set; }
    public string? HikTipoFuncaoPadrao { get; set; }
    public string? HikValidacaoRemota { get; set; }
}

public record FunctionType(int TipoFuncao, string? DescrFuncao);

// One entry serves both shapes of GET /v1/pessoa: the AkitaSoft fields (COM/DTO/Responses/PersonResponse.cs)
// and the PontoSoft fields id, cpf, nome, credenciais (EmployeeResponse.cs). CodRelogios: the devices the
// person belongs to (absent = every device).
public class Person
{
    public int CodPessoa { get; set; }
    public string? NomePessoa { get; set; }
    public string? BiometriaFacial { get; set; }
    public string? BiometriaDigital { get; set; }
    public bool AdminUsuarios { get; set; }
    public List<Lane> Faixas { get; set; } = new();
    public int Id { get; set; }
    public long Cpf { get; set; }
    public string? Nome { get; set; }
    public List<Credential> Credenciais { get; set; } = new();
    public List<int>? CodRelogios { get; set; }
}

public record Lane(long CodCartao, int CodGrupo, string? CartaoQRCode, string? DataAfastIni, string? DataAfastFin,
                   string? DataFimVigencia, string? Bloqueado, int SetorAcesso, string? TipoCartao);

public record Credential(long Credencial, string? OrigemCartao);

// BRI/DTO/Employee.cs (+ codPessoa, the key of GET /v1/funcionario)
public record Employee(int CodFuncionario, long Cpf, string? Nome, string? DataAdmissao, string? DataDemissaoPonto, int CodPessoa);

public record Vehicle(string? Placa, string? Tag, int CodRelogio);

// Held flat; answered in the GetBiometricCommand shape. Also the body of POST /v1/comandoBiometria
// (COM/DTO/Requests/BiometricsCommand.cs) and a template item of /incluirLote.
// TipoBiometriaAcesso: "Hikvision" = face, "HikvisionD" = fingerprint.
public class Biometric
{
    public int NroBiometria { get; set; }
    public int CodPessoa { get; set; }
    public int? CodServidor { get; set; }
    public string? TipoBiometriaAcesso { get; set; }
    public string? DataVigencia { get; set; }
    public string? DataFimVigencia { get; set; }
    public string? Template1 { get; set; }
    public string? Template2 { get; set; }
    public string? Template3 { get; set; }
    public string? ImagemFace { get; set; }
}

public record BiometricBatch(int CodPessoa, string? TipoBiometriaAcesso, string? DataVigencia, List<Biometric>? Templates);

public record Photo(int CodPessoa, string? DataFoto, string? Foto);

// COM/DTO/Command.cs; statusEnvio 1 Pending, 2 Processing, 3 Processed, 7 Timeout, 9 CompletedError.
public class Command
{
    public long Id { get; set; }
    public int CodComando { get; set; }
    public int StatusEnvio { get; set; }
    public string? Parametro { get; set; }
    public string? DescrErro { get; set; }
    public string? DataStatus { get; set; }
    public string? DataInclusao { get; set; }
    public int? CodRelogio { get; set; }
    public string? DescrRetorno { get; set; }
}

// BRI/DTO/EmployeeLoad.cs; status 0 Pending, 1 Processing, 2 Processed, 7 Timeout, 8 CompletedError, 9 Canceled.
public class EmployeeLoad
{
    public int Id { get; set; }
    public int Status { get; set; }
    public string? DataProcessamento { get; set; }
    public long Cpf { get; set; }
    public string? Nome { get; set; }
    public int CodPessoa { get; set; }
    public int CodFuncionario { get; set; }
    public string? BiometriaFacial { get; set; }
    public long Credencial { get; set; }
    public string? Operacao { get; set; }
    public int CodRelogio { get; set; }
    public string? DescrRetorno { get; set; }
}

public record ListPeople(int CodRelogio, List<PeopleItem>? Pessoas);

public record PeopleItem(int CodPessoa, string? BiometriaFacial, string? BiometriaDigital, bool Updated, List<object>? Errors);

public record DeviceStatus(int CodRelogio, bool Online);

public record DeviceInfo(int CodRelogio, string? HikInfoModelo, string? HikSalvaImgCadastro);

// TEL/DTO/PersonAccess.cs
public record PersonAccess(string? DataAcesso, int Sequencia, int CodServidor, int CodRelogio, long CodCartao, int CodSetorAcesso,
    string? TipoAcesso, string? StatusAcesso, string? Observacao, string? RegistroOnline, string? Mascara, int? TipoFuncao,
    int? QtdFuncao, double Temperatura, string? ImagemFacial, string? ImagemTermica, int CodPessoa);

// TEL/DTO/Requests/VehicleAccessApi.cs; tag is any JSON value.
public record VehicleAccess(int CodServidor, int CodRelogio, string? PlacaVeiculo, string? DataAcesso, object? Tag,
    string? TipoAcesso, int StatusAcesso);

// BRI/DTO/Register.cs; horaMarcacao kept as the text the program sent.
public record Register(int CodRelogio, long Cpf, bool Online, int UtcOffset, string? Uuid, string? HoraMarcacao, long CodCartao);

public record AccessValidation(int CodRelogio, string? DataHoraAcesso, int Sequencia, string? TipoAcesso, string? CodCartao);

public record ChangeArea(int CodRelogio, string? DataHoraAcesso, string? TipoAcesso, string? CodCartao, string? TipoCartao);
