/*
 * Tests the event launcher and the event menus through the one shared app and server. They cover
 * listing the seeded events, staying usable when the server has none, opening an event through its
 * featured sponsor into the guest menu, and a server with only one event. A test that removes
 * events from the server puts them back in a finally block and calls updateEventData, so the app's
 * stored events match the server again. This matters because every later test drives the same app
 * and expects both events.
 */
using System.Collections.Generic;
using Xunit;

namespace Zallabex.Tests
{
    /// <summary>
    /// Joins the "app" collection so xUnit passes in the single AppFixture, and assembly-wide
    /// parallelization is off, so these tests run one after another on the same phone.
    /// </summary>
    [Collection("app")]
    public class EventsTests
    {
        readonly AppFixture app;

        public EventsTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void LauncherListsTheEvents()
        {
            // Start relaunches at the launcher and returns the screen text, which holds the
            // activity name and each list row.
            string screen = app.Phone.Start();
            Assert.Contains("activity: EventsActivity", screen);
            Assert.Contains("Cumbre de Innovación Zallabex", screen);
            Assert.Contains("Foro de Logística Verde", screen);

            // With no events stored the launcher stays responsive while it waits to retry, and the
            // retry shows the events once they are back.
            app.Server.Delete("event", "1");
            // Once both events are deleted on the server, updateEventData syncs the app's store to
            // empty, so the next launch finds zero rows.
            app.Server.Delete("event", "2");
            new EventViewModel().updateEventData();
            try
            {
                screen = app.Phone.Start();
                Assert.Contains("eventlistview (ListView): 0 rows", screen);
                // The device's screen output would carry the busy message if the launcher's wait
                // for its retry held the UI thread.
                Assert.DoesNotContain("the UI thread is busy", app.Run("screen"));
            }
            finally
            {
                // The finally block restores both events even if an assertion failed above, since
                // the following tests open them.
                app.Server.Upsert("event", new Dictionary<string, string> { ["id"] = "1", ["status"] = "1" });
                app.Server.Upsert("event", new Dictionary<string, string> { ["id"] = "2", ["status"] = "1" });
                new EventViewModel().updateEventData();
            }
            // The wait gives the launcher's pending retry time to reload, and only then does the
            // list show the two restored events.
            Assert.Contains("eventlistview (ListView): 2 rows", app.Run("wait 11"));
        }

        [Fact]
        public void TappingAnEventOpensItsGuestMenuAndTheEventsButtonReturns()
        {
            app.Launch();
            // The refresh runs before the tap to check that one tap still opens the event only
            // once.
            string screen = app.Run("refresh eventSwipeRefreshLayout");
            // After a refresh one tap still opens the event once: one featured sponsor, then the menu.
            screen = app.Run("tap eventlistview " + AppFixture.Row(screen, AppFixture.SecondEvent));
            Assert.Contains("activity: SponsorPopActivity", screen);
            // The expected image URL is built from BaseUrl, so the check holds on whichever
            // loopback port the fixture got.
            Assert.Contains("destacadoImage (ImageViewAsync): " + app.Server.BaseUrl + "media/sponsor_tdn.png", screen);
            screen = app.Run("back");
            Assert.Contains("activity: MainMenuViewActivity", screen);
            // The second event's main menu has no ad, unlike the main event checked below.
            Assert.Contains("adImageView (ImageViewAsync): (no image)", screen);

            screen = app.OpenEvent();
            Assert.Contains("adImageView (ImageViewAsync): " + app.Server.BaseUrl + "media/anuncio_cumbre.png", screen);
            foreach (string entry in new[] { "Acerca de", "Login", "Programa", "Ponentes", "Video" })
            {
                Assert.Contains("eventNameTextView: " + entry, screen);
            }
            // This button exists only while more than one event is listed; compare the
            // single-event test below.
            screen = app.Run("tap btn_home_event_list");
            Assert.Contains("activity: EventsActivity", screen);
            Assert.Contains(AppFixture.SecondEvent, screen);
            Assert.Contains("activity: EventsActivity", app.Run("back"));
        }

        [Fact]
        public void SingleEventOpensItsMenuWithoutTheEventsButton()
        {
            // With event 2 gone only one event remains, and a refresh goes straight to its sponsor
            // popup without any tap on the list.
            app.Server.Delete("event", "2");
            try
            {
                app.Launch();
                string screen = app.Run("refresh eventSwipeRefreshLayout");
                Assert.Contains("activity: SponsorPopActivity", screen);
                screen = app.Run("back");
                Assert.Contains("activity: MainMenuViewActivity", screen);
                Assert.Contains("eventNameTextView: Acerca de", screen);
                Assert.DoesNotContain("btn_home_event_list", screen);
            }
            finally
            {
                // Restores event 2 and resyncs, so later tests again see two events.
                app.Server.Upsert("event", new Dictionary<string, string> { ["id"] = "2", ["status"] = "1" });
                new EventViewModel().updateEventData();
            }
        }
    }
}
