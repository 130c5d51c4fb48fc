// Stands in for the event backend: its in-memory data (catalog tables, accounts, sessions, chats and
// what the app posts), loaded from seed.json with dates written relative to the day it starts.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ZallabexServer;

public sealed record Mail(string To, string Subject, string Body, DateTime SentAt);
public sealed record PollAnswer(int UserId, int EventId, int PollId, int? TargetId, int? QuestionId, string Question, string Answer, DateTime At);
public sealed record TalkQuestion(int UserId, int EventId, int ConferenceId, int? SpeakerId, string Text, DateTime At);
public sealed record Payment(int Id, int UserId, int EventId, int MethodId, int PaymentKind, decimal Total, string PromotionCode, string ValidationCode, string CardLastFour, bool Paid, DateTime At);
public sealed record ChatLine(long Id, int ChatId, int UserId, string Text, string From, DateTime At);
public sealed record PushDevice(string Token, int EventId, string BundleId, string OsKind, int? UserId, DateTime At);
public sealed record Evaluation(int UserId, int EventId, IReadOnlyDictionary<string, string> Fields, DateTime At);
public sealed record Attendee(int Id, string Email, string FirstName, string LastName, string Company, string Position, string Country, string MobileNumber, string ImageName, bool Active);

public sealed partial class BackendServer
{
    const string DateFormat = "yyyy-MM-dd HH:mm:ss";
    const int MaxAttempts = 5;
    static readonly TimeSpan LockTime = TimeSpan.FromMinutes(15);

    /// <summary>The columns each sync table sends, as the app's processFromServer reads them.</summary>
    static readonly Dictionary<string, string[]> Schema = new Dictionary<string, string[]>
    {
        ["event"] = new[] { "id", "status", "start_date", "end_date", "name", "description", "event_image_name", "about_us_image_name", "web_page_url", "contact_facebook", "contact_twitter", "contact_youtube", "contact_linkedin", "place_name", "place_description", "place_image_name", "place_url", "hex_color", "map_image_name", "ad_image_name" },
        ["conference"] = new[] { "id", "status", "speaker_id", "kind_id", "no_review", "title", "start_time", "end_time", "place", "summary", "image_name", "event_id" },
        ["conference_kind"] = new[] { "id", "status", "kind_name", "event_id" },
        ["speaker"] = new[] { "id", "status", "sector_id", "hidden", "name", "company", "position", "known_by", "image_name", "event_id" },
        ["sector"] = new[] { "id", "status", "name", "event_id" },
        ["sponsor"] = new[] { "id", "status", "sponsor_name", "kind_id", "image_name", "description", "sponsor_url", "kind_name", "priority", "event_id" },
        ["poll"] = new[] { "id", "status", "title", "start_time", "end_time", "hidden", "kind_id", "event_id" },
        ["poll_question"] = new[] { "id", "status", "poll_id", "question", "options", "kind_id", "event_id", "validation" },
        ["event_tier"] = new[] { "id", "status", "price", "valid_for", "tier_name", "description", "start_date", "end_date", "image_name", "event_id" },
        ["payment_method"] = new[] { "id", "status", "name", "api_user", "api_password", "payment_kind_id", "event_id" },
        ["event_gallery"] = new[] { "id", "status", "gallery_name", "image_name", "url", "video_url", "event_id" },
        ["event_gallery_image"] = new[] { "id", "status", "gallery_id", "image_name", "description", "video_url", "url", "is_thumbnail", "event_id" },
        ["blog"] = new[] { "id", "status", "title", "article", "image_name", "web_url", "author", "event_id" },
        ["speaker_conference"] = new[] { "id", "status", "speaker_id", "conference_id", "event_id" },
        ["media"] = new[] { "id", "status", "title_name", "image_name", "video_url", "event_id" },
    };

    static readonly Dictionary<string, string> Defaults = new Dictionary<string, string> { ["status"] = "1", ["hidden"] = "0", ["no_review"] = "0", ["is_thumbnail"] = "0", ["valid_for"] = "1" };
    static readonly string[] ProfileFields = { "first_name", "last_name", "company", "position", "country", "state", "city", "mobile_number", "sector_id", "image_name" };

    sealed class Row
    {
        public Dictionary<string, string> F;
        public DateTime Modified;
        public string this[string key] => F.GetValueOrDefault(key);
    }

    sealed class Account
    {
        public int Id;
        public string Email;
        public bool Active;
        public Dictionary<string, string> P = new Dictionary<string, string>();
        public DateTime Modified;
        public int Failures;
        public DateTime LastFailure;
        public string ResetCode;
        public int ResetEvent;
        public DateTime ResetUntil;
        byte[] salt, hash;

        public void SetPassword(string password)
        {
            salt = RandomNumberGenerator.GetBytes(16);
            hash = Derive(password, salt);
        }

        public bool Check(string password) => CryptographicOperations.FixedTimeEquals(Derive(password ?? "", salt), hash);

        static byte[] Derive(string password, byte[] salt) => Rfc2898DeriveBytes.Pbkdf2(password, salt, 20000, HashAlgorithmName.SHA256, 32);
    }

    sealed class Registration { public int Id, UserId, EventId, State; public DateTime Modified; }
    sealed class Session { public string Key; public int UserId, EventId; }
    sealed class Member { public int UserId; public bool Active = true; public DateTime Modified; }
    sealed class Promo { public string Code; public int EventId; public decimal Percent, Amount; }

    sealed class Chat
    {
        public int Id, EventId, Kind;
        public string Title, ImageName;
        public DateTime Modified;
        public List<Member> Members = new List<Member>();
        public Member MemberOf(int userId) => Members.FirstOrDefault(m => m.UserId == userId);
    }

    readonly object gate = new object();
    DateTime startedAt;
    string staffEmail;
    readonly Dictionary<string, List<Row>> tables = new Dictionary<string, List<Row>>();
    readonly List<Account> accounts = new List<Account>();
    readonly List<Registration> registrations = new List<Registration>();
    readonly List<Session> sessions = new List<Session>();
    readonly List<Chat> chats = new List<Chat>();
    readonly List<ChatLine> messages = new List<ChatLine>();
    readonly List<Promo> promos = new List<Promo>();
    readonly List<Mail> outbox = new List<Mail>();
    readonly List<PollAnswer> answers = new List<PollAnswer>();
    readonly List<TalkQuestion> questions = new List<TalkQuestion>();
    readonly List<Payment> payments = new List<Payment>();
    bool cardChargeApproved;
    readonly List<PushDevice> devices = new List<PushDevice>();
    readonly List<Evaluation> evaluations = new List<Evaluation>();
    readonly HashSet<(int User, int Conference)> attendance = new HashSet<(int, int)>();
    readonly Dictionary<string, byte[]> media = new Dictionary<string, byte[]>();
    int mediaCount;

    static JsonObject LoadSeed(string path)
    {
        path ??= Path.Combine(AppContext.BaseDirectory, "seed.json");
        if (File.Exists(path)) return JsonNode.Parse(File.ReadAllText(path)).AsObject();
        using Stream embedded = typeof(BackendServer).Assembly.GetManifestResourceStream("seed.json");
        return JsonNode.Parse(embedded).AsObject();
    }

    /// <summary>
    /// Every scalar becomes a string. A string starting with "@" is a date relative to the start:
    /// "@D HH:mm" is day D (0 today, -1 yesterday) at that local time, "@now+M" / "@now-M" is M
    /// minutes from now.
    /// </summary>
    string Scalar(JsonNode node)
    {
        string text = Text(node);
        if (text == null || !text.StartsWith("@")) return text;
        if (text.StartsWith("@now")) return startedAt.AddMinutes(text.Length == 4 ? 0 : int.Parse(text.Substring(4), CultureInfo.InvariantCulture)).ToString(DateFormat, CultureInfo.InvariantCulture);
        string[] parts = text.Substring(1).Split(' ');
        return startedAt.Date.AddDays(int.Parse(parts[0], CultureInfo.InvariantCulture)).Add(TimeSpan.Parse(parts[1], CultureInfo.InvariantCulture)).ToString(DateFormat, CultureInfo.InvariantCulture);
    }

    Row NewRow(string table, Dictionary<string, string> fields)
    {
        foreach (string column in Schema[table])
            if (!fields.ContainsKey(column)) fields[column] = Defaults.GetValueOrDefault(column);
        return new Row { F = fields, Modified = DateTime.UtcNow };
    }

    void Load(JsonObject seed)
    {
        startedAt = DateTime.Now;
        startedAt = startedAt.AddTicks(-(startedAt.Ticks % TimeSpan.TicksPerSecond));
        staffEmail = Text(seed["staff_email"]);
        byte[] blank = BlankPng(16);
        foreach (var table in seed["tables"].AsObject())
        {
            tables[table.Key] = table.Value.AsArray().Select(item => NewRow(table.Key, item.AsObject().ToDictionary(p => p.Key, p => Scalar(p.Value)))).ToList();
            foreach (Row row in tables[table.Key])
                foreach (var field in row.F.Where(f => f.Key.EndsWith("image_name") && f.Value != null)) media[field.Value] = blank;
        }
        foreach (string table in Schema.Keys.Where(t => !tables.ContainsKey(t))) tables[table] = new List<Row>();
        foreach (JsonNode item in seed["accounts"].AsArray())
        {
            var account = new Account { Id = (int)Int(item["id"]), Email = Text(item["email"]).ToLowerInvariant(), Active = item["active"]?.GetValue<bool>() ?? true, Modified = DateTime.UtcNow };
            foreach (string field in ProfileFields) account.P[field] = Scalar(item[field]);
            account.SetPassword(Text(item["password"]));
            accounts.Add(account);
            if (account.P["image_name"] != null) media[account.P["image_name"]] = blank;
            foreach (var status in item["events"]?.AsObject() ?? new JsonObject())
                registrations.Add(new Registration { Id = registrations.Count + 1, UserId = account.Id, EventId = int.Parse(status.Key), State = (int)Int(status.Value), Modified = DateTime.UtcNow });
        }
        foreach (JsonNode item in seed["promo_codes"]?.AsArray() ?? new JsonArray())
            promos.Add(new Promo { Code = Text(item["code"]), EventId = (int)Int(item["event_id"]), Percent = Dec(item["percent"]) ?? 0, Amount = Dec(item["amount"]) ?? 0 });
        foreach (JsonNode item in seed["chats"]?.AsArray() ?? new JsonArray())
        {
            var chat = new Chat { Id = (int)Int(item["id"]), EventId = (int)Int(item["event_id"]), Kind = (int)Int(item["kind"]), Title = Text(item["title"]), ImageName = Text(item["image_name"]), Modified = DateTime.UtcNow };
            chat.Members.AddRange(item["members"].AsArray().Select(m => new Member { UserId = (int)Int(m), Modified = DateTime.UtcNow }));
            chats.Add(chat);
            if (chat.ImageName != null) media["chat_avatar/" + chat.ImageName] = blank;
            foreach (JsonNode line in item["messages"]?.AsArray() ?? new JsonArray())
                messages.Add(new ChatLine(messages.Count + 1, chat.Id, (int)Int(line["user_id"]), Text(line["message"]), null, LocalTime(Scalar(line["at"])).ToUniversalTime()));
        }
    }

    // ---- Lookups shared by the handlers ----

    Account FindAccount(string email) => email == null ? null : accounts.FirstOrDefault(a => a.Email == email.Trim().ToLowerInvariant());

    Account AccountById(int id) => accounts.FirstOrDefault(a => a.Id == id);

    Row Find(string table, string id, int? eventId = null) =>
        id == null ? null : tables[table].FirstOrDefault(r => r["id"] == id && r["status"] == "1" && (eventId == null || r["event_id"] == eventId.ToString()));

    Row Event(string id) => Find("event", ParseInt(id)?.ToString());

    Registration RegistrationOf(int userId, int eventId) => registrations.FirstOrDefault(r => r.UserId == userId && r.EventId == eventId);

    int StatusOf(int userId, int eventId) => RegistrationOf(userId, eventId)?.State ?? -2;

    /// <summary>The session of X-API-KEY, while its account is active.</summary>
    Session Auth(Req r)
    {
        Session s = r.ApiKey == null ? null : sessions.FirstOrDefault(x => x.Key == r.ApiKey);
        return s != null && AccountById(s.UserId)?.Active == true ? s : null;
    }

    /// <summary>The session of a registered, paid attendee (event status 1).</summary>
    Session Confirmed(Req r)
    {
        Session s = Auth(r);
        return s != null && StatusOf(s.UserId, s.EventId) == 1 ? s : null;
    }

    /// <summary>The tier on sale now, or null.</summary>
    Row CurrentTier(int eventId)
    {
        DateTime now = DateTime.Now;
        return tables["event_tier"].FirstOrDefault(t => t["status"] == "1" && t["event_id"] == eventId.ToString() && LocalTime(t["start_date"]) <= now && now <= LocalTime(t["end_date"]));
    }

    void Send(string to, string subject, string body)
    {
        outbox.Add(new Mail(to, subject, body, DateTime.UtcNow));
        Console.WriteLine("----- mail (not sent) -----\nTo: " + to + "\nSubject: " + subject + "\n\n" + body + "\n---------------------------");
    }

    static bool ValidEmail(string email) => email != null && Regex.IsMatch(email, @"^[^@\s""]+@[^@\s""]+\.[^@\s""]+$");
}
