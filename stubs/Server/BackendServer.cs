// Stands in for the event backend: hosts the API on a loopback address, routes each POST to its
// handler and serves the images under /media/. The public members are what the tests use.
using System.Buffers.Binary;
using System.Globalization;
using System.IO.Compression;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace ZallabexServer;

public sealed partial class BackendServer
{
    static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    readonly Dictionary<string, Func<Req, object>> routes;
    WebApplication app;

    /// <summary>Root of the API and media, for example "http://127.0.0.1:41234/" (ends in '/').</summary>
    public string BaseUrl { get; private set; }

    /// <summary>Starts on the given loopback URL(s); port 0 picks a free port. seedPath defaults to seed.json.</summary>
    public static BackendServer Start(string urls = "http://127.0.0.1:5080", string seedPath = null)
    {
        foreach (string url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries))
        {
            string host = new Uri(url).Host;
            if (host != "127.0.0.1" && host != "localhost" && host != "[::1]")
                throw new ArgumentException("The backend stand-in only binds to loopback: " + url);
        }
        var server = new BackendServer(LoadSeed(seedPath));
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(urls);
        server.app = builder.Build();
        server.app.Run(server.Handle);
        server.app.StartAsync().GetAwaiter().GetResult();
        string address = server.app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        server.BaseUrl = address.TrimEnd('/') + "/";
        return server;
    }

    public void Stop() => app.StopAsync().GetAwaiter().GetResult();

    /// <summary>Blocks until the process is asked to stop (Ctrl+C, SIGTERM) or Stop is called.</summary>
    public void WaitForShutdown() => app.WaitForShutdown();

    BackendServer(JsonObject seed)
    {
        Load(seed);
        routes = new Dictionary<string, Func<Req, object>>
        {
            ["login"] = Login,
            ["login/register"] = Register,
            ["login/forgot_password"] = ForgotPassword,
            ["login/setup_user"] = SetupUser,
            ["login/linkedin"] = r => Fail("El inicio de sesión con LinkedIn no está disponible."),
            ["attendants/add_metadata"] = AddMetadata,
            ["attendants/update_user"] = UpdateUser,
            ["chat/upload_avatar"] = UploadAvatar,
            ["notifications/add_device"] = AddDevice,
            ["payments/validate_code"] = ValidateCode,
            ["payments/complete"] = CompletePayment,
            ["contact_us/mail"] = ContactMail,
            ["sponsors/mail"] = SponsorMail,
            ["events"] = SyncEvents,
            ["devices/sync_user"] = SyncUsers,
            ["devices/sync_user_event"] = SyncUserEvents,
            ["chat/sync"] = SyncChats,
            ["chat/find"] = FindChat,
            ["chat/create"] = CreateChat,
            ["chat/chat_members"] = Members,
            ["chat/add_member"] = AddMember,
            ["chat/delete_member"] = DeleteMember,
            ["chat/update_group"] = UpdateGroup,
            ["chat/upload_group_avatar/chat_id"] = UploadGroupAvatar,
            ["chat/send"] = SendMessage,
            ["chat/messages"] = FetchMessages,
            ["conference_attendants"] = IsAttending,
            ["conference_attendants/add"] = r => SetAttending(r, true),
            ["conference_attendants/remove"] = r => SetAttending(r, false),
            ["conferences/submit_question"] = SubmitQuestion,
            ["conferences/submit_poll_answers"] = SubmitPollAnswers,
            ["conferences/submit_evaluation"] = SubmitEvaluation,
        };
        foreach (string table in Schema.Keys.Where(t => t != "event"))
            routes["catalog/sync_" + table] = r => SyncCatalog(table, r);
    }

    async Task Handle(HttpContext ctx)
    {
        string path = (ctx.Request.Path.Value ?? "").Trim('/');
        if (HttpMethods.IsGet(ctx.Request.Method) && path.StartsWith("media/"))
        {
            byte[] image;
            lock (gate) image = media.GetValueOrDefault(path.Substring(6));
            if (image == null) { ctx.Response.StatusCode = 404; return; }
            ctx.Response.ContentType = IsPng(image) ? "image/png" : "image/jpeg";
            await ctx.Response.Body.WriteAsync(image);
            return;
        }
        // "chat/upload_group_avatar/chat_id/<id>" carries its chat id in the path.
        string route = path.StartsWith("api/") ? path.Substring(4) : null, tail = null;
        if (route != null && route.StartsWith("chat/upload_group_avatar/chat_id/"))
        {
            tail = route.Substring(33);
            route = "chat/upload_group_avatar/chat_id";
        }
        if (!HttpMethods.IsPost(ctx.Request.Method) || route == null || !routes.TryGetValue(route, out Func<Req, object> handler))
        {
            ctx.Response.StatusCode = 404;
            return;
        }
        var body = new MemoryStream();
        await ctx.Request.Body.CopyToAsync(body);
        var req = new Req { Body = body.ToArray(), ContentType = ctx.Request.ContentType, ApiKey = ctx.Request.Headers["X-API-KEY"].FirstOrDefault(), Tail = tail };
        try { req.Json = JsonNode.Parse(req.Body) as JsonObject; } catch (JsonException) { }
        string reply;
        try
        {
            lock (gate) reply = JsonSerializer.Serialize(handler(req), JsonOptions);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("api/" + route + ": " + e);
            ctx.Response.StatusCode = 500;
            return;
        }
        ctx.Response.ContentType = "application/json; charset=utf-8";
        await ctx.Response.WriteAsync(reply);
    }

    // ---- What the tests may read or change ----

    public IReadOnlyList<Mail> Outbox { get { lock (gate) return outbox.ToList(); } }
    public IReadOnlyList<PollAnswer> Answers { get { lock (gate) return answers.ToList(); } }
    public IReadOnlyList<TalkQuestion> Questions { get { lock (gate) return questions.ToList(); } }
    public IReadOnlyList<Payment> Payments { get { lock (gate) return payments.ToList(); } }
    public IReadOnlyList<ChatLine> Messages { get { lock (gate) return messages.ToList(); } }
    public IReadOnlyList<PushDevice> Devices { get { lock (gate) return devices.ToList(); } }
    public IReadOnlyList<Evaluation> Evaluations { get { lock (gate) return evaluations.ToList(); } }

    /// <summary>The card billing stand-in approves the next charge (it declines every other one).</summary>
    public void ApproveNextCardChargeForTest() { lock (gate) cardChargeApproved = true; }

    /// <summary>The moment the seed's relative dates were anchored to (local time).</summary>
    public DateTime StartedAt => startedAt;

    /// <summary>1 registered and paid, -1 payment pending, -2 not registered; 0 when no such account.</summary>
    public int EventStatus(string email, int eventId)
    {
        lock (gate) { Account a = FindAccount(email); return a == null ? 0 : StatusOf(a.Id, eventId); }
    }

    public Attendee AccountOf(string email)
    {
        lock (gate)
        {
            Account a = FindAccount(email);
            return a == null ? null : new Attendee(a.Id, a.Email, a.P["first_name"], a.P["last_name"], a.P["company"], a.P["position"], a.P["country"], a.P["mobile_number"], a.P["image_name"], a.Active);
        }
    }

    public bool Attends(string email, int conferenceId)
    {
        lock (gate) { Account a = FindAccount(email); return a != null && attendance.Contains((a.Id, conferenceId)); }
    }

    /// <summary>Ids of the users currently in a chat.</summary>
    public IReadOnlyList<int> ChatMembers(int chatId)
    {
        lock (gate) return chats.FirstOrDefault(c => c.Id == chatId)?.Members.Where(m => m.Active).Select(m => m.UserId).ToList() ?? new List<int>();
    }

    /// <summary>An image served under /media/ ("name.png" or "chat_avatar/name.png"), or null.</summary>
    public byte[] Media(string path) { lock (gate) return media.GetValueOrDefault(path); }

    /// <summary>Inserts or changes a sync row (fields as strings, "id" required); the next sync returns it.</summary>
    public void Upsert(string table, IDictionary<string, string> fields)
    {
        lock (gate)
        {
            Row row = tables[table].FirstOrDefault(r => r["id"] == fields["id"]);
            if (row == null) tables[table].Add(row = NewRow(table, new Dictionary<string, string>()));
            foreach (var field in fields) row.F[field.Key] = field.Value;
            row.Modified = DateTime.UtcNow;
        }
    }

    /// <summary>Marks a sync row deleted (status "0"); the next sync tells the app to drop it.</summary>
    public void Delete(string table, string id) => Upsert(table, new Dictionary<string, string> { ["id"] = id, ["status"] = "0" });

    // ---- Request and JSON helpers ----

    sealed class Req
    {
        public JsonObject Json;
        public byte[] Body;
        public string ContentType, ApiKey, Tail;
        public JsonNode this[string key] => Json != null && Json.TryGetPropertyValue(key, out JsonNode v) ? v : null;
        public string S(string key) => Text(this[key]);
        public int? I(string key) => Int(this[key]);
    }

    /// <summary>A JSON string, number or bool as text; null for null, arrays and objects.</summary>
    static string Text(JsonNode node)
    {
        if (node is not JsonValue value) return null;
        return value.TryGetValue(out string s) ? s : value.ToJsonString();
    }

    static int? Int(JsonNode node) => ParseInt(Text(node));

    static int? ParseInt(string text) => int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) ? n : null;

    static decimal? Dec(JsonNode node) => decimal.TryParse(Text(node), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal d) ? d : null;

    static string Num(decimal d) => d == 0 ? "0" : d.ToString("0.##", CultureInfo.InvariantCulture);

    static object Fail(string message) => new { status = 0, message };

    /// <summary>The content of the multipart part called name, as IXWSDataAccess.postImageRequest writes it.</summary>
    static byte[] Part(Req r, string name)
    {
        Match m = Regex.Match(r.ContentType ?? "", "boundary=\"?([^\";]+)");
        if (!m.Success) return null;
        byte[] delimiter = Encoding.ASCII.GetBytes("--" + m.Groups[1].Value);
        byte[] body = r.Body;
        int at = body.AsSpan().IndexOf(delimiter);
        while (at >= 0)
        {
            int start = at + delimiter.Length;
            int headEnd = body.AsSpan(start).IndexOf("\r\n\r\n"u8);
            if (headEnd < 0) return null;
            headEnd += start;
            int next = body.AsSpan(headEnd + 4).IndexOf(delimiter);
            if (next < 0) return null;
            next += headEnd + 4;
            string head = Encoding.UTF8.GetString(body, start, headEnd - start);
            if (Regex.Match(head, "\\bname=\"([^\"]*)\"").Groups[1].Value == name)
                return body[(headEnd + 4)..Math.Max(headEnd + 4, next - 2)];
            at = next;
        }
        return null;
    }

    static bool IsPng(byte[] b) => b.Length > 8 && b.AsSpan(0, 8).SequenceEqual(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });

    static bool IsImage(byte[] b) => b != null && (IsPng(b) || b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8 && b[2] == 0xFF);

    /// <summary>A blank white PNG, served for every image name the seed mentions.</summary>
    static byte[] BlankPng(int size)
    {
        var raw = new byte[size * (1 + size * 3)];
        for (int y = 0; y < size; y++) Array.Fill(raw, (byte)255, y * (1 + size * 3) + 1, size * 3);
        var packed = new MemoryStream();
        using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) z.Write(raw);
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        var header = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(header, size);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), size);
        header[8] = 8;
        header[9] = 2;
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", packed.ToArray());
        Chunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    static void Chunk(Stream png, string type, byte[] data)
    {
        byte[] typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        var number = new byte[4];
        BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
        png.Write(number);
        png.Write(typed);
        uint crc = 0xFFFFFFFF;
        foreach (byte b in typed)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
        png.Write(number);
    }
}
