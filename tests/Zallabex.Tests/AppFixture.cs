using System;
using System.IO;
using Xunit;
using ZallabexDevice;
using ZallabexServer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zallabex.Tests
{
    /// <summary>
    /// One server replacement on a free loopback port and one phone for the whole run: the app
    /// keeps process-wide singletons, so every test drives the same app.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public BackendServer Server { get; }
        public Phone Phone { get; }

        public AppFixture()
        {
            Server = BackendServer.Start("http://127.0.0.1:0");
            Environment.SetEnvironmentVariable("ZALLABEX_SERVER", Server.BaseUrl);
            Phone = new Phone(Path.Combine(Path.GetTempPath(), "zallabex-tests-" + Guid.NewGuid().ToString("N")));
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
