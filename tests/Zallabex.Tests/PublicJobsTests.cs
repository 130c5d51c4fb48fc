/*
 * Covers what a guest does in an event without logging in: the about pages and their links,
 * sponsor details, the programme by day, speakers by letter, videos, the venue map and the privacy
 * notice. Open waits for the background catalog sync by polling MediaViewModel.listMedia every 200
 * ms until it is true or 10 seconds pass. Menu taps a main-menu row found by its text. Tests that
 * add or change server rows undo them in finally and resync the app, with updateSponsorData,
 * updateMediaData or a relaunch and refresh. This leaves the shared app as later tests expect it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UK.CO.Senab.Photoview;
using Xunit;

namespace Zallabex.Tests
{
    /// <summary>
    /// The jobs a guest does without logging in: about, sponsors, programme, speakers, videos,
    /// venue map and privacy notice.
    /// </summary>
    [Collection("app")]
    public class PublicJobsTests
    {
        readonly AppFixture app;

        public PublicJobsTests(AppFixture app)
        {
            this.app = app;
        }

        // Opens the main event and waits for the catalog sync that selecting it starts in the
        // background (media is its last table).
        string Open()
        {
            string screen = app.OpenEvent();
            var media = new MediaViewModel();
            var clock = Stopwatch.StartNew();
            // listMedia is polled because media is the last table the sync fills, so once it is
            // true the other catalog tables are in as well.
            while (media.listMedia() == false && clock.Elapsed < TimeSpan.FromSeconds(10))
            {
                System.Threading.Thread.Sleep(200);
            }
            return screen;
        }

        string Menu(string entry)
        {
            // The row number is looked up on the current screen each time, so it follows whatever
            // order the menu has.
            return app.Run("tap menuListView " + AppFixture.Row(app.Phone.Screen(), entry));
        }

        [Fact]
        public void AboutShowsTheEventAndOpensItsLinks()
        {
            app.OpenEvent();
            string screen = Menu("Acerca de");
            Assert.Contains("aboutWelcome (TextView): Bienvenido a Cumbre de Innovación Zallabex", screen);
            Assert.Contains("aboutHeadImg (ImageViewAsync): " + app.Server.BaseUrl + "media/cumbre_nosotros.png", screen);
            Assert.Contains("aboutText (TextView): Tres días de conferencias", screen);
            // On the first page the first dot uses the pressed background.
            Assert.Contains("firstDot (ImageButton): (no image) bg=circlePressed", screen);
            Assert.Contains("opens: VIEW https://facebook.example/cumbrezallabex", app.Run("tap aboutFbBtn"));
            Assert.Contains("opens: VIEW https://linkedin.example/company/cumbrezallabex", app.Run("tap aboutLinkinBtn"));
            Assert.Contains("opens: VIEW https://twitter.example/cumbrezallabex", app.Run("tap aboutXBtn"));
            Assert.Contains("opens: VIEW https://cumbre.example", app.Run("tap aboutWebBtn"));
            // Paging to the second page moves the pressed state to the second dot.
            screen = app.Run("page viewPager 1");
            Assert.Contains("firstDot (ImageButton): (no image) bg=circleUnpressed", screen);
            Assert.Contains("secondDot (ImageButton): (no image) bg=circlePressed", screen);
            Assert.Contains("opens: VIEW https://cumbre.example", app.Run("tap black_global_sponsorDetails"));
        }

        [Fact]
        public void SponsorFromTheMainMenuShowsItsDetailAndWebsite()
        {
            string screen = app.OpenEvent();
            // The row is found by its sponsor's image name, and the tap goes to the buttonMore
            // view inside that row.
            screen = app.Run("tap sponsorMainMenuRecyclerView " + AppFixture.Row(screen, "sponsor_meridiano.png") + " buttonMore");
            Assert.Contains("activity: SponsorDetailActivity", screen);
            Assert.Contains("title_text (TextView): Banco Meridiano", screen);
            Assert.Contains("sponsorImageView (ImageViewAsync): " + app.Server.BaseUrl + "media/sponsor_meridiano.png", screen);
            Assert.Contains("textViewFromWebView (WebView): Banca para empresas que crecen.", screen);
            Assert.Contains("opens: VIEW https://meridiano.example", app.Run("tap buttonToSponsorWeb"));

            // A sponsor without a web link does not open.
            screen = app.Run("back");
            // Café de la Sierra has no web link, so its button leaves the main menu showing.
            screen = app.Run("tap sponsorMainMenuRecyclerView " + AppFixture.Row(screen, "sponsor_cafe.png") + " buttonMore");
            Assert.Contains("activity: MainMenuViewActivity", screen);
        }

        [Fact]
        public void AboutSponsorsPageOpensTheTappedSponsor()
        {
            // A fifth sponsor of kind 0 sorts last in the about page's list.
            app.Server.Upsert("sponsor", new Dictionary<string, string> { ["id"] = "90", ["sponsor_name"] = "Papelería Luna", ["kind_id"] = "0", ["priority"] = "7", ["image_name"] = "sponsor_atlas.png", ["description"] = "Papel y sobres.", ["sponsor_url"] = "https://luna.example", ["event_id"] = "1" });
            try
            {
                app.OpenEvent();
                Menu("Acerca de");
                string screen = app.Run("page viewPager 1");
                // Five rows: the four seeded sponsors plus the one added above.
                Assert.Contains("aboutList (RecyclerView): 5 rows", screen);
                // The banner is the lowest priority, Café de la Sierra, which has no web link.
                Assert.Contains("header_sponsor (ImageViewAsync): " + app.Server.BaseUrl + "media/sponsor_cafe.png", screen);
                // The banner's sponsor has no web link, so tapping it keeps the about page open.
                Assert.Contains("activity: AboutUsPagerActivity", app.Run("tap black_menu_sponsorDetails"));

                Assert.Contains("title_text (TextView): Grupo Atlas", app.Run("tap aboutList 0 sponsor_learn_more_btn"));
                app.Run("back");
                Assert.Contains("title_text (TextView): Banco Meridiano", app.Run("tap aboutList 1 sponsor_learn_more_btn"));
                app.Run("back");
                // This row opens no detail, and the page stays.
                Assert.Contains("activity: AboutUsPagerActivity", app.Run("tap aboutList 3 sponsor_learn_more_btn"));
                screen = app.Run("tap aboutList 4 sponsor_learn_more_btn");
                Assert.Contains("title_text (TextView): Papelería Luna", screen);
                // The detail's transparent button opens the added sponsor's URL.
                Assert.Contains("opens: VIEW https://luna.example", app.Run("tap buttonTransparent"));
            }
            finally
            {
                app.Server.Delete("sponsor", "90");
                // Resyncs sponsors so the deleted row also leaves the app's store.
                new AboutViewModel().updateSponsorData();
            }
        }

        [Fact]
        public void ProgrammeListsTalksByDayAndOpensATalkAndItsSpeaker()
        {
            Open();
            Menu("Programa");
            string screen = app.Run("refresh programSwipeRefreshLayout");
            // Talk times are checked against the server's start time, and the dates and times are
            // formatted with the current culture's "D" and "t" patterns, as the app shows them.
            DateTime today = app.Server.StartedAt;
            Assert.Contains("speaker_header_TextView: " + today.AddDays(-1).ToString("D"), screen);
            Assert.Contains("speaker_header_TextView: " + today.ToString("D"), screen);
            Assert.Contains("speaker_header_TextView: " + today.AddDays(1).ToString("D"), screen);
            Assert.Contains("lbl_hour_program_row: " + today.AddMinutes(-60).ToString("t") + " | program_row_content_Label: Cadenas de suministro resilientes | program_row_subtitle_Label: Ponencia", screen);
            Assert.Contains("program_row_content_Label: Panel: financiamiento para PyMEs | program_row_subtitle_Label: Panel", screen);
            // This talk must not appear in the main event's programme.
            Assert.DoesNotContain("Flotas eléctricas", screen);

            screen = app.Run("tap expandableProgram " + AppFixture.Row(screen, "Panel: financiamiento"));
            Assert.Contains("activity: CalendarDetailViewActivity", screen);
            Assert.Contains("Title (TextView): Panel: financiamiento para PyMEs", screen);
            Assert.Contains("Time (TextView): " + today.AddMinutes(90).ToString("t"), screen);
            Assert.Contains("Summary (WebView): Banca, fondos y alternativas de crédito para crecer.", screen);
            Assert.Contains("speakerCell (Button): Lucía Ortega", screen);
            // The second speaker button carries the "#2" suffix that the device commands use to
            // address it.
            Assert.Contains("speakerCell#2 (Button): Raúl Cárdenas", screen);

            screen = app.Run("tap speakerCell#2");
            Assert.Contains("activity: SpeakerInfoActivity", screen);
            // The speaker's name is shown in capitals.
            Assert.Contains("txtSpeakerName: RAÚL CÁRDENAS", screen);
        }

        [Fact]
        public void SpeakersByLetterOpenAProfileAndItsTalk()
        {
            Open();
            string screen = Menu("Ponentes");
            // The count includes the letter headers; row [1] is the header for L.
            Assert.Contains("speakersExpList (ExpandableListView): 8 rows", screen);
            Assert.Contains("[1] speaker_header_TextView: L", screen);
            // Neither entry may appear in the speaker list.
            Assert.DoesNotContain("Comité organizador", screen);
            Assert.DoesNotContain("Sofía Herrera", screen);

            screen = app.Run("tap speakersExpList " + AppFixture.Row(screen, "Lucía Ortega"));
            Assert.Contains("txtSpeakerName: LUCÍA ORTEGA | lblSectors: Sectores: | txtSectors: Finanzas | lblEnterprise: Empresa: | txtEnterprise: Banco Meridiano", screen);
            Assert.Contains("web_about: Especialista en financiamiento para pequeñas empresas.", screen);
            Assert.Contains("lvEventSpeaker (ListView): 2 rows", screen);
            // Tapping the list's first row must not crash.
            Assert.DoesNotContain("crash:", app.Run("tap lvEventSpeaker 0"));

            screen = app.Run("tap lvEventSpeaker " + AppFixture.Row(screen, "Panel: financiamiento"));
            Assert.Contains("activity: CalendarDetailViewActivity", screen);
            Assert.Contains("Title (TextView): Panel: financiamiento para PyMEs", screen);
        }

        [Fact]
        public void VideosOpenTheirLinkAndRefreshShowsANewOne()
        {
            Open();
            string screen = Menu("Video");
            Assert.Contains("mediaListView (ListView): 2 rows", screen);
            Assert.Contains("opens: VIEW https://video.example/resumen-dia-1", app.Run("tap mediaListView " + AppFixture.Row(screen, "Resumen del primer día")));

            app.Server.Upsert("media", new Dictionary<string, string> { ["id"] = "90", ["title_name"] = "Panel en vivo", ["image_name"] = "media_dia1.png", ["video_url"] = "https://video.example/panel", ["event_id"] = "1" });
            try
            {
                // The refresh pulls the added video, so the list grows from two to three.
                screen = app.Run("refresh mediaSwipeRefreshLayout");
                Assert.Contains("mediaListView (ListView): 3 rows", screen);
                Assert.Contains("opens: VIEW https://video.example/panel", app.Run("tap mediaListView " + AppFixture.Row(screen, "Panel en vivo")));

                // A link too short to start with "http" opens nothing.
                app.Server.Upsert("media", new Dictionary<string, string> { ["id"] = "91", ["title_name"] = "Entrevista corta", ["video_url"] = "tv", ["event_id"] = "1" });
                // The refreshed screen is searched for the row, because the added item was not
                // there before the refresh.
                screen = app.Run("tap mediaListView " + AppFixture.Row(app.Run("refresh mediaSwipeRefreshLayout"), "Entrevista corta"));
                Assert.DoesNotContain("crash:", screen);
                Assert.DoesNotContain("opens:", screen);
            }
            finally
            {
                app.Server.Delete("media", "90");
                app.Server.Delete("media", "91");
                // Resyncs media so the deleted rows also leave the app's store.
                new MediaViewModel().updateMediaData();
            }
        }

        [Fact]
        public void SideMenuShowsTheMapAndThePrivacyNotice()
        {
            app.OpenEvent();
            app.Run("tap menuButton");
            string screen = app.Run("tap listViewPopUp " + AppFixture.Row(app.Phone.Screen(), "Mapa de Ubicación"));
            Assert.Contains("activity: MapViewActivity", screen);
            // A bitmap is shown, so the unavailable-map text must be absent.
            Assert.Contains("photoView (ImageView): bitmap 16x16", screen);
            Assert.DoesNotContain("Mapa no disponible", screen);
            // Reads the map activity's private photoAttacher field by reflection to check the zoom
            // range of 0.4 to 2.
            var zoom = (PhotoViewAttacher)app.Phone.TopActivity.GetType().GetField("photoAttacher", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app.Phone.TopActivity);
            Assert.Equal(0.4f, zoom.MinimumScale);
            Assert.Equal(2f, zoom.MaximumScale);

            app.Run("tap menuButton");
            screen = app.Run("tap listViewPopUp " + AppFixture.Row(app.Phone.Screen(), "Aviso de Privacidad"));
            Assert.Contains("activity: PrivacyNoticeViewActivity", screen);
            Assert.Contains("privacyWebView (WebView): Aviso de privacidad Los datos personales", screen);
        }

        [Fact]
        public void EventWithoutMapShowsTheMessage()
        {
            // Clearing event 2's map image name sets up the no-map case.
            app.Server.Upsert("event", new Dictionary<string, string> { ["id"] = "2", ["map_image_name"] = null });
            try
            {
                app.Launch();
                // The refresh pulls the changed event before it is opened.
                app.Run("refresh eventSwipeRefreshLayout");
                app.OpenEvent(AppFixture.SecondEvent);
                app.Run("tap menuButton");
                string screen = app.Run("tap listViewPopUp " + AppFixture.Row(app.Phone.Screen(), "Mapa de Ubicación"));
                Assert.Contains("activity: MapViewActivity", screen);
                Assert.Contains("content (TextView): Mapa no disponible", screen);
                Assert.DoesNotContain("photoView", screen);
            }
            finally
            {
                // Puts event 2's map back, then relaunches and refreshes so the app's stored event
                // has it again.
                app.Server.Upsert("event", new Dictionary<string, string> { ["id"] = "2", ["map_image_name"] = "mapa_foro.png" });
                app.Launch();
                app.Run("refresh eventSwipeRefreshLayout");
            }
        }
    }
}
