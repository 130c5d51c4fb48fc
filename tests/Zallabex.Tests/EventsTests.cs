using Xunit;

namespace Zallabex.Tests
{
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
            string screen = app.Phone.Start();
            Assert.Contains("activity: EventsActivity", screen);
            Assert.Contains("Cumbre de Innovación Zallabex", screen);
            Assert.Contains("Foro de Logística Verde", screen);
        }
    }
}
