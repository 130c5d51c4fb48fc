/*
 * Drives the app through the shared AppFixture by sending text commands with app.Run and asserting
 * on the screen dump each command returns. It checks push-token registration, what tapping each
 * kind of push opens, and several side-menu screens. Menu and Device wrap two common steps:
 * opening a side-menu entry, and finding the server's record for this phone's push token. The
 * fixture, its phone and its server are shared, so tests that log in or add server rows undo that
 * in finally blocks, and later tests start from the same state.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Zallabex.Tests
{
    /// <summary>
    /// xUnit gives every class in the "app" collection the same AppFixture instance and runs them
    /// one after another, so state left by one test is seen by the next.
    /// </summary>
    [Collection("app")]
    public class PushAndMenuTests
    {
        /// <summary>
        /// Shared fixture injected by xUnit through the constructor; this class uses it but does
        /// not own or dispose it.
        /// </summary>
        readonly AppFixture app;

        public PushAndMenuTests(AppFixture app)
        {
            this.app = app;
        }

        // Opens a side-menu entry from the main menu of the main event.
        string Menu(string entry)
        {
            // Opening the main event first makes the lookup start from that event's main menu. The
            // entry's row is then found in the screen returned by tapping menuButton.
            app.OpenEvent();
            return app.Run("tap listViewPopUp " + AppFixture.Row(app.Run("tap menuButton"), entry));
        }

        /// <summary>
        /// Finds the server record for this phone's current Firebase token. Single fails the test
        /// if the token has no record or more than one, so each call also checks that the token is
        /// registered exactly once.
        /// </summary>
        ZallabexServer.PushDevice Device()
        {
            string token = Firebase.Iid.FirebaseInstanceId.Instance.Token;
            return app.Server.Devices.Single(d => d.Token == token);
        }

        [Fact]
        public void SelectingAnEventRegistersThePushToken()
        {
            // Opening the second event and then the main one must move the same record's EventId
            // from 2 back to 1, not add a second record.
            app.OpenEvent(AppFixture.SecondEvent);
            Assert.Equal(2, Device().EventId);
            app.OpenEvent();
            Assert.Equal(1, Device().EventId);
            Assert.Equal("2", Device().OsKind);
            // A login registers the token again, now for the user.
            app.LogIn("ana.ruiz@example.com", "ana123");
            // Logging out in finally keeps the session from leaking into later tests when the
            // UserId assertion fails.
            try
            {
                Assert.Equal(101, Device().UserId);
            }
            finally
            {
                app.LogOut();
            }
        }

        [Fact]
        public void TappingAPushOpensItsTarget()
        {
            app.OpenEvent();
            // The push is built from key=value pairs. Its text shows up prefixed with the event
            // name, and "notification 0" taps it. Kind 4 with action 4 lands on the poll questions
            // screen.
            string screen = app.Run("push body=Responda la encuesta kind=4 event_id=1 action_id=4");
            Assert.Contains("Mexico Business Event: Responda la encuesta", screen);
            screen = app.Run("notification 0");
            Assert.Contains("activity: PollQuestionsActivity", screen);
            Assert.Contains("¿Qué temas le interesan?", screen);

            // Kind 2 for event 2 opens the sponsor pop-up. Going back lands on the main menu,
            // whose dump includes the sponsor_tdn.png image.
            app.Run("push body=Bienvenido al foro kind=2 event_id=2 action_id=0");
            Assert.Contains("activity: SponsorPopActivity", app.Run("notification 0"));
            screen = app.Run("back");
            Assert.Contains("activity: MainMenuViewActivity", screen);
            Assert.Contains("sponsor_tdn.png", screen);

            // This kind produces no visible notification, so its body never appears on the screen.
            screen = app.Run("push body=Aviso sin destino kind=9 event_id=1 action_id=1");
            Assert.DoesNotContain("Aviso sin destino", screen);

            // A data-only message (no notification part) is shown as well.
            app.OpenEvent();
            // The push has no body at all. It must not crash the app and must still leave a
            // notification that can be tapped.
            screen = app.Run("push kind=4 event_id=1 action_id=4");
            Assert.DoesNotContain("crash:", screen);
            Assert.Contains("activity: PollQuestionsActivity", app.Run("notification 0"));

            // A new event announced before the app has stored it: its menu opens, and the result
            // screen of a form sent there closes with its button.
            app.Server.Upsert("event", new Dictionary<string, string> { ["id"] = "4", ["client_id"] = "16", ["name"] = "Expo Norte" });
            try
            {
                app.Run("push body=Nuevo evento kind=2 event_id=4 action_id=0");
                screen = app.Run("notification 0");
                Assert.DoesNotContain("crash:", screen);
                Assert.Contains("eventNameTextView: Acerca de", screen);
                app.Run("tap listViewPopUp " + AppFixture.Row(app.Run("tap menuButton"), "Contacto"));
                // Every field is filled and the two email fields match, so the send reaches the
                // result screen. botonAceptar there must return to the menu of the event opened
                // from the push.
                foreach (string field in new[] { "nameEditText Luis", "lastNameEditText Pérez", "emailEditText luis@example.com",
                    "emailConEditText luis@example.com", "phoneEditText 5551234", "companyEditText Acme", "positionEditText Gerente",
                    "countryEditText México", "textViewMessage Quiero información", "questionLabel Por un amigo" })
                {
                    app.Run("type " + field);
                }
                Assert.Contains("activity: ResponseViewActivity", app.Run("tap sendButton"));
                Assert.Contains("activity: MainMenuViewActivity", app.Run("tap botonAceptar"));
            }
            finally
            {
                // Event 4 exists only for this test; deleting it even on failure keeps it out of
                // other tests' event lists.
                app.Server.Delete("event", "4");
            }
        }

        [Fact]
        public void ChatPushOpensTheChatExceptWhileItIsOpen()
        {
            app.OpenEvent();
            app.LogIn("ana.ruiz@example.com", "ana123");
            try
            {
                // After action 1 opens the group chat, a second push for that same open chat shows
                // nothing, while a push with action 2 still appears.
                app.Run("push body=Mensaje del grupo kind=1 event_id=1 action_id=1");
                string screen = app.Run("notification 0");
                Assert.Contains("chatName (TextView): Logística y operaciones", screen);
                Assert.DoesNotContain("Mensaje de nuevo", app.Run("push body=Mensaje de nuevo kind=1 event_id=1 action_id=1"));
                Assert.Contains("Mexico Business Event: Mensaje directo", app.Run("push body=Mensaje directo kind=1 event_id=1 action_id=2"));
            }
            finally
            {
                // Going back leaves the open chat before logging out, so the steps that follow
                // start outside it.
                app.Run("back");
                app.LogOut();
            }

            // Logged out, the chat opens empty and a message is not sent: a notice shows and the
            // text stays.
            app.Run("push body=Mensaje del grupo kind=1 event_id=1 action_id=1");
            Assert.DoesNotContain("crash:", app.Run("notification 0"));
            app.Run("type etMessageChat Hola");
            string offline = app.Run("tap imbSendMessageChat");
            Assert.Contains("toast: Desconectado.", offline);
            Assert.Contains("etMessageChat (EditText): Hola", offline);
            app.Run("back");
        }

        [Fact]
        public void LauncherStartedFromANotificationRoutesIt()
        {
            // Phone.Start launches the app with these extras, as if it were opened from a
            // notification. The screen returned is wherever the launcher routed: kind 3 opens a
            // blog article and kind 7 the events list.
            string screen = app.Phone.Start(new Dictionary<string, string> { ["kind"] = "3", ["event_id"] = "1", ["action_id"] = "2" });
            Assert.Contains("activity: BlogDetaiLayoutActivity", screen);
            Assert.Contains("Cómo llegar a la sede", screen);

            screen = app.Phone.Start(new Dictionary<string, string> { ["kind"] = "7", ["event_id"] = "1", ["action_id"] = "2" });
            Assert.Contains("activity: EventsActivity", screen);
            Assert.Contains("Foro de Logística Verde", screen);
        }

        [Fact]
        public void NewBlogArticlePushShowsTheArticle()
        {
            app.OpenEvent();
            // The article is added right before its push, so the app has to load it from the
            // server. Each asserted field comes from one of these values, and the image is served
            // under media/.
            app.Server.Upsert("blog", new Dictionary<string, string>
            {
                ["id"] = "9", ["title"] = "Nuevos talleres", ["article"] = "Se suman dos talleres al programa.",
                ["image_name"] = "blog_talleres.png", ["web_url"] = "https://cumbre.example/talleres",
                ["author"] = "Comité organizador", ["event_id"] = "1"
            });
            app.Run("push body=Nuevo artículo kind=3 event_id=1 action_id=9");
            string screen = app.Run("notification 0");
            Assert.Contains("blogTitle (TextView): Nuevos talleres", screen);
            Assert.Contains("blogAuthor (TextView): Comité organizador", screen);
            Assert.Contains("media/blog_talleres.png", screen);
            Assert.Contains("blogArticle (WebView): Se suman dos talleres al programa.", screen);
            // The web button passes web_url to a VIEW intent.
            Assert.Contains("opens: VIEW https://cumbre.example/talleres", app.Run("tap blogWebButton"));
        }

        [Fact]
        public void ContactFormMailsTheOrganiser()
        {
            // The confirmation email differs in its last letter, so the first send must be refused
            // with the mismatch error. Retyping the confirmation lets the second send through.
            Menu("Contacto");
            foreach (string field in new[] { "nameEditText Luis", "lastNameEditText Pérez", "emailEditText luis@example.com",
                "emailConEditText luis@example.co", "phoneEditText 5551234", "companyEditText Acme", "positionEditText Gerente",
                "countryEditText México", "textViewMessage Quiero información del \"plan\"", "questionLabel Por un amigo" })
            {
                app.Run("type " + field);
            }
            Assert.Contains("errorLabel (TextView): El email no coincide", app.Run("tap sendButton"));
            app.Run("type emailConEditText luis@example.com");
            Assert.Contains("txtTitle (TextView): Datos enviados", app.Run("tap sendButton"));
            // The mail is checked in the server outbox. Its subject joins the first and last name
            // with a space, and its body keeps the double quotes exactly as they were typed.
            Assert.Contains(app.Server.Outbox, m => m.Subject.Contains("Luis Pérez") && m.Body.Contains("Quiero información del \"plan\""));
            app.Run("tap botonAceptar");
        }

        [Fact]
        public void HelpCallsAndMails()
        {
            Menu("Ayuda");
            // The phone and mail buttons only raise intents, which the dump reports as "opens:"
            // lines.
            Assert.Contains("opens: DIAL tel:+xxxxxxx", app.Run("tap phoneButton"));
            Assert.Contains("opens: SEND type=message/rfc822 email=example@mail", app.Run("tap mailButton"));
        }

        [Fact]
        public void TermsAreShown()
        {
            Assert.Contains("webViewTerms (WebView): Términos y condiciones de uso", Menu("Términos y Condiciones"));
        }

        [Fact]
        public void GalleryOpensItsLinks()
        {
            // An image with a video but an empty link opens nothing when tapped.
            app.Server.Upsert("event_gallery_image", new Dictionary<string, string> { ["id"] = "3", ["url"] = "" });
            // A highlights link too short to start with "http" opens nothing.
            app.Server.Upsert("event_gallery", new Dictionary<string, string> { ["id"] = "1", ["url"] = "web" });
            // The two Upserts above change the gallery rows before the screen loads. The tap on
            // row 0 below is the one that must open nothing.
            string screen = Menu("Galería");
            Assert.Contains("Edición anterior", screen);
            screen = app.Run("tap MemoriesListView " + AppFixture.Row(screen, "Videos de la cumbre"));
            Assert.Contains("memoriesDescriptionWebView: Entrevistas", screen);
            Assert.Contains("opens: VIEW https://cumbre.example/galeria", app.Run("tap highlightsButton"));
            Assert.Contains("opens: VIEW https://video.example/cumbre-resumen", app.Run("tap btnMemoriesVideo"));
            Assert.Contains("opens: VIEW https://cumbre.example/entrevistas", app.Run("tap memoriesRecyclerView 1"));
            Assert.DoesNotContain("opens:", app.Run("tap memoriesRecyclerView 0"));
            app.Run("back");
            // Phone.Screen re-reads the current screen because the result of back was not kept.
            // The highlights button of "Edición anterior" has the too-short link, so it must
            // neither crash nor open anything.
            app.Run("tap MemoriesListView " + AppFixture.Row(app.Phone.Screen(), "Edición anterior"));
            screen = app.Run("tap highlightsButton");
            Assert.DoesNotContain("crash:", screen);
            Assert.DoesNotContain("opens:", screen);
        }

        [Fact]
        public void CheckInNamesTheChosenNetwork()
        {
            string screen = Menu("Check-in");
            // The toast names the network whose row was tapped.
            Assert.Contains("toast: Elegiste Instagram", app.Run("tap checkInList " + AppFixture.Row(screen, "Instagram")));
        }

        [Fact]
        public void FeaturedSponsorPopsUpOnceFromTheEventList()
        {
            // Launch returns the event list. Picking the main event there shows the featured
            // sponsor pop-up, with its image taken from the server's media path.
            string screen = app.Run("tap eventlistview " + AppFixture.Row(app.Launch(), AppFixture.MainEvent));
            Assert.Contains("activity: SponsorPopActivity", screen);
            Assert.Contains("destacadoImage (ImageViewAsync): " + app.Server.BaseUrl + "media/sponsor_cafe.png", screen);
            Assert.Contains("activity: MainMenuViewActivity", app.Run("tap botonAceptar"));
            // After the pop-up is closed, going to Check-in and back to side-menu row 0 must land
            // directly on the main menu, so the pop-up does not appear a second time.
            app.Run("tap listViewPopUp " + AppFixture.Row(app.Run("tap menuButton"), "Check-in"));
            app.Run("tap menuButton");
            Assert.Contains("activity: MainMenuViewActivity", app.Run("tap listViewPopUp 0"));
        }

        [Fact]
        public void WebsiteOpensTheOrganiserSite()
        {
            Menu("Sitio Web");
            // ForXBut opens the organiser's web address through a VIEW intent.
            Assert.Contains("opens: VIEW http://www.eventcenter.example", app.Run("tap ForXBut"));
        }
    }
}
