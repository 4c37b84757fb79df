/*
 * Plays one session through the ad hooks: a rewarded ad from the main screen and one from an ad
 * crate on the map each pay out, while opening the gift screen and finishing a fight each add one
 * interstitial, all counted through log lines.
 */
using EngineStub;
using XHFrameWork;
using Xunit;

public class AdTests : PlayTest
{
    public AdTests(ServerFixture server) : base(server) { }

    [Fact]
    public void AdsPayGoldAndPicksAndInterstitialsFollowGiftsAndFights()
    {
        StartGame();
        // Baselines, because the checks below compare by difference rather than absolute count.
        int rewarded = LogCount("ad: rewarded"), ads = LogCount("ad: interstitial");
        Driver.Click("MainUI/AdsPlayBtn");
        Driver.Wait(0.2f);
        Assert.Equal(rewarded + 1, LogCount("ad: rewarded"));
        Assert.Equal("You got 50 coins!", Label("LabelWarning"));
        // The starting 500 gold plus the 50 from the ad.
        Assert.Equal("550", Label("MainUI/GoldBtn/Text"));

        string crate = WalkTo("Ad");
        Driver.Tap(crate);
        Driver.Wait(0.2f);
        Assert.Null(Find(crate));
        Assert.Equal(rewarded + 2, LogCount("ad: rewarded"));
        Assert.True(ThePlayer.picks > 10);
        // The message reports only the gain over the ten picks a new player starts with.
        Assert.Equal("You got " + (ThePlayer.picks - 10) + " pick(s)!", Label("LabelWarning"));

        Driver.Click("MainUI/GetRewardBtn");
        Driver.Wait(0.2f);
        Assert.Equal(EnumUIType.GiftUI, Current);
        Assert.Equal(ads + 1, LogCount("ad: interstitial"));
        Driver.Click("GiftUI/GetBtn");

        Driver.Tap(WalkTo("NPC"));
        Driver.Wait(0.5f);
        Driver.Click("FightUI/MainPanel/FightBtn");
        // The second interstitial is only expected once the whole fight has played out.
        Driver.Wait(30);
        Assert.True(Shown("FightUI/Result"));
        Assert.Equal(ads + 2, LogCount("ad: interstitial"));
    }
}
