// Stands in for the event backend: accounts and sessions (login, registration, questionnaire,
// password reset, profile, avatar, push devices), payments and promo codes, and the mails the app
// asks the backend to send. Charging a card is a billing stand-in: it declines ("Tarjeta rechazada.")
// unless a test has called ApproveNextCardChargeForTest, and then charges the card data the app sent.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ZallabexServer;

public sealed partial class BackendServer
{
    /// <summary>What login and registration answer: the key bound to user and event, and the user row.</summary>
    object SessionReply(Account a, int eventId, string message, bool setup = false)
    {
        Session s = sessions.FirstOrDefault(x => x.UserId == a.Id && x.EventId == eventId);
        if (s == null) sessions.Add(s = new Session { Key = RandomNumberGenerator.GetHexString(32, true), UserId = a.Id, EventId = eventId });
        Dictionary<string, string> info = UserRow(a, true);
        info["event_status"] = StatusOf(a.Id, eventId).ToString();
        if (setup) info["userId"] = info["id"];
        return new { status = 1, message, api_key = s.Key, info };
    }

    Dictionary<string, string> UserRow(Account a, bool withPrivate)
    {
        var row = new Dictionary<string, string> { ["id"] = a.Id.ToString(), ["status"] = a.Active ? "1" : "0", ["first_name"] = a.P["first_name"], ["last_name"] = a.P["last_name"], ["image_name"] = a.P["image_name"] };
        if (withPrivate)
        {
            row["email"] = a.Email;
            foreach (string field in ProfileFields) row[field] = a.P[field];
        }
        return row;
    }

    object Login(Req r)
    {
        Row ev = Event(r.S("event_id"));
        Account a = FindAccount(r.S("username"));
        if (ev == null) return Fail("Evento no encontrado.");
        // No account with this e-mail: "not registered" without a key, which opens the app's form for new attendees.
        if (a == null) return new { status = 1, message = "Regístrese para continuar.", info = new Dictionary<string, string> { ["event_status"] = "-2" } };
        if (a.Failures >= MaxAttempts && DateTime.UtcNow - a.LastFailure > LockTime) a.Failures = 0;
        if (a.Failures >= MaxAttempts) return new { status = -3, message = "Ha excedido el numero de intentos permitidos." };
        if (!a.Check(r.S("password")))
        {
            a.Failures++;
            a.LastFailure = DateTime.UtcNow;
            return a.Failures >= MaxAttempts ? new { status = -3, message = "Ha excedido el numero de intentos permitidos." } : new { status = -1, message = "Usuario o contraseña incorrectos." };
        }
        a.Failures = 0;
        if (!a.Active) return new { status = -2, message = "Usuario desactivado." };
        return SessionReply(a, int.Parse(ev["id"]), "Bienvenido.");
    }

    object Register(Req r)
    {
        Row ev = Event(r.S("event_id"));
        string email = r.S("username")?.Trim().ToLowerInvariant(), password = r.S("password");
        var extras = r["extras"] as JsonObject ?? new JsonObject();
        if (ev == null) return Fail("Evento no encontrado.");
        if (!ValidEmail(email)) return Fail("Email inválido.");
        if (password == null || password.Length < 3) return Fail("La contraseña debe tener al menos 3 caracteres.");
        if (string.IsNullOrWhiteSpace(Text(extras["first_name"])) || string.IsNullOrWhiteSpace(Text(extras["last_name"]))) return Fail("Indique su nombre y apellido.");
        if (FindAccount(email) != null) return Fail("Ya existe una cuenta con este correo, inicie sesión.");
        int eventId = int.Parse(ev["id"]);
        string error = ReadMetadata(eventId, r["metadata"], out var items);
        if (error != null) return Fail(error);
        var a = new Account { Id = accounts.Max(x => x.Id) + 1, Email = email, Active = true, Modified = DateTime.UtcNow };
        foreach (string field in ProfileFields) a.P[field] = field == "image_name" ? null : Text(extras[field])?.Trim();
        a.SetPassword(password);
        accounts.Add(a);
        Enroll(a.Id, eventId, items);
        return SessionReply(a, eventId, "Registro exitoso.");
    }

    /// <summary>The questionnaire of an account that exists but is not registered to the key's event.</summary>
    object AddMetadata(Req r)
    {
        Session s = Auth(r);
        if (s == null) return Fail("Sesión no válida, inicie sesión de nuevo.");
        string error = ReadMetadata(s.EventId, r["metadata"], out var items);
        if (error != null) return Fail(error);
        Enroll(s.UserId, s.EventId, items);
        return new { status = 1, event_status = StatusOf(s.UserId, s.EventId) };
    }

    /// <summary>Registers the user (paid events wait for payment: -1) and keeps the questionnaire answers.</summary>
    void Enroll(int userId, int eventId, List<(Row Question, string Text, string Answer)> items)
    {
        if (RegistrationOf(userId, eventId) == null)
        {
            Row tier = CurrentTier(eventId);
            bool paid = tier != null && decimal.Parse(tier["price"], CultureInfo.InvariantCulture) > 0;
            registrations.Add(new Registration { Id = registrations.Count + 1, UserId = userId, EventId = eventId, State = paid ? -1 : 1, Modified = DateTime.UtcNow });
        }
        foreach (var item in items)
        {
            if (item.Question != null) answers.RemoveAll(x => x.UserId == userId && x.TargetId == null && x.QuestionId == ParseInt(item.Question["id"]));
            answers.Add(new PollAnswer(userId, eventId, ParseInt(item.Question?["poll_id"]) ?? 0, null, ParseInt(item.Question?["id"]), item.Text, item.Answer, DateTime.UtcNow));
        }
    }

    /// <summary>Reads [{"question": text, "answer": text}] and checks it against the event's kind-17 questions.</summary>
    string ReadMetadata(int eventId, JsonNode metadata, out List<(Row Question, string Text, string Answer)> items)
    {
        var polls = tables["poll"].Where(p => p["status"] == "1" && p["kind_id"] == "17" && p["event_id"] == eventId.ToString()).Select(p => p["id"]).ToHashSet();
        List<Row> asked = tables["poll_question"].Where(q => q["status"] == "1" && polls.Contains(q["poll_id"])).ToList();
        items = new List<(Row, string, string)>();
        foreach (JsonNode node in metadata as JsonArray ?? new JsonArray())
        {
            string text = Text((node as JsonObject)?["question"]);
            items.Add((asked.FirstOrDefault(q => q["question"] == text), text, Text((node as JsonObject)?["answer"])));
        }
        foreach (Row question in asked)
        {
            string answer = items.FirstOrDefault(i => i.Question == question).Answer;
            if (string.IsNullOrWhiteSpace(answer)) return "Faltó responder la pregunta: " + question["question"];
            string pattern = question["validation"];
            if (pattern != null && pattern.Contains('^') && !Regex.IsMatch(answer, pattern)) return "Formato erróneo en la pregunta: " + question["question"];
        }
        return null;
    }

    object ForgotPassword(Req r)
    {
        Account a = FindAccount(r.S("username"));
        Row ev = Event(r.S("event_id"));
        if (a == null) return new { result = 0, message = "No existe una cuenta con ese correo." };
        a.ResetCode = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
        a.ResetEvent = ev == null ? 0 : int.Parse(ev["id"]);
        a.ResetUntil = DateTime.UtcNow.AddHours(1);
        Send(a.Email, "Recuperación de contraseña", "Hola " + a.P["first_name"] + ",\n\nRecibimos una solicitud para restablecer su contraseña" + (ev == null ? "" : " de " + ev["name"]) +
            ".\nSu código de verificación es: " + a.ResetCode + "\nEs válido durante una hora. Si usted no lo solicitó, ignore este mensaje.");
        return new { result = 1, message = "Se ha enviado email de recuperación exitosamente." };
    }

    /// <summary>Sets a new password with the code mailed by forgot_password, and signs in to that event.</summary>
    object SetupUser(Req r)
    {
        Account a = FindAccount(r.S("username"));
        string password = r.S("password");
        if (a == null || a.ResetCode == null || a.ResetCode != r.S("secret") || DateTime.UtcNow > a.ResetUntil) return Fail("Código inválido o vencido.");
        if (password == null || password.Length < 3) return Fail("La contraseña debe tener al menos 3 caracteres.");
        a.SetPassword(password);
        a.ResetCode = null;
        a.Failures = 0;
        if (!a.Active) return new { status = -2, message = "Usuario desactivado." };
        if (Event(a.ResetEvent.ToString()) == null) return new { status = 1, message = "Contraseña actualizada." };
        return SessionReply(a, a.ResetEvent, "Contraseña actualizada.", true);
    }

    object UpdateUser(Req r)
    {
        Session s = Auth(r);
        var user = r["user"] as JsonObject;
        if (s == null || user == null) return new { result = false, message = "Sesión no válida." };
        Account a = AccountById(s.UserId);
        string email = Text(user["email"])?.Trim().ToLowerInvariant();
        if (email != null && (!ValidEmail(email) || FindAccount(email) is Account other && other != a)) return new { result = false, message = "El correo no es válido o ya está en uso." };
        if (email != null) a.Email = email;
        foreach (string field in new[] { "first_name", "last_name", "company", "position", "country", "state", "city", "mobile_number" })
            if (user.ContainsKey(field)) a.P[field] = Text(user[field])?.Trim();
        a.Modified = DateTime.UtcNow;
        return new { result = true };
    }

    object UploadAvatar(Req r)
    {
        Session s = Auth(r);
        byte[] image = Part(r, "avatar_image");
        if (s == null) return Fail("Sesión no válida.");
        if (!IsImage(image)) return Fail("La imagen no es válida.");
        string name = "avatar_" + s.UserId + "_" + ++mediaCount + (IsPng(image) ? ".png" : ".jpg");
        media[name] = image;
        Account a = AccountById(s.UserId);
        a.P["image_name"] = name;
        a.Modified = DateTime.UtcNow;
        return new { status = 1, result = name };
    }

    object AddDevice(Req r)
    {
        string token = r.S("token");
        int? eventId = ParseInt(r.S("event_id"));
        if (string.IsNullOrWhiteSpace(token) || eventId == null) return Fail("Dispositivo sin token.");
        devices.RemoveAll(d => d.Token == token);
        devices.Add(new PushDevice(token, eventId.Value, r.S("bundle_id"), r.S("os_kind"), Auth(r)?.UserId, DateTime.UtcNow));
        return new { status = 1 };
    }

    Promo FindPromo(string code, int eventId) =>
        string.IsNullOrWhiteSpace(code) ? null : promos.FirstOrDefault(p => p.EventId == eventId && string.Equals(p.Code, code.Trim(), StringComparison.OrdinalIgnoreCase));

    object ValidateCode(Req r)
    {
        Promo promo = FindPromo(r.S("code"), ParseInt(r.S("event_id")) ?? 0);
        if (promo == null) return Fail("Código de promoción inválido.");
        return new { status = 1, result = new { code = promo.Code, percent = Num(promo.Percent), amount = Num(promo.Amount) } };
    }

    /// <summary>PayPal (7) and an approved card (3) pay at once; a declined card records nothing; any other
    /// kind is offline and stays pending (-1).</summary>
    object CompletePayment(Req r)
    {
        Session s = Auth(r);
        if (s == null) return Fail("Sesión no válida, inicie sesión de nuevo.");
        var data = r["payment_data"] as JsonObject ?? new JsonObject();
        int kind = r.I("payment_kind") ?? 0;
        Row method = tables["payment_method"].FirstOrDefault(m => m["id"] == Text(data["method_id"]) && m["status"] == "1" && (m["event_id"] == s.EventId.ToString() || m["event_id"] == "0"));
        if (method == null || method["payment_kind_id"] != kind.ToString()) return Fail("Método de pago inválido.");
        Registration reg = RegistrationOf(s.UserId, s.EventId);
        if (reg == null) return new { status = 0, event_status = -2, message = "Complete su registro antes de pagar." };
        if (reg.State == 1) return new { status = 0, event_status = 1, message = "Su registro ya está pagado." };
        Row tier = CurrentTier(s.EventId);
        if (tier == null) return Fail("No hay una tarifa vigente para este evento.");
        string code = Text(data["promotion_code"]), validation = Text(data["validation_code"]);
        Promo promo = FindPromo(code, s.EventId);
        if (!string.IsNullOrWhiteSpace(code) && promo == null) return Fail("Código de promoción inválido.");
        decimal price = decimal.Parse(tier["price"], CultureInfo.InvariantCulture);
        decimal expected = Math.Max(0, promo == null ? price : promo.Percent != 0 ? price - price * promo.Percent / 100 : price - promo.Amount);
        decimal? total = Dec(data["total"]);
        if (total == null || Math.Abs(total.Value - expected) >= 0.01m) return Fail("El total no coincide con la tarifa vigente.");
        if (kind == 7 && string.IsNullOrWhiteSpace(validation)) return Fail("Falta la confirmación de PayPal.");
        string lastFour = null;
        if (kind == 3)
        {
            string card = Regex.Replace(Text((data["card"] as JsonObject)?["num"]) ?? "", "[^0-9]", "");
            bool approved = cardChargeApproved;
            cardChargeApproved = false;
            if (!approved || card.Length < 4) return new { status = 0, event_status = reg.State, message = "Tarjeta rechazada." };
            lastFour = card.Substring(card.Length - 4);
        }
        bool paid = kind == 7 || kind == 3;
        var payment = new Payment(payments.Count + 1, s.UserId, s.EventId, int.Parse(method["id"]), kind, total.Value, code, validation, lastFour, paid, DateTime.UtcNow);
        payments.Add(payment);
        Account a = AccountById(s.UserId);
        Row ev = Event(s.EventId.ToString());
        string amount = "$ " + total.Value.ToString("0.00", CultureInfo.InvariantCulture) + " MXN";
        if (paid)
        {
            reg.State = 1;
            reg.Modified = DateTime.UtcNow;
            Send(a.Email, "Registro confirmado: " + ev["name"], "Hola " + a.P["first_name"] + ",\n\nRecibimos su pago de " + amount + " con " + method["name"] + (lastFour == null ? "" : " terminada en " + lastFour) + " (folio " + payment.Id + ").\nSu registro a " + ev["name"] + " está confirmado.");
        }
        else
        {
            Send(a.Email, "Instrucciones de pago: " + ev["name"], "Hola " + a.P["first_name"] + ",\n\nPara concluir su registro pague " + amount + " por " + method["name"] + ".\n" + method["instructions"] +
                "\nReferencia: " + s.EventId + "-" + s.UserId + "-" + payment.Id + "\nUna vez recibido el pago le confirmaremos su registro.");
        }
        return new { status = 1, event_status = reg.State, payment_id = payment.Id.ToString() };
    }

    object ContactMail(Req r)
    {
        if (r.Json == null) return Fail("No se pudieron leer los datos del formulario; evite las comillas.");
        if (!ValidEmail(r.S("email")) || string.IsNullOrWhiteSpace(r.S("message"))) return Fail("Indique un email válido y su mensaje.");
        Row ev = Event(r.S("event_id"));
        Send(ev?["contact_email"] ?? staffEmail, "Contacto desde la app: " + r.S("first_name") + " " + r.S("last_name"), string.Join("\n", r.Json.Select(p => p.Key + ": " + Text(p.Value))));
        return new { status = 1, message = "Mensaje enviado." };
    }

    object SponsorMail(Req r)
    {
        if (r.Json == null || r.Json.Count == 0) return Fail("No se pudieron leer los datos del formulario.");
        Send(Event(r.S("event_id"))?["contact_email"] ?? staffEmail, "Solicitud de patrocinio", string.Join("\n", r.Json.Select(p => p.Key + ": " + Text(p.Value))));
        return new { status = 1, message = "Solicitud enviada." };
    }
}
