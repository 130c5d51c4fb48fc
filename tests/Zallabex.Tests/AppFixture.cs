using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using ZallabexDevice;
using ZallabexServer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zallabex.Tests
{
    /// <summary>
    /// One server replacement on a free loopback port and one phone for the whole run: the app
    /// keeps process-wide singletons, so every test drives the same app. A test starts with
    /// OpenEvent or Launch, and one that logs in logs out again before it ends.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public const string MainEvent = "Cumbre de Innovación Zallabex";
        public const string SecondEvent = "Foro de Logística Verde";

        public BackendServer Server { get; }
        public Phone Phone { get; }

        public AppFixture()
        {
            Server = BackendServer.Start("http://127.0.0.1:0");
            Environment.SetEnvironmentVariable("ZALLABEX_SERVER", Server.BaseUrl);
            Phone = new Phone(Path.Combine(Path.GetTempPath(), "zallabex-tests-" + Guid.NewGuid().ToString("N")));
            // The first launch syncs the events in the background; the launcher's retry lists them.
            Phone.Start();
            WaitFor("eventNameTextView");
        }

        public string Run(string command)
        {
            return Phone.Run(command);
        }

        /// <summary>
        /// Starts the app anew at its launcher.
        /// </summary>
        public string Launch()
        {
            return Phone.Start();
        }

        /// <summary>
        /// Launches the app and taps the event in the list, which opens its main menu after the
        /// featured sponsor (both seed events have sponsors); the sponsor is closed.
        /// </summary>
        public string OpenEvent(string name = MainEvent)
        {
            Run("tap eventlistview " + Row(Launch(), name));
            WaitFor("activity: SponsorPopActivity");
            return Run("back");
        }

        /// <summary>
        /// The screen once it shows the text: the app fills some screens from threads of its own,
        /// which the device cannot see while it settles.
        /// </summary>
        public string WaitFor(string text)
        {
            string screen = Phone.Screen();
            for (int i = 0; i < 100 && !screen.Contains(text); i++)
            {
                System.Threading.Thread.Sleep(200);
                screen = Phone.Screen();
            }
            return screen;
        }

        /// <summary>
        /// Logs in from the main menu of the open event and returns the screen after it.
        /// </summary>
        public string LogIn(string email, string password)
        {
            Run("tap menuListView " + Row(Phone.Screen(), "Login"));
            Run("type etUsuario " + email);
            Run("type etContraseña " + password);
            return Run("tap btnIniciarSesion");
        }

        /// <summary>
        /// Ends the open event's session the way the profile's logout does.
        /// </summary>
        public void LogOut()
        {
            new ProfileViewModel().logoutUser();
        }

        /// <summary>
        /// The number of the first row of a list on the screen whose text holds the given text.
        /// </summary>
        public static string Row(string screen, string text)
        {
            foreach (string line in screen.Split('\n'))
            {
                Match row = Regex.Match(line, @"^\s*\[([0-9.]+)\]");
                if (row.Success && line.Contains(text))
                {
                    return row.Groups[1].Value;
                }
            }
            throw new InvalidOperationException("no row with \"" + text + "\" on the screen:\n" + screen);
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
