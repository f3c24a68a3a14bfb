// Stand-in for an ISAPI access-control device, used for tries and tests on this machine.
// This file holds its settings (address, login, model...) and everything it keeps in memory.
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace stubs.Device;

/// <summary>Settings of one stand-in: built-in defaults, then a settings file, then the command line.</summary>
public sealed class DeviceSettings
{
    public string Address { get; set; } = "127.0.0.2";
    public int Port { get; set; } = 8081;
    public string Login { get; set; } = "admin";
    public string Password { get; set; } = "Senha@123";
    public string Model { get; set; } = "DS-K1T671";
    public string FirmwareVersion { get; set; } = "V3.2.30";
    public string Build { get; set; } = "build 230101";
    public string Serial { get; set; } = "";
    public string MacAddress { get; set; } = "";
    /// <summary>Access events the device starts with (only from the settings file).</summary>
    public List<AccessEvent> Events { get; set; } = [];

    internal static readonly JsonSerializerOptions Web = new(JsonSerializerDefaults.Web);

    /// <summary>
    /// Reads --settings FILE (or the device.json next to the program when no --settings is given),
    /// then --address, --port, --login, --password, --model, --serial, --firmwareVersion, --build.
    /// </summary>
    public static DeviceSettings Load(string[] args)
    {
        var opts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i].StartsWith("--")) opts[args[i][2..]] = args[++i];

        string? wanted = opts.GetValueOrDefault("settings");
        string file = wanted ?? Path.Combine(AppContext.BaseDirectory, "device.json");
        if (wanted != null && !File.Exists(file)) file = Path.Combine(AppContext.BaseDirectory, wanted);
        if (wanted != null && !File.Exists(file)) throw new FileNotFoundException("settings file not found", wanted);
        var s = File.Exists(file) ? JsonSerializer.Deserialize<DeviceSettings>(File.ReadAllText(file), Web) ?? new() : new();

        foreach (var (k, v) in opts)
        {
            switch (k.ToLowerInvariant())
            {
                case "address": s.Address = v; break;
                case "port": s.Port = int.Parse(v); break;
                case "login": s.Login = v; break;
                case "password": s.Password = v; break;
                case "model": s.Model = v; break;
                case "serial": s.Serial = v; break;
                case "firmwareversion": s.FirmwareVersion = v; break;
                case "build": s.Build = v; break;
            }
        }

        var ip = IPAddress.Parse(s.Address);
        if (ip.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork || !IPAddress.IsLoopback(ip))
            throw new ArgumentException($"The stand-in listens on 127.0.0.0/8 only, not on {s.Address}.");
        var b = ip.GetAddressBytes();
        if (string.IsNullOrWhiteSpace(s.Serial)) s.Serial = "STUB" + string.Concat(b.Select(x => x.ToString("D3")));
        if (string.IsNullOrWhiteSpace(s.MacAddress)) s.MacAddress = "02:00:" + string.Join(":", b.Select(x => x.ToString("x2")));
        return s;
    }
}

/// <summary>One stored access event, as the AcsEvent search lists it.</summary>
public sealed class AccessEvent
{
    public int Major { get; set; } = 5;
    public int Minor { get; set; } = 75;
    public string Time { get; set; } = "";
    public string CardNo { get; set; } = "";
    public string Name { get; set; } = "";
    public string EmployeeNoString { get; set; } = "";
    public int SerialNo { get; set; }
}

public sealed record Card(string EmployeeNo, string CardNo, string CardType);

/// <summary>The event receiver given by PUT /ISAPI/Event/notification/httpHosts.</summary>
public sealed record HttpHost(int Id, string Url, string IpAddress, int PortNo);

public sealed record RemoteCheckAnswer(int SerialNo, string CheckResult, string Info);

/// <summary>A stored plate. Searches answer it in the layout of the device model.</summary>
public sealed class Plate
{
    public string Id { get; set; } = "";
    public string LicensePlate { get; set; } = "";
    public string ListType { get; set; } = "";
    public string CardNo { get; set; } = "";
    public string CardId { get; set; } = "";
    public string CreateTime { get; set; } = "";
    public string EffectiveStartDate { get; set; } = "";
    public string EffectiveTime { get; set; } = "";
}

/// <summary>
/// Everything one stand-in keeps (a singleton in its DI container). Handlers change it under
/// <see cref="Sync"/>; a test may read and set the members directly.
/// </summary>
public sealed class DeviceState
{
    public DeviceState(DeviceSettings settings)
    {
        Settings = settings;
        foreach (var e in settings.Events)
        {
            if (e.SerialNo <= 0) e.SerialNo = NextSerialNo();
            Events.Add(e);
        }
    }

    public object Sync { get; } = new();
    public DeviceSettings Settings { get; }

    /// <summary>Last PUT /ISAPI/System/time (timeMode, localTime as sent).</summary>
    public string? TimeMode { get; set; }
    public string? LocalTime { get; set; }

    /// <summary>Content of "AcsCfg" (GET answers it, PUT merges into it).</summary>
    public JsonObject AcsCfg { get; set; } = new() { ["saveFacePic"] = true, ["remoteCheckDoorEnabled"] = false,
        ["voicePrompt"] = true, ["uploadCapPic"] = true, ["saveCapPic"] = true, ["showPicture"] = true, ["showName"] = true };

    /// <summary>Offered by UserInfo/capabilities as userType "@opt".</summary>
    public string UserTypeOptions { get; set; } = "normal,visitor,blackList,auxiliaryManager";

    /// <summary>Contents of "RemoteCheckCfg" and "AttendanceMode" as last sent.</summary>
    public JsonObject? RemoteCheckCfg { get; set; }
    public JsonObject? AttendanceMode { get; set; }

    /// <summary>Contents of "Attendance" by key number, "AttendancePlanTemplate" and "AttendanceWeekPlan" by number.</summary>
    public Dictionary<int, JsonObject> AttendanceKeys { get; } = [];
    public Dictionary<int, JsonObject> PlanTemplates { get; } = [];
    public Dictionary<int, JsonObject> WeekPlans { get; } = [];

    public HttpHost? EventReceiver { get; set; }
    public bool AlertStreamOpened { get; set; }
    public int AlertStreamCount { get; set; }

    /// <summary>UserInfo objects by employeeNo, kept as sent (numOfCard/numOfFace/numOfFP are worked out on search).</summary>
    public Dictionary<string, JsonObject> People { get; } = [];
    /// <summary>Cards by cardNo.</summary>
    public Dictionary<string, Card> Cards { get; } = [];
    /// <summary>Face JPEG bytes by employeeNo (FPID).</summary>
    public Dictionary<string, byte[]> Faces { get; } = [];
    /// <summary>fingerData (base64) by employeeNo, then fingerPrintID.</summary>
    public Dictionary<string, SortedDictionary<int, string>> Fingerprints { get; } = [];
    public List<Plate> Plates { get; } = [];
    public List<AccessEvent> Events { get; } = [];
    public List<RemoteCheckAnswer> RemoteChecks { get; } = [];

    public int NextSerialNo() => Events.Count == 0 ? 1 : Events.Max(e => e.SerialNo) + 1;

    /// <summary>The person and all that hangs on it.</summary>
    public void RemovePerson(string employeeNo)
    {
        People.Remove(employeeNo);
        Faces.Remove(employeeNo);
        Fingerprints.Remove(employeeNo);
        foreach (var c in Cards.Values.Where(c => c.EmployeeNo == employeeNo).ToList()) Cards.Remove(c.CardNo);
    }

    /// <summary>DS-TCG405-E/406-E answer plates and vehicle events in their own layout; other models as iDS-2CD7A46G0/P-IZHS.</summary>
    public bool UsesTcgLayout => Settings.Model is "DS-TCG405-E" or "DS-TCG406-E";
}
