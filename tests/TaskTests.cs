/*
 * UI-driven tests of the task level map: each test starts the game, opens the map from the main UI
 * and clicks through a level's prize menu and fight. They then check the result panels, the
 * player's gold and task count, and which level the map counts as current.
 */
using EngineStub;
using XHFrameWork;
using Xunit;

public class TaskTests : GameTest
{
    public TaskTests(ServerFixture server) : base(server) { }

    /// <summary>Opens a level's prize menu, challenges it and plays the fight to its result.</summary>
    protected static void Challenge(int level, int taps = 1)
    {
        Driver.Click("TaskMap/Levels/" + level);
        Driver.Wait(0.2f);
        Driver.Click("TaskMap/PopMenu/ChallengeBtn");
        Driver.Wait(6);
        // The number of taps sets how many fight taps are sent before the single long wait, so a
        // caller can send a second tap before the fight's reply.
        for (int i = 0; i < taps; i++)
            Driver.Click("FightUI/MainPanel/FightBtn");
        Driver.Wait(15);
    }

    [Fact]
    public void ChallengingTheCurrentLevelWinsItsPrize()
    {
        StartGame();
        Driver.Click("MainUI/TaskBtn");
        Driver.Wait(0.5f);
        Driver.Click("TaskMap/Levels/2");
        Driver.Wait(0.2f);
        Assert.Equal("Level 2", Label("TaskMap/PopMenu/Level"));
        // Level 2's menu opens but offers no challenge button while level 1 is still unbeaten.
        Assert.False(Shown("TaskMap/PopMenu/ChallengeBtn"));
        Driver.Click("TaskMap/PopMenu/CloseBtn");
        Driver.Click("TaskMap/Levels/1");
        Driver.Wait(0.2f);
        Assert.Equal("+50", Label("TaskMap/PopMenu/Coin"));
        Assert.Equal("+6", Label("TaskMap/PopMenu/Balls"));
        Assert.Equal("+2", Label("TaskMap/PopMenu/Candy"));

        Challenge(1);
        Assert.False(Shown("TaskMap/Levels"));
        Assert.Equal("Level 1", Label("FightUI/MainPanel/EnemyName"));
        Assert.True(Shown("FightUI/Result/Task/Win"));
        Assert.False(Shown("FightUI/Result/Normal"));
        Assert.Equal("+50", Label("FightUI/Result/Task/Win/Coin"));
        Assert.Equal("+6", Label("FightUI/Result/Task/Win/Balls"));
        Assert.Equal("+2", Label("FightUI/Result/Task/Win/Candy"));
        // The gold and task values are checked again in the losing test, where they must stay the
        // same.
        Assert.Equal(550, ThePlayer.gold);
        Assert.Equal(1, ThePlayer.task);
        Driver.Click("FightUI/Result/QuitBtn");
        Driver.Wait(0.5f);
        Assert.True(Shown("TaskMap/Levels"));
        // After quitting, the current level has moved from 1 to 2.
        Assert.Equal(2, TaskMapManager.Instance.CurLevel);
    }

    // A lost challenge shows the lose panel only, pays nothing and keeps the level open; a second
    // tap before the reply fights no second time.
    [Fact]
    public void LosingAChallengeShowsTheLosePanel()
    {
        StartGame();
        Driver.Click("MainUI/TaskBtn");
        Driver.Wait(0.5f);
        Challenge(1);
        Driver.Click("FightUI/Result/QuitBtn");
        Driver.Wait(0.5f);
        // The handler is attached only after level 1 is won, so the count covers only the level 2
        // challenge.
        int fights = 0;
        GM.UserFightRecive += r => fights++;
        Challenge(2, 2);
        Assert.Equal(1, fights);
        Assert.Equal("You Lose!", Label("FightUI/Result/Info"));
        Assert.True(Shown("FightUI/Result/Task/Lose"));
        Assert.False(Shown("FightUI/Result/Task/Win"));
        Assert.Equal(550, ThePlayer.gold);
        Assert.Equal(1, ThePlayer.task);
        Driver.Click("FightUI/Result/QuitBtn");
        Driver.Wait(0.5f);
        Assert.Equal(2, TaskMapManager.Instance.CurLevel);
        // After quitting a lost fight, the current UI is the main UI rather than the map.
        Assert.Equal(EnumUIType.MainUI, UIManager.Instance.CurrentUI);
    }
}
