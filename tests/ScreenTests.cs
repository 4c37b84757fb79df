/*
 * Exercises the ranking list, the warning boxes and the help book through UIManager and
 * WarningWindowManager. The ranking rows are matched against GM.RankingLists. The warning tests
 * cover the surrender confirmation, the no-pet and network-error messages, and the order in which
 * a box's ok, cancel and result callbacks run. They also check how a Delay closes the box on its
 * own. The help book tests cover paging, single-page tutorials and screens that have no tutorial.
 */
using System.Linq;
using EngineStub;
using UnityEngine;
using XHFrameWork;
using Xunit;

/// <summary>Rankings, warning boxes and the help book, and their rules.</summary>
public class ScreenTests : GameTest
{
    public ScreenTests(ServerFixture server) : base(server) { }

    [Fact]
    public void RankingListShowsTheTopPlayers()
    {
        StartGame();
        Driver.Click("MainUI/CupBtn");
        Assert.Equal(EnumUIType.RankingListUI, UIManager.Instance.CurrentUI);
        // The player's own rank must be positive before it is compared with its label.
        Assert.True(GM.PlayerRank > 0);
        Assert.Equal(GM.PlayerRank.ToString(), Label("RankingListUI/MyRank"));
        int rows = Find("RankingListUI/List").transform.childCount;
        // The list holds at most 20 rows and exactly as many as GM.RankingLists has entries.
        Assert.InRange(rows, 1, 20);
        Assert.Equal(GM.RankingLists.Count, rows);
        Assert.Equal("1", Label("RankingListUI/List/1/Rank"));
        Assert.Equal(GM.RankingLists[0].name, Label("RankingListUI/List/1/Name"));
        Assert.Equal(GM.RankingLists[0].cups.ToString(), Label("RankingListUI/List/1/Cups"));
        Driver.Click("RankingListUI/ExitBtn");
        Assert.Equal(EnumUIType.MainUI, UIManager.Instance.CurrentUI);
    }

    [Fact]
    public void WarningBoxesAskBeforeFleeingAndTellOfNetworkErrors()
    {
        StartGame();
        Driver.Click("MainUI/FightBtn");
        Driver.Wait(6);
        Driver.Click("FightUI/MainPanel/SurrenderBtn");
        Assert.True(Shown("WarningContainer/YesOrNoWarning"));
        Assert.Equal("Alert", Label("WarningContainer/YesOrNoWarning/Title"));
        Driver.Click("WarningContainer/YesOrNoWarning/CancelButton");
        Driver.Wait(0.5f);
        Assert.False(Shown("WarningContainer/YesOrNoWarning"));
        Assert.Equal(EnumUIType.FightUI, UIManager.Instance.CurrentUI);
        // Cancelling keeps the fight going and the starting 100 cups. Confirming below costs 5
        // cups, which leaves 95.
        Assert.Equal(100, ThePlayer.cups);

        Driver.Click("FightUI/MainPanel/SurrenderBtn");
        Driver.Click("WarningContainer/YesOrNoWarning/OkButton");
        Driver.Wait(0.5f);
        Assert.Equal(EnumUIType.MainUI, UIManager.Instance.CurrentUI);
        Assert.Equal("95", Label("MainUI/CupBtn/Text"));

        // Emptying the first team slot makes the task button refuse with the blue warning.
        ThePlayer.mon1 = -1;
        Driver.Click("MainUI/TaskBtn");
        Assert.Equal("You must have at least one beltera", Label("WarningContainer/BlueWarning/Message"));

        // A loopback URL that nothing answers makes the lure request fail. The red box reports the
        // failure instead of the blue one, and its OkButton closes it.
        Beltera.NetManager.Instance.ServerBaseUrl = "http://127.0.0.1:9/";
        Driver.Click("MainUI/BlureBtn");
        Driver.Wait(0.5f);
        Assert.False(Shown("WarningContainer/BlueWarning"));
        Assert.Equal("Network Error.", Label("WarningContainer/RedWarning/Message"));
        Driver.Click("WarningContainer/RedWarning/OkButton");
        Assert.False(Shown("WarningContainer/RedWarning"));
    }

    [Fact]
    public void WarningBoxRunsItsOwnCallbacksAndClosesAfterItsDelay()
    {
        StartGame();
        string calls = "";
        // Each box appends "r" from its result callback, so calls records the order: the button's
        // own callback first, then the result.
        WarningMessage Box(float delay)
        {
            return new WarningMessage(WarningMessage.MessageEnumType.YesOrNoWarning, "T", "M", "Yes", "No") { Delay = delay, result = () => calls += "r" };
        }
        WarningWindowManager.Instance.ShowMesasgeBox(Box(0), () => calls += "ok1", () => calls += "cancel1");
        Assert.Equal("Yes", Label("WarningContainer/YesOrNoWarning/OkButton/Text"));
        Driver.Click("WarningContainer/YesOrNoWarning/OkButton");
        Assert.Equal("ok1r", calls);

        calls = "";
        WarningWindowManager.Instance.ShowMesasgeBox(Box(0), () => calls += "ok2", () => calls += "cancel2");
        Driver.Click("WarningContainer/YesOrNoWarning/CancelButton");
        Assert.Equal("cancel2r", calls);

        // A box with a Delay closes by itself and runs its result only; one closed by hand first
        // does not run it again.
        calls = "";
        WarningWindowManager.Instance.ShowMesasgeBox(Box(2), () => calls += "ok3", () => calls += "cancel3");
        // With a Delay of 2, the box is still shown at 1.9 seconds and gone at 2.1 seconds. It
        // runs only its result because no button was pressed.
        Driver.Wait(1.9f);
        Assert.True(Shown("WarningContainer/YesOrNoWarning"));
        Driver.Wait(0.2f);
        Assert.False(Shown("WarningContainer/YesOrNoWarning"));
        Assert.Equal("r", calls);
        // This box has no callbacks and is closed by hand, so it runs its result once. Waiting
        // past its delay adds no second "r", so calls ends as "rr".
        WarningWindowManager.Instance.ShowMesasgeBox(Box(2));
        Driver.Click("WarningContainer/YesOrNoWarning/OkButton");
        Driver.Wait(3);
        Assert.Equal("rr", calls);
    }

    [Fact]
    public void HelpBookShowsTheBallScreenTutorial()
    {
        StartGame();
        Driver.Click("MainUI/BallBtn");
        Driver.Click("BallUI/HelpBtn");
        Assert.True(Shown("HelpBook/Page/BallUI(Clone)"));
        Assert.True(Shown("HelpBook/NextBtn"));
        Assert.True(Shown("HelpBook/PreviousBtn"));
        Driver.Click("HelpBook/OkBtn");
        Assert.False(Shown("HelpBook"));
    }

    /// <summary>
    /// Returns the name of the page's only child. Checking for exactly one child proves the
    /// previous page was replaced, not stacked.
    /// </summary>
    static string Page(Transform page)
    {
        Assert.Equal(1, page.childCount);
        return page.GetChild(0).name;
    }

    [Fact]
    public void HelpBookPagesOnlyTheFirstPairAndIgnoresScreensWithoutTutorial()
    {
        StartGame();
        UIManager.Instance.ShowTutorial(EnumUIType.BallUI);
        // The second Next click still leaves BallUI2 shown, the last page of the pair.
        Driver.Click("HelpBook/NextBtn");
        Driver.Click("HelpBook/NextBtn");
        Transform page = Find("HelpBook/Page").transform;
        Assert.Equal("BallUI2(Clone)", Page(page));
        Driver.Click("HelpBook/PreviousBtn");
        Assert.Equal("BallUI(Clone)", Page(page));

        // A one-page tutorial hides both paging buttons. A frame passes so that the new page is in
        // place before the check.
        UIManager.Instance.ShowTutorial(EnumUIType.CaughtPetUI);
        Driver.Frames(1);
        Assert.Equal("CaughtPetUI(Clone)", Page(page));
        Assert.False(Shown("HelpBook/NextBtn"));
        Assert.False(Shown("HelpBook/PreviousBtn"));

        Driver.Click("HelpBook/OkBtn");
        // ShopUI has no tutorial, so the closed book stays closed.
        UIManager.Instance.ShowTutorial(EnumUIType.ShopUI);
        Driver.Frames(1);
        Assert.False(Shown("HelpBook"));
    }
}
