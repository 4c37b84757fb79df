using System.Reflection;
using Beltera;
using EngineStub;
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;
using Xunit;

public class CatchTests : PlayTest
{
    public CatchTests(ServerFixture server) : base(server) { }

    const string Ball = "CaughtPetUI/DoCaught/Ball", Feed = "CaughtPetUI/DoCaught/UIPanel/FeedBtn";

    /// <summary>Walks to the nearest creature and opens its catch screen.</summary>
    static Monster OpenNearestCreature(out string name)
    {
        name = WalkTo("Monster");
        Driver.Tap(name);
        Driver.Frames(1);
        Assert.Equal(EnumUIType.CaughtPetUI, Current);
        return GM.MapMonsters[int.Parse(name.Substring("Monster_".Length))];
    }

    [Fact]
    public void ThrowsFeedsAndCatchesOrLosesTheCreature()
    {
        StartGame();
        Monster wild = OpenNearestCreature(out string name);
        Assert.Equal(1, wild.rarity);
        Driver.Drag(Ball, 300, 200); // a slanted swipe misses
        Assert.Equal("Miss", Label("CaughtPetUI/DoCaught/MissText"));
        Driver.Wait(2);
        Assert.Equal("29", Label("CaughtPetUI/DoCaught/UIPanel/Balls"));
        Driver.Click(Feed);
        Driver.Wait(2.5f);
        Assert.Equal("9", Label(Feed + "/Text"));

        int ads = LogCount("ad: interstitial");
        UnityEngine.Random.InitState(1); // draws 24: under a common creature's 80 once past its one ball
        Driver.Drag(Ball, 0, 400);
        Driver.Wait(6);
        Assert.True(Shown("CaughtPetUI/Success"));
        Assert.Equal(wild.name, Label("CaughtPetUI/Success/Name"));
        Assert.Equal("+50", Label("CaughtPetUI/Success/Exp"));
        Assert.Equal(ads + 1, LogCount("ad: interstitial"));
        // The server took both balls and the candy and put the creature in the team.
        Assert.Equal((28, 9, 50), (ThePlayer.balls, ThePlayer.candy, ThePlayer.exp));
        Assert.Equal(wild.mid, GM.UserMonsters[ThePlayer.mon2].mid);
        Driver.Click("CaughtPetUI/Success/OkBtn");
        Assert.Equal(EnumUIType.MainUI, Current);
        Assert.Null(Find(name));

        OpenNearestCreature(out name);
        UnityEngine.Random.InitState(11); // draws 47 (one ball never catches), then 4: it runs away
        Driver.Drag(Ball, 0, 400);
        Driver.Wait(4);
        Assert.Equal("Beltera is release.", Label("CaughtPetUI/DoCaught/MainResult"));
        Driver.Wait(2);
        Assert.Equal(EnumUIType.MainUI, Current);
        Assert.Null(Find(name));
        Assert.Equal(27, ThePlayer.balls);
    }

    [Fact]
    public void CandyAndBallsRaiseTheRateAndNoCandyOpensTheShop()
    {
        StartGame();
        Monster wild = OpenNearestCreature(out _);
        Image circle = Find("CaughtPetUI/DoCaught/GameObject/Circle").GetComponent<Image>();
        Assert.Equal(Color.blue, circle.color); // catch rate 30
        for (int i = 0; i < 10; i++)
        {
            Driver.Click(Feed);
            Driver.Wait(2.5f);
        }
        Assert.Equal(Color.green, circle.color);
        Assert.Equal("0", Label(Feed + "/Text"));
        Driver.Click(Feed);
        Assert.Equal(EnumUIType.ShopUI, Current);
        Driver.Click("ShopUI/ExitBtn");

        for (int i = 0; i < 4; i++)
        {
            Driver.Drag(Ball, 300, 200);
            Driver.Wait(2);
        }
        Driver.Drag(Ball, 0, 400);
        // Candy: rate * (6 - n) / 10 for the first five, then 0.5 each; the fifth ball of a common
        // creature is four past its minimum: + 5 by the table.
        float rate = (float)typeof(CaughtPetUIView).GetField("_catch_percent", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(Find("CaughtPetUI").GetComponent<CaughtPetUIView>());
        Assert.Equal(wild.catch_rate * 2.5 + 2.5 + 5, rate, 3);
    }
}
