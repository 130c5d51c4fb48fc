// Stands in for the event backend: runs BackendServer from the command line until Ctrl+C.
// Usage: dotnet run --project stubs/Server [-- --urls http://127.0.0.1:5080] [--seed PATH]
namespace ZallabexServer;

public static class Program
{
    public static void Main(string[] args)
    {
        string urls = "http://127.0.0.1:5080", seed = null;
        for (int i = 0; i < args.Length; i++)
        {
            string[] pair = args[i].Split('=', 2);
            string value = pair.Length == 2 ? pair[1] : i + 1 < args.Length ? args[++i] : null;
            if (pair[0] == "--urls") urls = value;
            else if (pair[0] == "--seed") seed = value;
        }
        BackendServer server = BackendServer.Start(urls, seed);
        Console.WriteLine("Event backend listening on " + server.BaseUrl);
        server.WaitForShutdown();
    }
}
