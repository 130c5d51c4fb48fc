/*
 * Takes a logged-in attendee through a talk's attendance, a question to its speaker, and
 * evaluations of the event, talks and polls, checking both the screens and what the shared server
 * stored. The helpers open the running talk from the program, log the test account in and reopen
 * the main menu, or pick a side-menu entry. Every test that logs in logs out in a finally block,
 * and any row added to the server is deleted there too. Some steps first bring about the state
 * they need, such as ticking attendance only if it is unticked, because server data persists
 * across the shared fixture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

namespace Zallabex.Tests
{
    [Collection("app")]
    public class TalksTests
    {
        /// <summary>
        /// Account used by every logged-in test here. The assertions on questions and answers
        /// expect its user id on the server to be 103.
        /// </summary>
        const string Carla = "carla.mendez@example.com";
        /// <summary>
        /// Title of the talk that is running now. The assertions expect its conference id on the
        /// server to be 3.
        /// </summary>
        const string RunningTalk = "Cadenas de suministro resilientes";
        readonly AppFixture app;

        public TalksTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>Main menu → Programa → the running talk's detail.</summary>
        string OpenRunningTalk()
        {
            // Starts from the current screen, so callers must already be on the event's main menu.
            string screen = app.Run("tap menuListView " + AppFixture.Row(app.Phone.Screen(), "Programa"));
            return app.Run("tap expandableProgram " + AppFixture.Row(screen, RunningTalk));
        }

        /// <summary>Logs carla in, then opens the event's main menu again.</summary>
        void OpenEventAsCarla()
        {
            app.OpenEvent();
            app.LogIn(Carla, "carla123");
            // Logging in leaves the phone on another screen, so the event is opened again to get
            // back to its main menu.
            app.OpenEvent();
        }

        string SideMenu(string entry)
        {
            string screen = app.Run("tap menuButton");
            return app.Run("tap listViewPopUp " + AppFixture.Row(screen, entry));
        }

        [Fact]
        public void J10_AttendanceIsConfirmedAndCancelledOnTheTalkDetail()
        {
            app.OpenEvent();
            OpenRunningTalk();
            // Ticking attendance as a guest redirects to login. After logging in, the app returns
            // to the talk detail with the box still unticked.
            Assert.Contains("activity: LoginActivity", app.Run("check Question"));
            try
            {
                app.Run("type etUsuario " + Carla);
                app.Run("type etContraseña carla123");
                string screen = app.Run("tap btnIniciarSesion");
                Assert.Contains("activity: CalendarDetailViewActivity", screen);
                Assert.Contains("Question (CheckBox): [ ]", screen);

                // Ticking shows a confirmation dialog. Only after Aceptar is the attendance stored
                // for conference 3, and only then does the question button appear.
                screen = app.Run("check Question");
                Assert.Contains("dialog: Al aceptar asistir a la conferencia", screen);
                screen = app.Run("button Aceptar");
                Assert.Contains("buttonQuestion (Button): Hacer una pregunta", screen);
                Assert.True(app.Server.Attends(Carla, 3));

                // Leaving and reopening the detail shows that the tick comes from stored
                // attendance, not just from the widget's state.
                app.Run("back");
                screen = app.Run("tap expandableProgram " + AppFixture.Row(app.Phone.Screen(), RunningTalk));
                Assert.Contains("Question (CheckBox): [x]", screen);

                // Unticking needs no dialog. It removes the attendance on the server and hides the
                // button at once, and reopening confirms both.
                screen = app.Run("check Question");
                Assert.Contains("Question (CheckBox): [ ]", screen);
                Assert.DoesNotContain("buttonQuestion", screen);
                Assert.False(app.Server.Attends(Carla, 3));
                app.Run("back");
                screen = app.Run("tap expandableProgram " + AppFixture.Row(app.Phone.Screen(), RunningTalk));
                Assert.Contains("Question (CheckBox): [ ]", screen);
            }
            finally
            {
                app.LogOut();
            }
        }

        [Fact]
        public void J11_AnAttendeeAsksTheSpeakerOnceWhileTheTalkRuns()
        {
            OpenEventAsCarla();
            try
            {
                string screen = OpenRunningTalk();
                // Attendance may be left over from an earlier test, so the box is ticked only when
                // it is empty.
                if (screen.Contains("Question (CheckBox): [ ]"))
                {
                    app.Run("check Question");
                    app.Run("button Aceptar");
                }
                app.Run("back");
                screen = app.Run("tap expandableProgram " + AppFixture.Row(app.Phone.Screen(), RunningTalk));
                // Carriage returns are stripped so the line can be matched up to its newline.
                // Ending right after the background name means the button has no disabled flag
                // while the talk runs and nothing has been asked yet.
                Assert.Contains("buttonQuestion (Button): Hacer una pregunta bg=green_parrallelogram\n", screen.Replace("\r", ""));

                app.Run("tap buttonQuestion");
                app.Run("type questionEditText ¿Qué riesgos conviene priorizar?");
                // With the network down the send fails and the question stays to be sent again.
                System.Net.IWebProxy proxy = System.Net.WebRequest.DefaultWebProxy;
                // Web requests are routed through a loopback proxy so the send fails, as the toast
                // assertion expects. Restoring the proxy in finally lets the retry and later tests
                // reach the server.
                System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy("http://127.0.0.1:9");
                try
                {
                    screen = app.Run("tap sendQuestionButton");
                }
                finally
                {
                    System.Net.WebRequest.DefaultWebProxy = proxy;
                }
                Assert.Contains("toast: Ha ocurrido un error al enviar la pregunta, intentelo de nuevo", screen);
                Assert.Contains("questionEditText (EditText): ¿Qué riesgos conviene priorizar?", screen);
                // The retry sends the same text, which is stored with user 103 and conference 3.
                screen = app.Run("tap sendQuestionButton");
                Assert.Contains("toast: Su pregunta ha sido enviada correctamente", screen);
                Assert.Contains(app.Server.Questions, q => q.UserId == 103 && q.ConferenceId == 3 && q.Text == "¿Qué riesgos conviene priorizar?");

                // Reopening the talk shows the button disabled: each attendee may ask only once.
                // The check that follows unticks attendance to leave the talk as it was.
                screen = app.Run("tap expandableProgram " + AppFixture.Row(screen, RunningTalk));
                Assert.Contains("buttonQuestion (Button): Hacer una pregunta bg=green_parrallelogram disabled", screen);
                app.Run("check Question");

                // A talk that has not started yet: attending shows the button, but disabled.
                app.Run("back");
                // This panel has not started yet. Once attendance is ticked its button shows but
                // stays disabled, and unticking it afterwards must remove the attendance for
                // conference 4.
                string panel = "Panel: financiamiento para PyMEs";
                screen = app.Run("tap expandableProgram " + AppFixture.Row(app.Phone.Screen(), panel));
                if (screen.Contains("Question (CheckBox): [ ]"))
                {
                    app.Run("check Question");
                    app.Run("button Aceptar");
                }
                app.Run("back");
                screen = app.Run("tap expandableProgram " + AppFixture.Row(app.Phone.Screen(), panel));
                Assert.Contains("buttonQuestion (Button): Hacer una pregunta bg=green_parrallelogram disabled", screen);
                app.Run("check Question");
                Assert.False(app.Server.Attends(Carla, 4));
            }
            finally
            {
                app.LogOut();
            }
        }

        [Fact]
        public void J25_TheEventIsEvaluatedOnceFromTheSideMenu()
        {
            OpenEventAsCarla();
            try
            {
                string screen = SideMenu("Evaluar");
                // The event evaluation shows as available before this user has sent it.
                Assert.Contains("textview_status (TextView): Disponible", screen);
                screen = app.Run("tap RLbtnEvaluationQuestions");
                Assert.Contains("Calificación general del evento", screen);
                Assert.Contains("multipleOptionsButton (Button): Seleccionar", screen);

                // Only question 1 is answered, with four stars, so the send is refused and the
                // message names question 2.
                app.Run("tap btnStar4");
                screen = app.Run("tap sendButton");
                Assert.Contains("dialog: \"Registro\" Faltó responder la pregunta 2: ¿Volvería a asistir?", screen);
                app.Run("button Ok");

                app.Run("tap multipleOptionsButton");
                app.Run("tap Listview 0");
                app.Run("tap continuarBtn");
                app.Run("type answerEditText Muy buena organización");
                screen = app.Run("tap sendButton");
                Assert.Contains("txtTitle (TextView): GRACIAS", screen);
                // Answers for user 103 and poll 2, in stored order: question 5 holds the star
                // count 4, question 6 a bracketed list of the chosen option, and question 7 the
                // typed text.
                var sent = app.Server.Answers.Where(a => a.UserId == 103 && a.PollId == 2).Select(a => a.QuestionId + "=" + a.Answer);
                Assert.Equal(new[] { "5=4", "6=[\"Sí\"]", "7=Muy buena organización" }, sent);

                app.Run("tap botonAceptar");
                // Opening the evaluation again and sending is refused with the already-done
                // message, so each user can send it only once.
                app.Run("tap RLbtnEvaluationQuestions");
                screen = app.Run("tap sendButton");
                Assert.Contains("content (TextView): Usted ya ha realizado esta evaluación", screen);
            }
            finally
            {
                app.LogOut();
            }
        }

        [Fact]
        public void J26_OnlyARunningTalkIsEvaluated()
        {
            // A talk of today that is not running at any hour of the run: the evening one before noon, else the morning one.
            DateTime start = DateTime.Today.AddHours(DateTime.Now.Hour < 12 ? 18 : 6);
            // For example, a run at 10:15 stores 18:00 to 19:00, and a run at 15:00 stores 06:00
            // to 07:00. The times are written in the invariant culture, and conference 90 is
            // deleted in finally.
            app.Server.Upsert("conference", new Dictionary<string, string> { ["id"] = "90", ["kind_id"] = "1", ["title"] = "Mesa de casos de éxito", ["start_time"] = start.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), ["end_time"] = start.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), ["place"] = "Sala A", ["summary"] = "Empresas que crecieron con la cumbre.", ["event_id"] = "1" });
            OpenEventAsCarla();
            try
            {
                string screen = SideMenu("Evaluar");
                // The not-running talk is listed with an empty title, no speakers and its hours as
                // HH:mm, and "Clausura" is absent. Tapping it must leave the app on
                // EvaluationsActivity rather than open a form.
                Assert.Contains("Mesa de casos de éxito | titulo:  | speakers:  | horario: " + start.ToString("HH:mm") + " - " + start.AddHours(1).ToString("HH:mm"), screen);
                Assert.DoesNotContain("Clausura", screen);
                screen = app.Run("tap conferenceEvaluationsList " + AppFixture.Row(screen, "Mesa de casos de éxito"));
                Assert.Contains("activity: EvaluationsActivity", screen);

                // The row is looked up before the screen changes. The running talk shows as
                // available and opens its form.
                string row = AppFixture.Row(screen, RunningTalk);
                Assert.Matches(RunningTalk + ".*estado: Disponible", screen);
                screen = app.Run("tap conferenceEvaluationsList " + row);
                Assert.Contains("conferenceNameTextView (TextView): " + RunningTalk, screen);
                // btnStar3#2 is the second star row. Question 8 gets 5, question 9 gets 3 and
                // question 10 the text, and every answer's TargetId is 3, the running talk.
                app.Run("tap btnStar5");
                app.Run("tap btnStar3#2");
                app.Run("type answerEditText Claro y práctico");
                screen = app.Run("tap sendButton");
                Assert.Contains("txtTitle (TextView): GRACIAS", screen);
                var sent = app.Server.Answers.Where(a => a.UserId == 103 && a.PollId == 3).ToList();
                Assert.Equal(new[] { "8=5", "9=3", "10=Claro y práctico" }, sent.Select(a => a.QuestionId + "=" + a.Answer));
                Assert.All(sent, a => Assert.Equal(3, a.TargetId));
            }
            finally
            {
                app.Server.Delete("conference", "90");
                app.LogOut();
            }
        }

        [Fact]
        public void J27_AnOpenPollIsAnsweredOnceFromTheSideMenu()
        {
            // Poll 4 gets a typed-twice question for this test.
            app.Server.Upsert("poll_question", new Dictionary<string, string> { ["id"] = "93", ["poll_id"] = "4", ["kind_id"] = "7", ["question"] = "Correo para el boletín", ["event_id"] = "1" });
            OpenEventAsCarla();
            try
            {
                string screen = SideMenu("Encuestas");
                // Row 0 of the poll list is the poll that the extra question was added to.
                Assert.Contains("[0] titleText: Encuesta 1 | bodyText: Temas para la próxima edición", screen);
                screen = app.Run("tap polllist 0");
                Assert.Contains("chk (CheckBox): [ ]", screen);

                // A refused send keeps the answers; the poll opened again restores the ticked box, still "Yes".
                app.Run("check chk");
                app.Run("tap sendButton");
                app.Run("button Ok");
                // titlebarbutton opens the side menu from inside the poll, which is then reopened;
                // the answers kept from the refused send include the ticked box.
                app.Run("tap listViewPopUp " + AppFixture.Row(app.Run("tap titlebarbutton"), "Encuestas"));
                app.Run("tap polllist 0");
                // The first multiple-option question gets options 0 and 2; the second, addressed
                // as #2, gets option 1.
                app.Run("tap multipleOptionsButton");
                app.Run("tap Listview 0");
                app.Run("tap Listview 2");
                app.Run("tap continuarBtn");
                app.Run("tap multipleOptionsButton#2");
                app.Run("tap Listview 1");
                app.Run("tap continuarBtn");
                app.Run("type answerEditText Más talleres");
                // A confirmed answer typed anew keeps the new text until it is confirmed.
                app.Run("type answerEditText#2 carla@example.com");
                app.Run("type confirmEditText carla@example.com");
                // The first pair uses a different address. Retyping the answer field must show the
                // new value, and confirming it with the same value lets the send through.
                Assert.Contains("answerEditText#2 (EditText): " + Carla, app.Run("type answerEditText#2 " + Carla));
                app.Run("type confirmEditText " + Carla);
                screen = app.Run("tap sendButton");
                Assert.Contains("txtTitle (TextView): GRACIAS", screen);
                // Five answers are stored for poll 4. Question 93 holds the confirmed address, and
                // question 13 holds "Yes" from the box ticked before the refused send.
                Assert.Equal(5, app.Server.Answers.Count(a => a.UserId == 103 && a.PollId == 4));
                Assert.Contains(app.Server.Answers, a => a.UserId == 103 && a.QuestionId == 93 && a.Answer == Carla);
                Assert.Contains(app.Server.Answers, a => a.UserId == 103 && a.QuestionId == 13 && a.Answer == "Yes");

                app.Run("tap botonAceptar");
                app.Run("tap polllist 0");
                // A second send is refused, and the answer count stays at five.
                screen = app.Run("tap sendButton");
                Assert.Contains("content (TextView): Usted ya ha realizado esta evaluación", screen);
                Assert.Equal(5, app.Server.Answers.Count(a => a.UserId == 103 && a.PollId == 4));
            }
            finally
            {
                // Removing question 93 returns poll 4 to the shape other tests expect.
                app.Server.Delete("poll_question", "93");
                app.LogOut();
            }
        }

        [Fact]
        public void GuestsAreSentToLogInBeforeEvaluatingOrAnsweringAPoll()
        {
            // Guests can reach the evaluation and poll lists but are sent to login when they open
            // one. OpenEvent resets to the main menu before the second side-menu path.
            app.OpenEvent();
            SideMenu("Evaluar");
            Assert.Contains("activity: LoginActivity", app.Run("tap RLbtnEvaluationQuestions"));
            app.OpenEvent();
            SideMenu("Encuestas");
            Assert.Contains("activity: LoginActivity", app.Run("tap polllist 0"));
        }
    }
}
