/*
 * Drives the treasure-box screen: it walks to the nearest box, taps it and punches it, then checks
 * the picks-left label, the reward screen and the totals the server returns. OpenNearestBox is the
 * shared entry point and leaves the treasure screen open with the camera facing the cell, so a
 * punch lands. The second test tilts the gyro to see which arrow points to the cell. It then runs
 * the local picks out to reach the shop, buys more and finishes the box.
 */
using System.Linq;
using Beltera;
using EngineStub;
using XHFrameWork;
using Xunit;

public class BoxTests : PlayTest
{
    public BoxTests(ServerFixture server) : base(server) { }

    /// <summary>
    /// Punch is the hit button; Rest is the label of picks left.
    /// </summary>
    const string Punch = "TreasureHunterUI/Punch", Rest = "TreasureHunterUI/UIPanel/RestNumber";

    /// <summary>Walks to the nearest box (one cell, opened by three hits) and opens it.</summary>
    static MapTreasureBox OpenNearestBox(out string name)
    {
        name = WalkTo("Box");
        // The box id is the name's numeric suffix, so "Box_12" keys MapBoxes[12].
        MapTreasureBox box = GM.MapBoxes[int.Parse(name.Substring("Box_".Length))];
        // Both tests count on a one-cell box that opens on the third landed hit.
        Assert.Equal(1, box.number);
        Driver.Tap(name);
        Assert.Equal(EnumUIType.TreasureHunterUI, Current);
        Driver.Gyro(0, 0, 0); // the camera faces the cell
        return box;
    }

    [Fact]
    public void DigsABoxOpenForItsRewards()
    {
        StartGame();
        MapTreasureBox box = OpenNearestBox(out string name);
        Assert.Equal("10", Label(Rest));
        Driver.Click(Punch);
        Driver.Click(Punch);
        // Each landed hit spends one pick: 10 to 8 after two.
        Assert.Equal("8", Label(Rest));
        Driver.Click(Punch);
        Driver.Wait(0.2f);
        Assert.Equal(EnumUIType.PlayerRewardUI, Current);
        Assert.Equal("+" + box.prize_ball[0], Label("PlayerRewardUI/Balls"));
        Assert.Equal("+" + box.extra_exp, Label("PlayerRewardUI/ExtraExp"));
        // The server took three picks and paid the prizes.
        Assert.Equal(7, ThePlayer.picks);
        // The starting 30 balls plus both ball prizes.
        Assert.Equal(30 + box.prize_ball[0] + box.extra_ball, ThePlayer.balls);
        Assert.Null(Find(name));
        Driver.Click("PlayerRewardUI/CloseButton");
        Assert.Equal(EnumUIType.MainUI, Current);
    }

    [Fact]
    public void ArrowsPointToTheCellAndPicksRunOutToTheShop()
    {
        StartGame();
        ThePlayer.picks = 2; // a player down to two picks (the server still holds 10)
        OpenNearestBox(out _);
        string[] arrows = { "Left", "Right", "Up", "Down" };
        foreach ((float x, float y, string shown) in new[] {
            (0f, 60f, "Left"), (0f, -60f, "Right"), (60f, 0f, "Up"), (-60f, 0f, "Down"), (45f, 45f, "Up"), (0f, 0f, null) })
        {
            Driver.Gyro(x, y, 0);
            Driver.Wait(0.3f);
            // Exactly the named arrow must show, or none when level. At (45, 45) only Up shows, so
            // the x tilt wins a tie.
            Assert.Equal(shown == null ? new string[0] : new[] { shown }, arrows.Where(a => Shown("TreasureHunterUI/" + a)));
        }

        Driver.Gyro(0, 60, 0);
        Driver.Click(Punch); // misses the cell: no pick spent
        Assert.Equal("2", Label(Rest));
        Driver.Gyro(0, 0, 0);
        Driver.Click(Punch);
        Driver.Click(Punch);
        Assert.Equal("0", Label(Rest));
        Driver.Click(Punch); // no pick left for the third hit
        Assert.True(Shown("TreasureHunterUI/UIPanel/UseOutPicksLabel"));
        Assert.False(Shown("CanvasGameController/3DPanel/TreasureHunter/AllGo"));
        Assert.Equal(EnumUIType.ShopUI, Current);

        Driver.Click("ShopUI/Scroll/Grid/Picks/Pick_5_100");
        Driver.Wait(0.2f);
        Assert.Equal("13", Label(Rest)); // the server's 15 less the two spent here
        Assert.False(Shown("TreasureHunterUI/UIPanel/UseOutPicksLabel"));
        Assert.True(Shown("CanvasGameController/3DPanel/TreasureHunter/AllGo"));
        Driver.Click("ShopUI/ExitBtn");
        Driver.Click(Punch);
        Driver.Wait(0.2f);
        Assert.Equal(EnumUIType.PlayerRewardUI, Current);
        // The third hit came after the purchase: 13 less 1 is 12.
        Assert.Equal(12, ThePlayer.picks);
    }
}
