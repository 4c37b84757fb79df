/*
 * Plays fights against trainers and checks the fight screen against the FightResult the game
 * receives. The opponents are a random trainer from the main screen and the highest-level trainer
 * on the map; the third test surrenders. Each fighting test hooks GM.UserFightRecive before
 * starting, then compares the result text, exp, cups and dead fighters in each row against that
 * result. Each test also checks that the trainer leaves the map.
 */
using System.Linq;
using Beltera;
using EngineStub;
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;
using Xunit;

public class FightTests : GameTest
{
    public FightTests(ServerFixture server) : base(server) { }

    /// <summary>Life labels reading "0" (a dead fighter) in a row of the fight screen.</summary>
    protected static int Dead(string row)
    {
        // Counts Text children named Life that read "0".
        return Find("FightUI/MainPanel/" + row).GetComponentsInChildren<Text>().Count(t => t.name == "Life" && t.text == "0");
    }

    [Fact]
    public void RandomTrainerCountsDownFightsAndShowsTheRewards()
    {
        StartGame();
        FightResult result = null;
        // Subscribed before the fight so the result is captured when it arrives.
        GM.UserFightRecive += r => result = r;
        int cups = ThePlayer.cups;
        Driver.Click("MainUI/FightBtn");
        Driver.Wait(1);
        Assert.Equal(EnumUIType.FightUI, UIManager.Instance.CurrentUI);
        Assert.True(Shown("FightUI/Countdown"));
        Assert.False(Shown("FightUI/MainPanel"));
        Driver.Wait(5);
        Assert.True(Shown("FightUI/MainPanel"));
        // The random trainer is the one NPC with no object on the map; Single fails if there is
        // not exactly one.
        Npc npc = GM.MapNpcs.Values.Single(n => Find("NPC_" + n.id) == null);
        Assert.Equal(npc.name, Label("FightUI/MainPanel/EnemyName"));

        Driver.Click("FightUI/MainPanel/FightBtn");
        Driver.Wait(15);
        Assert.True(Shown("FightUI/Result"));
        Assert.Equal(result.isWin ? "You Win!" : "You Lose!", Label("FightUI/Result/Info"));
        Assert.Equal("+" + result.prize_exp, Label("FightUI/Result/Normal/Exp"));
        // Each turn kills one fighter, so the two rows' dead counts split the turns between them.
        Assert.Equal(result.turns.Count(t => t.winner != 0), Dead("PlayerPets"));
        Assert.Equal(result.turns.Count(t => t.winner == 0), Dead("EnemyPets"));
        Assert.Equal(cups + result.prize_cups, ThePlayer.cups);
        Driver.Click("FightUI/Result/QuitBtn");
        Driver.Wait(0.5f);
        Assert.Equal(EnumUIType.MainUI, UIManager.Instance.CurrentUI);
        Assert.Equal(ThePlayer.cups.ToString(), Label("MainUI/CupBtn/Text"));
        // After quitting, the trainer is gone from the map data too.
        Assert.False(GM.MapNpcs.ContainsKey(npc.id));
    }

    // Each turn's loser dies (the player's pet when winner != 0); a loss shows "-N" cups and the
    // trainer leaves the map.
    [Fact]
    public void MapTrainerTurnsKillEachTurnsLoserAndALossShowsMinusCups()
    {
        StartGame();
        FightResult result = null;
        GM.UserFightRecive += r => result = r;
        // The highest level, then the largest team, is picked so a new player loses.
        Npc npc = GM.MapNpcs.Values.OrderByDescending(n => n.level).ThenByDescending(n => n.monsters.Count).First();
        // StandAt is used because this trainer need not be the nearest one.
        StandAt(Find("NPC_" + npc.id).transform.position);
        Driver.Tap("NPC_" + npc.id);
        Driver.Wait(0.5f);
        Assert.True(Shown("FightUI/MainPanel"));
        Assert.Equal("LV  " + npc.level, Label("FightUI/MainPanel/EnemyLevel"));

        Driver.Click("FightUI/MainPanel/FightBtn");
        Driver.Wait(15);
        Assert.False(result.isWin);
        Assert.Equal(result.turns.Count(t => t.winner != 0), Dead("PlayerPets"));
        Assert.Equal(result.turns.Count(t => t.winner == 0), Dead("EnemyPets"));
        Assert.Equal("Sorry!", Label("FightUI/Result/Title"));
        Assert.Equal("-5", Label("FightUI/Result/Normal/Cups"));
        Assert.Equal("+5", Label("FightUI/Result/Normal/Exp"));
        Assert.Equal("+0", Label("FightUI/Result/Normal/ExpBooks"));
        Driver.Click("FightUI/Result/QuitBtn");
        Driver.Wait(0.5f);
        Assert.Null(Find("NPC_" + npc.id));
        // The starting 100 cups less 5.
        Assert.Equal("95", Label("MainUI/CupBtn/Text"));
    }

    [Fact]
    public void SurrenderAsksThenFleesForCups()
    {
        StartGame();
        string npc = WalkTo("NPC");
        Driver.Tap(npc);
        Driver.Wait(0.5f);
        Driver.Click("FightUI/MainPanel/SurrenderBtn");
        Driver.Wait(0.2f);
        // The surrender waits on the yes/no warning, so the fight screen is still up.
        Assert.True(Shown("FightUI"));
        Driver.Click("WarningContainer/YesOrNoWarning/OkButton");
        Driver.Wait(0.5f);
        Assert.Null(Find("FightUI"));
        // Fleeing costs 5 cups, 100 to 95, the same as the loss above.
        Assert.Equal(95, ThePlayer.cups);
        Assert.Equal("95", Label("MainUI/CupBtn/Text"));
        Assert.Null(Find(npc));
    }
}
