/*
 * PlayTest adds helpers for several test classes. They read the current screen, feed a JSON reply
 * to a private NetManager handler, set private fields, build an unreachable base URL and count
 * matching log lines. StartTests uses them to check the loading screen, the Retry box after a
 * network failure, the HUD counts and first gift, and the hh:mm:ss gift countdown.
 */
using System.Linq;
using System.Reflection;
using Beltera;
using EngineStub;
using UnityEngine.UI;
using XHFrameWork;
using Xunit;

/// <summary>Helpers of the start, map, catch, box, ad and net tests.</summary>
public abstract class PlayTest : GameTest
{
    protected PlayTest(ServerFixture server) : base(server) { }

    protected static EnumUIType Current { get { return UIManager.Instance.CurrentUI; } }

    /// <summary>NetManager's handler (e.g. "OnFetchGiftbox") gets this reply as if the server had sent it.</summary>
    protected static void Reply(string handler, string json)
    {
        // Reflection calls the private instance handler directly with the JSON string, so no
        // request is made. The two frames let the screens update before the asserts.
        typeof(NetManager).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(NetManager.Instance, new object[] { json });
        Driver.Frames(2);
    }

    protected static void SetField(object target, string field, object value)
    {
        // Looks up a private instance field by name on the runtime type. A wrong name makes
        // GetField return null, and the SetValue call then throws.
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    /// <summary>A base URL on a loopback port that nobody listens on.</summary>
    protected static string ClosedUrl()
    {
        // The port comes from ServerFixture.FreePort, so requests to this URL meet no listener.
        return "http://127.0.0.1:" + ServerFixture.FreePort() + "/";
    }

    /// <summary>
    /// Counts the lines that contain text while holding the lock on Log.Lines.
    /// </summary>
    protected static int LogCount(string text) { lock (Log.Lines) return Log.Lines.Count(l => l.Contains(text)); }
}

public class StartTests : PlayTest
{
    public StartTests(ServerFixture server) : base(server) { }

    [Fact]
    public void LoadingShowsAPetAndProgressThenSignsInToMain()
    {
        StartGame(null, Server.Url); // one second into Loading
        // The pet label holds a number from 1 to 12. The bar sits between 1 and 99, and the
        // progress label repeats its value with a percent sign.
        Assert.InRange(int.Parse(Label("Loading/PetName")), 1, 12);
        Assert.Equal(1, Find("Loading/Pet").transform.childCount);
        Assert.StartsWith("Loading", Label("Loading/LoadingText"));
        Slider bar = Find("Loading/LoadingBar").GetComponent<Slider>();
        Assert.InRange(bar.value, 1, 99);
        Assert.Equal(bar.value + "%", Label("Loading/Progress"));
        Assert.Null(Find("MainUI"));

        // After four more seconds, loading has finished and MainUI shows the 500 starting gold.
        Driver.Wait(4);
        Assert.Null(Find("Loading"));
        Assert.Equal(EnumUIType.MainUI, Current);
        Assert.Equal("500", Label("MainUI/GoldBtn/Text"));
    }

    [Fact]
    public void NetworkErrorHoldsLoadingBehindARetryBox()
    {
        // With a closed URL, sign-in fails and Loading stays up behind a Retry box.
        StartGame(null, ClosedUrl());
        Driver.Wait(5);
        Assert.NotNull(Find("Loading"));
        Assert.Equal("Network error.", Label("WarningContainer/BlueWarning/Message"));
        Assert.Equal("Retry", Label("WarningContainer/BlueWarning/OkButton/Text"));

        NetManager.Instance.ServerBaseUrl = Server.Url; // the network is back
        // Retrying after the URL is restored clears both Loading and the warning within a second.
        Driver.Click("WarningContainer/BlueWarning/OkButton");
        Driver.Wait(1);
        Assert.Null(Find("Loading"));
        Assert.Null(Find("WarningContainer"));
        Assert.Equal(EnumUIType.MainUI, Current);
        Assert.Equal(500, ThePlayer.gold);
    }

    [Fact]
    public void HudShowsCountsGivesTheGiftAndOpensSettings()
    {
        StartGame();
        Assert.Equal("500", Label("MainUI/GoldBtn/Text"));
        Assert.Equal("100", Label("MainUI/CupBtn/Text"));
        Assert.Equal("3", Label("MainUI/BlureBtn/Text"));
        Assert.Equal("2", Label("MainUI/BootBtn/Label"));

        Driver.Click("MainUI/GetRewardBtn"); // a new player's first gift is due at once
        Driver.Wait(0.2f);
        Assert.Equal(EnumUIType.GiftUI, Current);
        // After claiming, the next gift is an hour away, shown as 01:00:00. The gift adds 2 lures,
        // taking the count from 3 to 5.
        Assert.Equal("01:00:00", Label("MainUI/GetRewardBtn/Text"));
        Driver.Click("GiftUI/GetBtn");
        Driver.Frames(1);
        Assert.Null(Find("GiftUI"));
        Assert.Equal("5", Label("MainUI/BlureBtn/Text"));

        Driver.Click("MainUI/BallBtn");
        Driver.Click("BallUI/SettingBtn");
        Assert.Equal(EnumUIType.SettingUI, Current);
        Driver.Click("SettingUI/ExitBtn");
        Assert.Equal(EnumUIType.BallUI, Current);
    }

    [Fact]
    public void GiftCountdownReadsHoursMinutesSeconds()
    {
        StartGame();
        // A giftbox_due of 3723 seconds is 1 h 2 min 3 s, so it reads 01:02:03, and after 1.1
        // seconds it shows one second less.
        Reply("OnFetchGiftbox", "{\"status\":0,\"nogift\":0,\"giftbox_due\":3723,\"giftbox_time\":0,\"balls\":30,\"candy\":10,\"bait\":3,\"shoes\":2}");
        Assert.Equal("01:02:03", Label("MainUI/GetRewardBtn/Text"));
        Driver.Wait(1.1f);
        Assert.Equal("01:02:02", Label("MainUI/GetRewardBtn/Text"));
    }
}
