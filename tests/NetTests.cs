using System;
using Beltera;
using EngineStub;
using UnityEngine.UI;
using XHFrameWork;
using Xunit;

public class NetTests : PlayTest
{
    public NetTests(ServerFixture server) : base(server) { }

    static string[] GiftLabels() { return new[] { Label("GiftUI/Balls"), Label("GiftUI/Candy"), Label("GiftUI/BootOrLure") }; }

    [Fact]
    public void GiftShowsGainsLuresOnTheFirstBootsLater()
    {
        StartGame();
        Driver.Click("MainUI/GetRewardBtn");
        Driver.Wait(0.2f);
        Assert.Equal(new[] { "+10", "+5", "+2" }, GiftLabels());
        Assert.Equal("UIImage/gift/77", Find("GiftUI/BootOrLure/Icon").GetComponent<Image>().sprite.name);
        Assert.Equal((40, 15, 5, 2), (ThePlayer.balls, ThePlayer.candy, ThePlayer.bait, ThePlayer.shoes));
        Driver.Click("GiftUI/GetBtn");

        // Not due again: the server answers "nogift" with the same totals and no gift is shown.
        Driver.Click("MainUI/GetRewardBtn");
        Driver.Wait(0.2f);
        Assert.Null(Find("GiftUI"));
        Assert.Equal(40, ThePlayer.balls);

        // A later gift: balls, candy and a pair of boots, sent as totals.
        Reply("OnFetchGiftbox", "{\"status\":0,\"nogift\":0,\"firstgift\":2,\"giftbox_due\":3600,\"giftbox_time\":0,\"balls\":46,\"candy\":18,\"bait\":5,\"shoes\":3}");
        Assert.Equal(new[] { "+6", "+3", "+1" }, GiftLabels());
        Assert.Null(Find("GiftUI/BootOrLure/Icon").GetComponent<Image>().sprite);
        Assert.Equal((46, 18, 5, 3), (ThePlayer.balls, ThePlayer.candy, ThePlayer.bait, ThePlayer.shoes));
    }

    [Fact]
    public void RepliesChangeOnlyWhatTheyCarry()
    {
        StartGame();
        // A purchase of balls answers gold and balls: the other counts keep their values.
        Driver.Click("MainUI/BallBtn");
        Driver.Click("BallUI/ShopBtn");
        Driver.Click("ShopUI/Scroll/Grid/Balls/Ball_10_100");
        Driver.Frames(2);
        Assert.Equal((400, 40, 3, 2, 10, 20), (ThePlayer.gold, ThePlayer.balls, ThePlayer.bait, ThePlayer.shoes, ThePlayer.picks, ThePlayer.expbooks));

        // The server no longer knows the session: the watched ad's refused reward changes nothing.
        SetField(NetManager.Instance, "_session", "forgotten");
        Driver.Click("ShopUI/AdsBtn/Button");
        Driver.Frames(3);
        Assert.Equal(400, ThePlayer.gold);
        Assert.Null(Find("LabelWarning"));

        // No network: the red box tells it, and nothing changes.
        NetManager.Instance.ServerBaseUrl = ClosedUrl();
        Driver.Click("ShopUI/AdsBtn/Button");
        Driver.Frames(3);
        Assert.Equal("Network Error.", Label("WarningContainer/RedWarning/Message"));
        Assert.Equal(400, ThePlayer.gold);
        Assert.Equal("400", Label("ShopUI/GoldBtn/Text"));
    }

    [Fact]
    public void SessionRetiresTwoHoursAfterTheLastSend()
    {
        Assert.True(new NetManager().IsSessionRetired()); // none received yet
        StartGame();
        NetManager net = NetManager.Instance;
        Assert.False(net.IsSessionRetired());
        SetField(net, "_lastSendTime", DateTime.Now.AddSeconds(-7190));
        Assert.False(net.IsSessionRetired());
        SetField(net, "_lastSendTime", DateTime.Now.AddSeconds(-7210));
        Assert.True(net.IsSessionRetired());
    }
}
