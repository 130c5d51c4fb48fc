// Stand-in for the Android phone: reads one device command a line from standard input and prints
// the screen after each (see Phone). Usage: dotnet run --project stubs/Device [-- --data DIR]
using System;
using System.IO;

namespace ZallabexDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataDir = Path.Combine(Directory.GetCurrentDirectory(), "device-data");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataDir = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: Device [--data DIR]");
                    return 2;
                }
            }
            var phone = new Phone(dataDir);
            Console.WriteLine(phone.Start());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                if (line == "quit")
                {
                    break;
                }
                Console.WriteLine("> " + line);
                Console.WriteLine(phone.Run(line));
            }
            return 0;
        }
    }
}
