// Stand-in for the central server, used for tries and tests on this machine: the in-memory data.
// Seeded from data.json (the members with a setter), then filled with what the program sends (the
// get-only lists). Handlers change it under lock(Sync); a test reading it while the program runs
// should take the same lock.
using System.Security.Cryptography;
using System.Text.Json;

namespace stubs.CentralServer;

public class ServerStore
{
    // Seeded from data.json
    public string Login { get; set; } = "";
    public string Password { get; set; } = "";
    public ApiInfo ApiInfo { get; set; } = new("", "");
    public List<Server> Servers { get; set; } = new();
    public List<Device> Devices { get; set; } = new();
    public List<Person> People { get; set; } = new();
    public List<Employee> Employees { get; set; } = new();
    public List<Vehicle> Vehicles { get; set; } = new();
    public List<Biometric> Biometrics { get; set; } = new();      // also gets what the program posts
    public List<EmployeeLoad> EmployeeLoads { get; set; } = new(); // updated by PUT /v1/cargaFuncionario
    public List<Command> Commands { get; set; } = new();           // POST queues, PUT updates

    // Received from the program
    public List<DeviceStatus> DeviceStatuses { get; } = new();
    public List<DeviceInfo> DeviceInfos { get; } = new();
    public List<ListPeople> PeopleLists { get; } = new();
    public List<Biometric> FacesReceived { get; } = new();
    public List<BiometricBatch> FingerprintBatchesReceived { get; } = new();
    public List<Photo> Photos { get; } = new();
    public List<PersonAccess> AccessRecords { get; } = new();
    public List<VehicleAccess> VehicleAccessRecords { get; } = new();
    public List<Register> Punches { get; } = new();
    public List<AccessValidation> Validations { get; } = new();
    public List<ChangeArea> AreaUpdates { get; } = new();
    public List<string> IssuedTokens { get; } = new();

    public object Sync { get; } = new();
    private readonly HashSet<string> activeTokens = new();

    public static ServerStore Load(string path) =>
        JsonSerializer.Deserialize<ServerStore>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web))
        ?? throw new InvalidDataException($"{path} holds no data");

    public string IssueToken()
    {
        string token = RandomNumberGenerator.GetString("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", 40);
        lock (Sync)
        {
            IssuedTokens.Add(token);
            activeTokens.Add(token);
        }
        return token;
    }

    public bool IsActiveToken(string? token)
    {
        lock (Sync) return !string.IsNullOrEmpty(token) && activeTokens.Contains(token);
    }

    /// <summary>Makes every issued token invalid: the program's next request gets 401 and logs in again.</summary>
    public void RevokeTokens()
    {
        lock (Sync) activeTokens.Clear();
    }
}
