// Stands in for the event backend: attendance to talks, questions to speakers, poll and evaluation
// answers (once per user and poll, and per talk for talk evaluations).
using System.Globalization;
using System.Text.Json.Nodes;

namespace ZallabexServer;

public sealed partial class BackendServer
{
    Row Talk(Session s, Req r) => Find("conference", ParseInt(r.S("conference_id"))?.ToString(), s.EventId);

    object IsAttending(Req r)
    {
        Session s = Auth(r);
        Row talk = s == null ? null : Talk(s, r);
        return new { result = talk != null && attendance.Contains((s.UserId, int.Parse(talk["id"]))) ? 1 : 0 };
    }

    object SetAttending(Req r, bool attend)
    {
        Session s = Confirmed(r);
        if (s == null) return Fail("Solo los asistentes registrados pueden agendar conferencias.");
        Row talk = Talk(s, r);
        if (talk == null) return Fail("Conferencia no encontrada.");
        if (attend) attendance.Add((s.UserId, int.Parse(talk["id"])));
        else attendance.Remove((s.UserId, int.Parse(talk["id"])));
        return new { status = 1 };
    }

    object SubmitQuestion(Req r)
    {
        Session s = Confirmed(r);
        if (s == null) return Fail("Solo los asistentes registrados pueden preguntar.");
        Row talk = Talk(s, r);
        string text = r.S("question")?.Trim();
        if (talk == null) return Fail("Conferencia no encontrada.");
        if (string.IsNullOrEmpty(text)) return Fail("Escriba su pregunta.");
        questions.Add(new TalkQuestion(s.UserId, s.EventId, int.Parse(talk["id"]), r.I("speaker_id"), text, DateTime.UtcNow));
        return new { status = 1, result = 1 };
    }

    /// <summary>
    /// {"answers":[{"question_id","answer"}], "poll_id": n} for the event evaluation (kind 1) and polls
    /// (kind 19), or {"answers":[...], "target_id": talk} for a talk evaluation (kind 18). Result 1
    /// stored, -1 already answered, 0 refused.
    /// </summary>
    object SubmitPollAnswers(Req r)
    {
        Session s = Confirmed(r);
        if (s == null) return new { result = 0, message = "Solo los asistentes registrados pueden responder." };
        var given = new List<(Row Question, string Answer)>();
        foreach (JsonNode node in r["answers"] as JsonArray ?? new JsonArray())
            given.Add((Find("poll_question", ParseInt(Text((node as JsonObject)?["question_id"]))?.ToString(), s.EventId), Text((node as JsonObject)?["answer"])));
        if (given.Count == 0 || given.Any(g => g.Question == null)) return new { result = 0, message = "Respuestas inválidas." };
        Row poll = Find("poll", r["poll_id"] != null ? ParseInt(r.S("poll_id"))?.ToString() : given[0].Question["poll_id"], s.EventId);
        if (poll == null || given.Any(g => g.Question["poll_id"] != poll["id"])) return new { result = 0, message = "Las respuestas no corresponden a la encuesta." };
        int? target = r["target_id"] != null ? r.I("target_id") : null;
        Row talk = target == null ? null : Find("conference", target.ToString(), s.EventId);
        if (poll["kind_id"] == "18" ? talk == null || talk["no_review"] != "0" : target != null || poll["kind_id"] != "1" && poll["kind_id"] != "19")
            return new { result = 0, message = "Esta evaluación no está disponible." };
        DateTime now = DateTime.Now;
        if (now < LocalTime(poll["start_time"]) || now > LocalTime(poll["end_time"])) return new { result = 0, message = "La encuesta no está abierta." };
        int pollId = int.Parse(poll["id"]);
        if (answers.Any(a => a.UserId == s.UserId && a.PollId == pollId && a.TargetId == target)) return new { result = -1, message = "Usted ya ha realizado esta evaluación" };
        Row missing = tables["poll_question"].FirstOrDefault(q => q["status"] == "1" && q["poll_id"] == poll["id"] && !given.Any(g => g.Question == q && !string.IsNullOrWhiteSpace(g.Answer)));
        if (missing != null) return new { result = 0, message = "Faltó responder la pregunta: " + missing["question"] };
        foreach (var g in given) answers.Add(new PollAnswer(s.UserId, s.EventId, pollId, target, int.Parse(g.Question["id"]), g.Question["question"], g.Answer, DateTime.UtcNow));
        return new { result = 1 };
    }

    /// <summary>The older evaluation form (no caller in the app): every field is kept as sent.</summary>
    object SubmitEvaluation(Req r)
    {
        Session s = Confirmed(r);
        if (s == null || r.Json == null) return Fail("Solo los asistentes registrados pueden evaluar.");
        evaluations.Add(new Evaluation(s.UserId, s.EventId, r.Json.ToDictionary(p => p.Key, p => Text(p.Value)), DateTime.UtcNow));
        return new { status = 1, result = 1 };
    }

    static DateTime LocalTime(string text) =>
        DateTime.TryParseExact(text, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime at) ? at : DateTime.MinValue;
}
