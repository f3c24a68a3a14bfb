// Stand-in for an ISAPI access-control device, used for tries and tests on this machine.
// Builds the app and answers the ISAPI routes tormedex calls, from what it keeps in DeviceState.
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace stubs.Device;

public static class DeviceApp
{
    /// <summary>Builds (does not run) one stand-in; several may run in one process on different addresses.</summary>
    public static WebApplication Build(string[] args)
    {
        var settings = DeviceSettings.Load(args);
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Parse(settings.Address), settings.Port));
        builder.Services.AddSingleton(settings);
        builder.Services.AddSingleton<DeviceState>();
        builder.Services.AddSingleton<DigestAuth>();
        builder.Services.AddSingleton<EventPoster>();

        var app = builder.Build();
        var s = app.Services.GetRequiredService<DeviceState>();
        var digest = app.Services.GetRequiredService<DigestAuth>();
        app.Use((ctx, next) => digest.Handle(ctx, () => next()));
        app.MapPost("/stub/events", (HttpRequest req, EventPoster poster) => poster.Trigger(req));
        MapSystem(app, s);
        MapPeople(app, s);
        MapBiometrics(app, s);
        MapPlatesAndEvents(app, s);
        app.MapFallback((HttpContext ctx) => Replies.Xml(Replies.Status(ctx.Request.Path, 4, "Invalid Operation", "notSupport"), 404));
        return app;
    }

    private static void MapSystem(WebApplication app, DeviceState s)
    {
        app.MapGet("/ISAPI/Security/userCheck", () => Replies.Xml(new XElement("userCheck",
            new XElement("statusValue", 200), new XElement("statusString", "OK"), new XElement("isDefaultPassword", false),
            new XElement("isRiskPassword", false), new XElement("isActivated", true))));

        app.MapGet("/ISAPI/System/deviceInfo", () => Replies.Xml(new XElement("DeviceInfo",
            new XElement("deviceName", "Access Controller"), new XElement("deviceID", s.Settings.Serial),
            new XElement("model", s.Settings.Model), new XElement("serialNumber", s.Settings.Serial),
            new XElement("macAddress", s.Settings.MacAddress), new XElement("firmwareVersion", s.Settings.FirmwareVersion),
            new XElement("firmwareReleasedDate", s.Settings.Build), new XElement("encoderVersion", "V2.0"),
            new XElement("encoderReleasedDate", s.Settings.Build), new XElement("deviceType", "ACS"),
            new XElement("telecontrolID", 1), new XElement("localZoneNum", 0), new XElement("alarmOutNum", 0),
            new XElement("electroLockNum", 1), new XElement("RS485Num", 1), new XElement("manufacturer", "stand-in"),
            new XElement("OEMCode", 1), new XElement("marketType", 1))));

        app.MapPut("/ISAPI/System/time", async (HttpRequest req) =>
        {
            var x = await Replies.ReadXml(req);
            if (x == null) return Replies.BadXml(req);
            lock (s.Sync) { s.TimeMode = Replies.Child(x, "timeMode"); s.LocalTime = Replies.Child(x, "localTime"); }
            return Replies.Xml(Replies.Status(req.Path));
        });

        app.MapPut("/ISAPI/Event/notification/httpHosts", async (HttpRequest req) =>
        {
            var host = (await Replies.ReadXml(req))?.Elements().FirstOrDefault(e => e.Name.LocalName == "HttpHostNotification");
            if (host == null || !int.TryParse(Replies.Child(host, "portNo"), out int port))
                return Replies.BadXml(req);
            int.TryParse(Replies.Child(host, "id"), out int id);
            lock (s.Sync) s.EventReceiver = new HttpHost(id, Replies.Child(host, "url") ?? "/", Replies.Child(host, "ipAddress") ?? "", port);
            return Replies.Xml(Replies.Status(req.Path));
        });

        // Only the headers are read by the program; a short body is enough.
        app.MapGet("/ISAPI/Event/notification/alertStream", (HttpRequest req) =>
        {
            // Unlike a device, which keeps the alert stream open and pushes events down it, this
            // answers one ResponseStatus and closes, so no event ever arrives on this connection.
            lock (s.Sync) { s.AlertStreamOpened = true; s.AlertStreamCount++; }
            return Replies.Xml(Replies.Status(req.Path));
        });

        app.MapGet("/ISAPI/AccessControl/AcsCfg", () => { lock (s.Sync) return Replies.Json(new JsonObject { ["AcsCfg"] = s.AcsCfg.DeepClone() }); });
        app.MapPut("/ISAPI/AccessControl/AcsCfg", (HttpRequest req) => Replies.Update(req, "AcsCfg", o => { foreach (var (k, v) in o) s.AcsCfg[k] = v?.DeepClone(); }, s));

        app.MapGet("/ISAPI/AccessControl/UserInfo/capabilities", () =>
            Replies.Json(new JsonObject { ["UserInfo"] = new JsonObject { ["userType"] = new JsonObject { ["@opt"] = s.UserTypeOptions } } }));

        app.MapPut("/ISAPI/AccessControl/remoteCheckCfg", (HttpRequest req) => Replies.Update(req, "RemoteCheckCfg", o => s.RemoteCheckCfg = o, s));
        app.MapPut("/ISAPI/AccessControl/remoteCheck", (HttpRequest req) => Replies.Update(req, "RemoteCheck", o =>
            s.RemoteChecks.Add(new RemoteCheckAnswer(Replies.Int(o["serialNo"]), Replies.Str(o["checkResult"]) ?? "", Replies.Str(o["info"]) ?? "")), s));
        app.MapPut("/ISAPI/AccessControl/Configuration/attendanceMode", (HttpRequest req) => Replies.Update(req, "AttendanceMode", o => s.AttendanceMode = o, s));
        app.MapPut("/ISAPI/AccessControl/keyCfg/{n:int}/attendance", (int n, HttpRequest req) => Replies.Update(req, "Attendance", o => s.AttendanceKeys[n] = o, s));
        app.MapPut("/ISAPI/AccessControl/Attendance/planTemplate/{n:int}", (int n, HttpRequest req) => Replies.Update(req, "AttendancePlanTemplate", o => s.PlanTemplates[n] = o, s));
        app.MapPut("/ISAPI/AccessControl/Attendance/weekPlan/{n:int}", (int n, HttpRequest req) => Replies.Update(req, "AttendanceWeekPlan", o => s.WeekPlans[n] = o, s));
    }

    private static void MapPeople(WebApplication app, DeviceState s)
    {
        app.MapPost("/ISAPI/AccessControl/UserInfo/Search", (HttpRequest req) => Replies.Search(req, "UserInfoSearchCond", "UserInfoSearch", "UserInfo", s,
            cond => Replies.Ordered(s.People.Keys).Where(k => Replies.Values(cond["EmployeeNoList"], "employeeNo") is var w && (w.Count == 0 || w.Contains(k))),
            k =>
            {
                var p = s.People[k].DeepClone().AsObject();
                p["numOfCard"] = s.Cards.Values.Count(c => c.EmployeeNo == k);
                p["numOfFace"] = s.Faces.ContainsKey(k) ? 1 : 0;
                p["numOfFP"] = s.Fingerprints.TryGetValue(k, out var f) ? f.Count : 0;
                return p;
            }));

        // SetUp adds or replaces a person; Modify changes the keys it is given of an existing one.
        app.MapPut("/ISAPI/AccessControl/UserInfo/SetUp", (HttpRequest req) => Replies.Update(req, "UserInfo", o =>
        {
            string no = Replies.Str(o["employeeNo"]) ?? "";
            if (no == "") return Replies.Bad("employeeNoError");
            s.People[no] = o;
            return null;
        }, s));
        app.MapPut("/ISAPI/AccessControl/UserInfo/Modify", (HttpRequest req) => Replies.Update(req, "UserInfo", o =>
        {
            if (!s.People.TryGetValue(Replies.Str(o["employeeNo"]) ?? "", out var p)) return Replies.Bad("employeeNoNotExist");
            foreach (var (k, v) in o) p[k] = v?.DeepClone();
            return null;
        }, s));
        app.MapPut("/ISAPI/AccessControl/UserInfo/Delete", (HttpRequest req) =>
            Replies.Update(req, "UserInfoDelCond", o => { foreach (var no in Replies.Values(o["EmployeeNoList"], "employeeNo")) s.RemovePerson(no); }, s));

        app.MapPost("/ISAPI/AccessControl/CardInfo/Search", (HttpRequest req) => Replies.Search(req, "CardInfoSearchCond", "CardInfoSearch", "CardInfo", s, cond =>
        {
            var people = Replies.Values(cond["EmployeeNoList"], "employeeNo");
            var cards = Replies.Values(cond["CardNoList"], "cardNo");
            return s.Cards.Values.Where(c => (people.Count == 0 || people.Contains(c.EmployeeNo)) && (cards.Count == 0 || cards.Contains(c.CardNo)))
                .OrderBy(c => c.EmployeeNo.Length).ThenBy(c => c.EmployeeNo, StringComparer.Ordinal);
        }, c => new JsonObject { ["employeeNo"] = c.EmployeeNo, ["cardNo"] = c.CardNo, ["leaderCard"] = "", ["cardType"] = c.CardType }));
        app.MapPut("/ISAPI/AccessControl/CardInfo/SetUp", (HttpRequest req) => Replies.Update(req, "CardInfo", o =>
        {
            string no = Replies.Str(o["employeeNo"]) ?? "", card = Replies.Str(o["cardNo"]) ?? "";
            if (card == "") return Replies.Bad("cardNoError");
            if (o["deleteCard"]?.GetValueKind() == JsonValueKind.True) { s.Cards.Remove(card); return null; }
            if (!s.People.ContainsKey(no)) return Replies.Bad("employeeNoNotExist");
            s.Cards[card] = new Card(no, card, Replies.Str(o["cardType"]) ?? "normalCard");
            return null;
        }, s));
        app.MapPut("/ISAPI/AccessControl/CardInfo/Delete", (HttpRequest req) => Replies.Update(req, "CardInfoDelCond", o =>
        {
            foreach (var card in Replies.Values(o["CardNoList"], "cardNo")) s.Cards.Remove(card);
            var people = Replies.Values(o["EmployeeNoList"], "employeeNo");
            foreach (var c in s.Cards.Values.Where(c => people.Contains(c.EmployeeNo)).ToList()) s.Cards.Remove(c.CardNo);
        }, s));
    }

    private static void MapBiometrics(WebApplication app, DeviceState s)
    {
        app.MapPost("/ISAPI/Intelligent/FDLib/FDSearch", (HttpRequest req) => Replies.Search(req, null, null, "MatchList", s,
            cond => Replies.Ordered(s.Faces.Keys).Where(k => Replies.Str(cond["FPID"]) is not { Length: > 0 } fpid || k == fpid),
            k => new JsonObject { ["FPID"] = k, ["faceURL"] = $"{req.Scheme}://{req.Host}/ISAPI/Intelligent/FDLib/pictures/{Uri.EscapeDataString(k)}.jpg" }));
        app.MapGet("/ISAPI/Intelligent/FDLib/pictures/{fpid}.jpg", (string fpid, HttpRequest req) =>
        {
            lock (s.Sync)
                return s.Faces.TryGetValue(fpid, out var jpeg) ? Results.Bytes(jpeg, "image/jpeg")
                    : Replies.Xml(Replies.Status(req.Path, 4, "Invalid Operation", "noFace"), 404);
        });
        // multipart: a FaceDataRecord part (JSON: faceLibType, FDID, FPID) and a FaceImage part (JPEG).
        app.MapPut("/ISAPI/Intelligent/FDLib/FDSetUp", async (HttpRequest req) =>
        {
            if (!req.HasFormContentType) return Replies.Bad("badMultipartContent");
            var form = await req.ReadFormAsync();
            string? fpid = null;
            try { fpid = Replies.Str(JsonNode.Parse(form["FaceDataRecord"].ToString())?["FPID"]); } catch (JsonException) { }
            var file = form.Files.GetFile("FaceImage") ?? form.Files.FirstOrDefault();
            if (string.IsNullOrEmpty(fpid) || file == null) return Replies.Bad("badMultipartContent");
            using var ms = new MemoryStream();
            await file.CopyToAsync(ms);
            var jpeg = ms.ToArray();
            if (jpeg.Length < 4 || jpeg[0] != 0xFF || jpeg[1] != 0xD8) return Replies.Bad("badFaceImage");
            lock (s.Sync) s.Faces[fpid] = jpeg;
            return Replies.Ok();
        });
        app.MapPut("/ISAPI/Intelligent/FDLib/FDSearch/Delete", (HttpRequest req) =>
            Replies.Update(req, null, o => { foreach (var fpid in Replies.Values(o["FPID"], "value")) s.Faces.Remove(fpid); }, s));

        // Answers multipart/form-data with boundary "MIME_boundary" (the literal the program
        // scans for with DS-K1T341 models; other models read the boundary from the header).
        app.MapPost("/ISAPI/AccessControl/CaptureFaceData", async (HttpRequest req) =>
        {
            // The capture request is read and its content ignored. A device takes a picture with
            // its camera and reports its progress as it goes, but this stub answers at once with
            // captureProgress 100 and the picture from Media.Jpeg().
            await Replies.ReadXml(req);
            var body = new MemoryStream();
            void Part(string headers, byte[] content)
            {
                body.Write(Encoding.ASCII.GetBytes($"--MIME_boundary\r\n{headers}\r\nContent-Length: {content.Length}\r\n\r\n"));
                body.Write(content);
                body.Write("\r\n"u8);
            }
            Part("Content-Disposition: form-data; name=\"CaptureFaceData\"\r\nContent-Type: application/xml",
                Encoding.UTF8.GetBytes(new XElement("CaptureFaceData", new XElement("captureProgress", 100)).ToString()));
            Part("Content-Disposition: form-data; name=\"faceDataUrl\"; filename=\"face.jpg\"\r\nContent-Type: image/jpeg", Media.Jpeg());
            body.Write("--MIME_boundary--\r\n"u8);
            return Results.Bytes(body.ToArray(), "multipart/form-data; boundary=MIME_boundary");
        });

        // Each call with the same searchID gives the person's next finger, then status "NoFP".
        var cursors = new Dictionary<string, int>();
        app.MapPost("/ISAPI/AccessControl/FingerPrintUpload", async (HttpRequest req) =>
        {
            var cond = (await Replies.ReadJson(req))?["FingerPrintCond"];
            if (cond == null) return Replies.Bad("badJsonContent");
            string no = Replies.Str(cond["employeeNo"]) ?? "", key = (Replies.Str(cond["searchID"]) ?? "") + "|" + no;
            int wantedId = Replies.Int(cond["fingerPrintID"]);
            lock (s.Sync)
            {
                var fingers = s.Fingerprints.GetValueOrDefault(no);
                int last = cursors.GetValueOrDefault(key);
                var next = fingers?.FirstOrDefault(f => wantedId > 0 ? f.Key == wantedId : f.Key > last);
                var info = new JsonObject { ["searchID"] = Replies.Str(cond["searchID"]), ["status"] = "NoFP" };
                if (next is { Key: > 0 } f)
                {
                    if (wantedId == 0) cursors[key] = f.Key;
                    info["status"] = "OK";
                    info["FingerPrintList"] = new JsonArray(new JsonObject
                    {
                        ["cardReaderNo"] = Math.Max(1, Replies.Int(cond["cardReaderNo"])), ["fingerPrintID"] = f.Key,
                        ["fingerType"] = "normalFP", ["fingerData"] = f.Value,
                    });
                }
                else cursors.Remove(key);
                return Replies.Json(new JsonObject { ["FingerPrintInfo"] = info });
            }
        });
        // The reply carries no subStatusCode: the program takes any subStatusCode as a failure here.
        app.MapPost("/ISAPI/AccessControl/FingerPrint/SetUp", async (HttpRequest req) =>
        {
            var cfg = (await Replies.ReadJson(req))?["FingerPrintCfg"];
            string no = Replies.Str(cfg?["employeeNo"]) ?? "", data = Replies.Str(cfg?["fingerData"]) ?? "";
            int id = Replies.Int(cfg?["fingerPrintID"]);
            bool ok = no != "" && id is >= 1 and <= 10 && data != "";
            if (ok) lock (s.Sync) { if (!s.Fingerprints.TryGetValue(no, out var f)) s.Fingerprints[no] = f = []; f[id] = data; }
            var readers = cfg?["enableCardReader"] is JsonArray a && a.Count > 0 ? a.Select(r => Replies.Int(r)).ToList() : [1];
            var list = readers.Select(r => (JsonNode)new JsonObject { ["id"] = r, ["cardReaderRecvStatus"] = ok ? 1 : 0, ["errorMsg"] = ok ? "" : "badFingerPrint" });
            return Replies.Json(new JsonObject { ["FingerPrintStatus"] = new JsonObject { ["StatusList"] = new JsonArray(list.ToArray()) } });
        });
        app.MapPut("/ISAPI/AccessControl/FingerPrint/Delete", (HttpRequest req) => Replies.Update(req, "FingerPrintDelete", o =>
        {
            string no = Replies.Str(o["EmployeeNoDetail"]?["employeeNo"]) ?? "";
            if (!s.Fingerprints.TryGetValue(no, out var f)) return;
            if (o["EmployeeNoDetail"]?["fingerPrintID"] is JsonArray ids && ids.Count > 0)
                foreach (var id in ids) f.Remove(Replies.Int(id));
            else f.Clear();
            if (f.Count == 0) s.Fingerprints.Remove(no);
        }, s));
        app.MapPost("/ISAPI/AccessControl/CaptureFingerPrint", async (HttpRequest req) =>
        {
            // A device scans a finger on its sensor and rates that scan. Here the template comes
            // from Media.FingerTemplate(), fingerPrintQuality is a random number from 60 to 99,
            // and fingerNo is only echoed back (a missing or zero fingerNo gives 1).
            var x = await Replies.ReadXml(req);
            int.TryParse(x == null ? null : Replies.Child(x, "fingerNo"), out int fingerNo);
            return Replies.Xml(new XElement("CaptureFingerPrint", new XElement("fingerData", Media.FingerTemplate()),
                new XElement("fingerNo", Math.Max(1, fingerNo)), new XElement("fingerPrintQuality", Random.Shared.Next(60, 100))));
        });
    }

    private static void MapPlatesAndEvents(WebApplication app, DeviceState s)
    {
        app.MapPost("/ISAPI/Traffic/channels/1/searchLPListAudit", async (HttpRequest req) =>
        {
            var x = await Replies.ReadXml(req);
            if (x == null) return Replies.BadXml(req);
            string plate = Replies.Child(x, "LicensePlate") ?? "";
            int.TryParse(Replies.Child(x, "searchID"), out int searchId);
            int.TryParse(Replies.Child(x, "searchResultPosition"), out int position);
            if (!int.TryParse(Replies.Child(x, "maxResults"), out int max) || max <= 0) max = 30;
            lock (s.Sync)
            {
                var all = s.Plates.Where(p => plate == "" || p.LicensePlate.Equals(plate, StringComparison.OrdinalIgnoreCase)).ToList();
                var page = all.Skip(Math.Max(0, position)).Take(max).ToList();
                var head = new List<object> { new XElement("searchID", searchId), new XElement("responseStatus", true),
                    new XElement("responseStatusStrg", Replies.SearchStatus(page.Count, position, all.Count)) };
                if (s.UsesTcgLayout) // DS-TCG405-E / DS-TCG406-E
                    head.Add(new XElement("LicensePlateInfoList", new XElement("numOfMatches", page.Count), new XElement("totalMatches", all.Count),
                        new XElement("searchResultPosition", position), new XElement("maxResults", max),
                        page.Select(p => new XElement("LicensePlateInfo", new XElement("id", p.Id), new XElement("LicensePlate", p.LicensePlate),
                            new XElement("type", p.ListType), new XElement("cardNo", p.CardNo != "" ? p.CardNo : p.CardId),
                            new XElement("effectiveTime", p.EffectiveTime), new XElement("createTime", p.CreateTime)))));
                else // iDS-2CD7A46G0/P-IZHS: dates must be xs:dateTime
                    head.AddRange([new XElement("numOfMatches", page.Count), new XElement("totalMatches", all.Count),
                        new XElement("LicensePlateInfoList", page.Select(p => new XElement("LicensePlateInfo", new XElement("id", p.Id),
                            new XElement("LicensePlate", p.LicensePlate), new XElement("type", p.ListType),
                            new XElement("createTime", Replies.XmlDate(p.CreateTime)), new XElement("effectiveTime", Replies.XmlDate(p.EffectiveTime)),
                            new XElement("cardID", p.CardId != "" ? p.CardId : p.CardNo), new XElement("effectiveStartDate", Replies.XmlDate(p.EffectiveStartDate)))))]);
                return Replies.Xml(new XElement("LPListAuditSearchResult", head));
            }
        });
        // A plate with an id replaces the one with that id; without an id it replaces the same plate text or gets a new id.
        app.MapPut("/ISAPI/Traffic/channels/1/licensePlateAuditData/record", (HttpRequest req) => Replies.Update(req, null, o =>
        {
            if (o["LicensePlateInfoList"] is not JsonArray list) return Replies.Bad("badJsonContent");
            foreach (var n in list)
            {
                string id = Replies.Str(n?["id"]) ?? "", text = Replies.Str(n?["LicensePlate"]) ?? "";
                if (text == "") return Replies.Bad("badLicensePlate");
                var p = s.Plates.FirstOrDefault(q => id != "" ? q.Id == id : q.LicensePlate.Equals(text, StringComparison.OrdinalIgnoreCase));
                if (p == null) s.Plates.Add(p = new Plate { Id = id != "" ? id : (s.Plates.Select(q => int.TryParse(q.Id, out int i) ? i : 0).DefaultIfEmpty().Max() + 1).ToString() });
                p.LicensePlate = text;
                p.ListType = Replies.Str(n?["listType"]) ?? "";
                p.CardNo = Replies.Str(n?["cardNo"]) ?? "";
                p.CardId = Replies.Str(n?["cardID"]) ?? "";
                p.CreateTime = Replies.Str(n?["createTime"]) ?? DateTime.Now.ToString("s");
                p.EffectiveStartDate = Replies.Str(n?["effectiveStartDate"]) ?? DateTime.Now.ToString("yyyy-MM-dd");
                p.EffectiveTime = Replies.Str(n?["effectiveTime"]) ?? "";
            }
            return null;
        }, s));
        app.MapPut("/ISAPI/Traffic/channels/1/DelLicensePlateAuditData", (HttpRequest req) => Replies.Update(req, null, o =>
        {
            if (o["deleteAllEnabled"]?.GetValueKind() == JsonValueKind.True) s.Plates.Clear();
            var ids = (o["id"] as JsonArray)?.Select(Replies.Str).ToHashSet() ?? [];
            s.Plates.RemoveAll(p => ids.Contains(p.Id));
        }, s));

        app.MapPost("/ISAPI/AccessControl/AcsEvent", (HttpRequest req) => Replies.Search(req, "AcsEventCond", "AcsEvent", "InfoList", s, cond =>
        {
            int major = Replies.Int(cond["major"]), minor = Replies.Int(cond["minor"]);
            string? person = Replies.Str(cond["employeeNoString"]);
            DateTimeOffset? start = DateTimeOffset.TryParse(Replies.Str(cond["startTime"]), out var a) ? a : null;
            DateTimeOffset? end = DateTimeOffset.TryParse(Replies.Str(cond["endTime"]), out var b) ? b : null;
            return s.Events.Where(e => (major == 0 || e.Major == major) && (minor == 0 || e.Minor == minor)
                    && (string.IsNullOrEmpty(person) || e.EmployeeNoString == person)
                    && (start == null && end == null || DateTimeOffset.TryParse(e.Time, out var t) && (start == null || t >= start) && (end == null || t <= end)))
                .OrderBy(e => e.SerialNo);
        }, e => JsonSerializer.SerializeToNode(e, DeviceSettings.Web)!));
    }
}

/// <summary>Reading requests and writing replies the way the program decodes them.</summary>
public static class Replies
{
    private static readonly JsonSerializerOptions Out = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static IResult Json(JsonNode node, int status = 200) => Results.Text(node.ToJsonString(Out), "application/json", Encoding.UTF8, status);

    public static IResult Xml(XElement root, int status = 200) =>
        Results.Text("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + root.ToString(SaveOptions.DisableFormatting), "application/xml", Encoding.UTF8, status);

    public static IResult Ok() => Json(new JsonObject { ["statusCode"] = 1, ["statusString"] = "OK", ["subStatusCode"] = "ok", ["errorCode"] = 0, ["errorMsg"] = "" });

    public static IResult BadXml(HttpRequest req) => Xml(Status(req.Path, 6, "Invalid XML Content", "badXmlContent"), 400);

    public static IResult Bad(string sub) => Json(new JsonObject { ["statusCode"] = 6, ["statusString"] = "Invalid Content", ["subStatusCode"] = sub, ["errorCode"] = 6, ["errorMsg"] = sub }, 400);

    public static XElement Status(string url, int code = 1, string status = "OK", string sub = "ok") => new("ResponseStatus",
        new XElement("requestURL", url), new XElement("statusCode", code), new XElement("statusString", status),
        new XElement("subStatusCode", sub), new XElement("errorCode", code == 1 ? 0 : code), new XElement("errorMsg", code == 1 ? "" : sub));

    /// <summary>Reads a JSON body, takes the object under <paramref name="wrapper"/> (or the whole body) and applies it under the state lock; a change may answer its own error.</summary>
    public static async Task<IResult> Update(HttpRequest req, string? wrapper, Func<JsonObject, IResult?> apply, DeviceState s)
    {
        var body = await ReadJson(req);
        if ((wrapper == null ? body : body?[wrapper]) is not JsonObject o) return Bad("badJsonContent");
        lock (s.Sync) return apply(o.DeepClone().AsObject()) ?? Ok();
    }

    public static Task<IResult> Update(HttpRequest req, string? wrapper, Action<JsonObject> apply, DeviceState s) =>
        Update(req, wrapper, o => { apply(o); return null; }, s);

    /// <summary>A JSON search: the condition under <paramref name="condKey"/>, one page of what <paramref name="select"/> finds, listed under <paramref name="listKey"/>.</summary>
    public static async Task<IResult> Search<T>(HttpRequest req, string? condKey, string? wrapper, string listKey, DeviceState s,
        Func<JsonNode, IEnumerable<T>> select, Func<T, JsonNode> item)
    {
        var body = await ReadJson(req);
        if ((condKey == null ? body : body?[condKey]) is not JsonObject cond) return Bad("badJsonContent");
        lock (s.Sync)
        {
            var (page, head) = Page(select(cond).ToList(), cond);
            if (page.Count > 0) head[listKey] = new JsonArray(page.Select(item).ToArray());
            return Json(wrapper == null ? head : new JsonObject { [wrapper] = head });
        }
    }

    public static async Task<JsonNode?> ReadJson(HttpRequest req)
    {
        try { return JsonNode.Parse(await new StreamReader(req.Body, Encoding.UTF8).ReadToEndAsync()); }
        catch (JsonException) { return null; }
    }

    public static async Task<XElement?> ReadXml(HttpRequest req)
    {
        try { return XDocument.Parse(await new StreamReader(req.Body, Encoding.UTF8).ReadToEndAsync()).Root; }
        catch (System.Xml.XmlException) { return null; }
    }

    public static string? Child(XElement e, string name) => e.Elements().FirstOrDefault(c => c.Name.LocalName == name)?.Value;

    public static string? Str(JsonNode? n) => n is JsonValue ? n.ToString() : null;

    public static int Int(JsonNode? n) => n is JsonValue v && (v.TryGetValue<int>(out int i) || int.TryParse(v.ToString(), out i)) ? i : 0;

    /// <summary>The given key of each object in a JSON list, e.g. employeeNo of EmployeeNoList.</summary>
    public static HashSet<string> Values(JsonNode? list, string key) =>
        (list as JsonArray)?.Select(n => Str(n?[key])).OfType<string>().ToHashSet() ?? [];

    /// <summary>Numbers in numeric order ("2" before "10"), then the rest.</summary>
    public static IEnumerable<string> Ordered(IEnumerable<string> keys) => keys.OrderBy(k => k.Length).ThenBy(k => k, StringComparer.Ordinal);

    public static string SearchStatus(int count, int position, int total) => count == 0 ? "NO MATCH" : position + count < total ? "MORE" : "OK";

    /// <summary>One page from searchResultPosition/maxResults, with searchID, responseStatusStrg, numOfMatches, totalMatches.</summary>
    public static (List<T> Page, JsonObject Head) Page<T>(List<T> all, JsonNode cond)
    {
        int position = Math.Max(0, Int(cond["searchResultPosition"])), max = Int(cond["maxResults"]);
        var page = all.Skip(position).Take(max > 0 ? max : 30).ToList();
        return (page, new JsonObject
        {
            ["searchID"] = Str(cond["searchID"]) ?? "1", ["responseStatusStrg"] = SearchStatus(page.Count, position, all.Count),
            ["numOfMatches"] = page.Count, ["totalMatches"] = all.Count,
        });
    }

    public static string XmlDate(string value) => (DateTime.TryParse(value, out var d) ? d : DateTime.Now).ToString("yyyy-MM-ddTHH:mm:ss");
}
