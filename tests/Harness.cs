using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Beltera;
using EngineStub;
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The server stand-in on a free loopback port, for the whole run.</summary>
public sealed class ServerFixture : IDisposable
{
    public readonly string Url;
    readonly Process _server;

    public ServerFixture()
    {
        int port = FreePort();
        // The server builds beside the tests: tests/bin/<config>/net10.0 -> stubs/GameServer/bin/<config>/net10.0.
        string dir = AppContext.BaseDirectory.Replace(Path.Combine("tests", "bin"), Path.Combine("stubs", "GameServer", "bin"));
        _server = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(dir, "GameServer.dll") + "\" " + port)
        { RedirectStandardOutput = true, UseShellExecute = false });
        _server.StandardOutput.ReadLine();
        Url = "http://127.0.0.1:" + port + "/";
    }

    public void Dispose() { _server.Kill(); }

    /// <summary>A loopback port that nobody listens on.</summary>
    public static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<ServerFixture> { }

/// <summary>Starts the game from scene Loading as the start does, with a new player each time.</summary>
[Collection("game")]
public abstract class GameTest
{
    static int _players;
    protected readonly ServerFixture Server;

    protected GameTest(ServerFixture server) { Server = server; }

    protected static GameManger GM { get { return GameManger.Instance; } }
    protected static Beltera.Player ThePlayer { get { return GameManger.Instance.ThePlayer; } }

    /// <summary>Signs a new player in at Paris and waits; named players skip the rename prompt.</summary>
    protected void StartGame(string name = "Tester", string server = null)
    {
        foreach (Type t in new[] { typeof(Singleton<NetManager>), typeof(Singleton<GameManger>), typeof(Singleton<UIManager>), typeof(Singleton<IAPManager>) })
            t.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        EventManager.BlockEventRecive = false;
        UnityEngine.Purchasing.AppStore.Paid = false;
        SystemInfo.deviceUniqueIdentifier = "test-" + (++_players) + "-" + Guid.NewGuid().ToString("N");
        NetManager.Instance.ServerBaseUrl = server ?? Server.Url;
        Driver.Location(48.8566, 2.3522);
        UnityEngine.Random.InitState(1);
        Driver.Boot("Loading");
        Driver.Wait(server == null ? 5 : 1);
        if (name != null && server == null)
        {
            Driver.Wait(2);
            Driver.Type("MainUI/ChangeName(Clone)/InputText", name);
            Driver.Click("MainUI/ChangeName(Clone)/SaveBtn");
            Driver.Wait(0.5f);
        }
    }

    protected static GameObject Find(string path) { return GameObject.Find(path); }
    protected static string Label(string path) { return Find(path).GetComponent<Text>().text; }
    protected static bool Shown(string path) { GameObject go = Find(path); return go != null && go.activeInHierarchy; }
    protected static bool LogHas(string text) { lock (Log.Lines) return Log.Lines.Any(l => l.Contains(text)); }

    /// <summary>Walks the avatar to the nearest map object named PREFIX_id and returns its name.</summary>
    protected static string WalkTo(string prefix)
    {
        Vector3 avatar = Find("Avatar").transform.position;
        GameObject target = Enumerable.Range(1, 3000).Select(i => Find(prefix + "_" + i)).Where(g => g != null)
            .OrderBy(g => Vector3.Distance(g.transform.position, avatar)).First();
        StandAt(target.transform.position);
        return target.name;
    }

    /// <summary>Moves the device location (and so the avatar) to a world position, then plays on.</summary>
    protected static void StandAt(Vector3 pos, float wait = 1)
    {
        Coordinates c = Coordinates.convertVectorToCoordinates(pos);
        Driver.Location(c.latitude, c.longitude);
        Driver.Wait(wait);
    }
}
