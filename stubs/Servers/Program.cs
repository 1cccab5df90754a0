// Stand-in for the servers the game calls: serves them all on 127.0.0.1 until stopped.
// Usage: dotnet run --project stubs/Servers [-- --port 5080 --folder ./server-data]
using System;
using System.IO;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = 5080;
        string folder = Path.Combine(Directory.GetCurrentDirectory(), "server-data");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            if (args[i] == "--folder") folder = args[i + 1];
        }
        using (StandInServer server = new StandInServer(folder, port))
        {
            Console.WriteLine("Servers on " + server.Url + ", folder " + folder);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
