// Stands in for the event backend: networking chats of an event (one-to-one kind 1, groups kind 3),
// their members, group names and images, and messages with rising ids.
using System.Globalization;
using System.Text.Json.Nodes;

namespace ZallabexServer;

public sealed partial class BackendServer
{
    Account Other(Chat c, int viewer) => c.Kind == 1 ? AccountById(c.Members.FirstOrDefault(m => m.UserId != viewer)?.UserId ?? 0) : null;

    /// <summary>The chat as the viewer sees it: a one-to-one chat shows the other person.</summary>
    Dictionary<string, string> ChatRow(Chat c, int viewer)
    {
        Account other = Other(c, viewer);
        return new Dictionary<string, string>
        {
            ["id"] = c.Id.ToString(),
            ["status"] = c.MemberOf(viewer)?.Active == true ? "1" : "0",
            ["kind"] = c.Kind.ToString(),
            ["event_id"] = c.EventId.ToString(),
            ["title"] = other == null ? c.Title : (other.P["first_name"] + " " + other.P["last_name"]).Trim(),
            ["image_name"] = other == null ? c.ImageName : other.P["image_name"],
            ["position"] = other?.P["position"],
            ["description"] = other != null ? other.P["company"] : c.Members.Count(m => m.Active) + " participantes",
        };
    }

    DateTime ChatModified(Chat c, int viewer) =>
        new[] { c.Modified, c.MemberOf(viewer)?.Modified ?? DateTime.MinValue, Other(c, viewer)?.Modified ?? DateTime.MinValue }.Max();

    /// <summary>A chat of the key's event that the caller is in.</summary>
    Chat MyChat(Session s, string id)
    {
        int? n = ParseInt(id);
        Chat c = s == null ? null : chats.FirstOrDefault(x => x.Id == n && x.EventId == s.EventId);
        return c?.MemberOf(s.UserId)?.Active == true ? c : null;
    }

    static object No(string message) => new { result = false, message };

    Dictionary<string, string> MessageRow(ChatLine m) => new Dictionary<string, string>
    {
        ["id"] = m.Id.ToString(),
        ["message"] = m.Text,
        ["user_id"] = m.UserId.ToString(),
        ["image_name"] = AccountById(m.UserId)?.P["image_name"],
        ["last_update"] = m.At.ToString(DateFormat, CultureInfo.InvariantCulture),
    };

    object FindChat(Req r)
    {
        Session s = Confirmed(r);
        Chat c = MyChat(s, r.S("id"));
        return c == null ? No("Conversación no encontrada.") : new { result = true, response = ChatRow(c, s.UserId) };
    }

    /// <summary>One contact and no title: the one-to-one chat of the two (reused if it exists); otherwise a group.</summary>
    object CreateChat(Req r)
    {
        Session s = Confirmed(r);
        if (s == null) return No("Solo los asistentes registrados pueden conversar.");
        List<int> ids = (r["users"] as JsonArray)?.Select(Int).Where(i => i != null && i != s.UserId).Select(i => i.Value).Distinct().ToList() ?? new List<int>();
        if (ids.Count == 0) return No("Seleccione al menos un contacto.");
        if (ids.Any(id => AccountById(id)?.Active != true || StatusOf(id, s.EventId) != 1)) return No("Algún contacto no está disponible.");
        string title = r.S("title")?.Trim();
        bool group = !string.IsNullOrEmpty(title) || ids.Count > 1;
        Chat chat = group ? null : chats.FirstOrDefault(c => c.EventId == s.EventId && c.Kind == 1 && c.MemberOf(s.UserId) != null && c.MemberOf(ids[0]) != null);
        if (chat == null)
        {
            chat = new Chat { Id = chats.Count == 0 ? 1 : chats.Max(c => c.Id) + 1, EventId = s.EventId, Kind = group ? 3 : 1, Modified = DateTime.UtcNow };
            chat.Title = !group ? null : string.IsNullOrEmpty(title) ? string.Join(", ", ids.Prepend(s.UserId).Select(id => AccountById(id).P["first_name"])) : title;
            chat.Members.AddRange(ids.Prepend(s.UserId).Select(id => new Member { UserId = id, Modified = DateTime.UtcNow }));
            chats.Add(chat);
        }
        foreach (Member m in chat.Members.Where(m => !m.Active))
        {
            m.Active = true;
            m.Modified = DateTime.UtcNow;
        }
        return new { result = true, response = ChatRow(chat, s.UserId) };
    }

    /// <summary>The app counts the mere presence of "result" as success, so failures leave it out.</summary>
    object Members(Req r)
    {
        Chat c = MyChat(Confirmed(r), r.S("id"));
        if (c == null) return Fail("Conversación no encontrada.");
        var members = c.Members.Where(m => m.Active).Select(m => AccountById(m.UserId)).Where(a => a != null).Select(a => new Dictionary<string, string>
        {
            ["id"] = a.Id.ToString(), ["first_name"] = a.P["first_name"], ["last_name"] = a.P["last_name"], ["image_name"] = a.P["image_name"],
        });
        return new { status = 1, result = members.ToList() };
    }

    object AddMember(Req r)
    {
        Session s = Confirmed(r);
        Chat c = MyChat(s, r.S("chat_id"));
        Account a = AccountById(r.I("user_id") ?? 0);
        if (c == null || c.Kind != 3) return No("Grupo no encontrado.");
        if (a?.Active != true || StatusOf(a.Id, s.EventId) != 1) return No("El contacto no está disponible.");
        Member m = c.MemberOf(a.Id);
        if (m == null) c.Members.Add(m = new Member { UserId = a.Id });
        m.Active = true;
        m.Modified = c.Modified = DateTime.UtcNow;
        return new { result = true };
    }

    /// <summary>The caller leaves the chat; later syncs send it to them as deleted.</summary>
    object DeleteMember(Req r)
    {
        Session s = Confirmed(r);
        Chat c = MyChat(s, r.S("chat_id"));
        if (c == null) return No("Conversación no encontrada.");
        Member m = c.MemberOf(s.UserId);
        m.Active = false;
        m.Modified = c.Modified = DateTime.UtcNow;
        return new { result = true };
    }

    object UpdateGroup(Req r)
    {
        Chat c = MyChat(Confirmed(r), r.S("chat_id"));
        string title = r.S("title")?.Trim();
        if (c == null || c.Kind != 3) return No("Grupo no encontrado.");
        if (string.IsNullOrEmpty(title)) return No("Escriba el nombre del grupo.");
        c.Title = title;
        c.Modified = DateTime.UtcNow;
        return new { result = true };
    }

    object UploadGroupAvatar(Req r)
    {
        Chat c = MyChat(Confirmed(r), r.Tail);
        byte[] image = Part(r, "avatar_image");
        if (c == null || c.Kind != 3) return Fail("Grupo no encontrado.");
        if (!IsImage(image)) return Fail("La imagen no es válida.");
        string name = "chat_" + c.Id + "_" + ++mediaCount + (IsPng(image) ? ".png" : ".jpg");
        media["chat_avatar/" + name] = image;
        c.ImageName = name;
        c.Modified = DateTime.UtcNow;
        return new { status = 1, result = name };
    }

    object SendMessage(Req r)
    {
        Session s = Confirmed(r);
        Chat c = MyChat(s, r.S("chat_id"));
        string text = r.S("message");
        if (c == null) return No("Conversación no encontrada.");
        if (string.IsNullOrWhiteSpace(text)) return No("Mensaje vacío.");
        var m = new ChatLine(messages.Count + 1, c.Id, s.UserId, text, r.S("chat_from"), DateTime.UtcNow);
        messages.Add(m);
        return new { result = true, response = MessageRow(m) };
    }

    object FetchMessages(Req r)
    {
        Chat c = MyChat(Confirmed(r), r.S("chat_id"));
        if (c == null) return No("Conversación no encontrada.");
        long last = long.TryParse(r.S("last_id"), NumberStyles.Integer, CultureInfo.InvariantCulture, out long n) ? n : 0;
        return new { result = true, response = messages.Where(m => m.ChatId == c.Id && m.Id > last).OrderBy(m => m.Id).Select(MessageRow).ToList() };
    }
}
