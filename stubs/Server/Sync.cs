// Stands in for the event backend: the incremental sync endpoints. Each answers {"response": [rows]}
// with the rows of the event changed at or after last_update; a deleted row has status "0".
using System.Globalization;
using System.Text.RegularExpressions;

namespace ZallabexServer;

public sealed partial class BackendServer
{
    /// <summary>The app's "yyyy-MM-dd HH:mm:ss +0000" as UTC; missing or unreadable means everything.</summary>
    static DateTime Since(string lastUpdate)
    {
        if (lastUpdate == null || lastUpdate.Length < 19 || !DateTime.TryParseExact(lastUpdate.Substring(0, 19), DateFormat, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime at))
            return DateTime.MinValue;
        Match offset = Regex.Match(lastUpdate.Substring(19), @"([+-])(\d\d):?(\d\d)");
        if (offset.Success) at -= (offset.Groups[1].Value == "-" ? -1 : 1) * new TimeSpan(int.Parse(offset.Groups[2].Value), int.Parse(offset.Groups[3].Value), 0);
        return at;
    }

    static Dictionary<string, string> Project(string table, Row row) => Schema[table].ToDictionary(c => c, c => row[c]);

    object SyncEvents(Req r)
    {
        DateTime since = Since(r.S("last_update"));
        string client = r.S("client_id");
        return new { status = 1, response = tables["event"].Where(e => e["client_id"] == client && e.Modified >= since).Select(e => Project("event", e)).ToList() };
    }

    object SyncCatalog(string table, Req r)
    {
        DateTime since = Since(r.S("last_update"));
        string eventId = ParseInt(r.S("event_id"))?.ToString();
        var rows = tables[table].Where(x => x.Modified >= since && (x["event_id"] == eventId || table == "payment_method" && x["event_id"] == "0"));
        return new { status = 1, response = rows.Select(x => Project(table, x)).ToList() };
    }

    /// <summary>The confirmed attendees of the key's event, and the caller with private fields.</summary>
    object SyncUsers(Req r)
    {
        Session s = Auth(r);
        if (s == null) return Fail("Sesión no válida.");
        DateTime since = Since(r.S("last_update"));
        var listed = registrations.Where(g => g.EventId == s.EventId && g.State == 1).ToDictionary(g => g.UserId, g => g.Modified);
        listed.TryAdd(s.UserId, DateTime.MinValue);
        var rows = accounts.Where(a => listed.ContainsKey(a.Id) && (a.Modified >= since || listed[a.Id] >= since)).OrderBy(a => a.Id).Select(a => UserRow(a, a.Id == s.UserId));
        return new { status = 1, response = rows.ToList() };
    }

    /// <summary>Registrations of the key's event; one still waiting for payment is sent as deleted.</summary>
    object SyncUserEvents(Req r)
    {
        Session s = Auth(r);
        if (s == null) return Fail("Sesión no válida.");
        DateTime since = Since(r.S("last_update"));
        var rows = registrations.Where(g => g.EventId == s.EventId && g.Modified >= since).Select(g => new Dictionary<string, string>
        {
            ["id"] = g.Id.ToString(), ["status"] = g.State == 1 ? "1" : "0", ["user_id"] = g.UserId.ToString(), ["event_id"] = g.EventId.ToString(),
        });
        return new { status = 1, response = rows.ToList() };
    }

    object SyncChats(Req r)
    {
        Session s = Auth(r);
        if (s == null) return Fail("Sesión no válida.");
        DateTime since = Since(r.S("last_update"));
        var rows = chats.Where(c => c.EventId == s.EventId && c.MemberOf(s.UserId) != null && ChatModified(c, s.UserId) >= since).OrderBy(c => c.Id);
        return new { status = 1, response = rows.Select(c => ChatRow(c, s.UserId)).ToList() };
    }
}
