// The start: the host's part. It points the game at the server stand-in, loads scene "Loading" and
// hands standard input to the device driver (one command a line; see README).
using System;
using EngineStub;

public static class Program
{
    public static void Main(string[] args)
    {
        string server = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER");
        if (string.IsNullOrEmpty(server))
        {
            Console.Error.WriteLine("usage: Example http://127.0.0.1:PORT/   (or set GAME_SERVER)");
            Environment.Exit(2);
        }
        Beltera.NetManager.Instance.ServerBaseUrl = server.EndsWith("/") ? server : server + "/";
        Driver.Boot("Loading");
        Driver.RunLoop(Console.In);
    }
}
