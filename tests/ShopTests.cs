/*
 * Tests buying through the shop and gold screens, starting from 500 gold and 30 balls. Items are
 * paid in gold and added to ThePlayer's stock, and a purchase the player cannot afford opens the
 * gold-pack screen. Gold packs go through UnityEngine.Purchasing.AppStore, whose Paid flag decides
 * whether a purchase succeeds. The ball screen shows the counts, and its buttons open screens that
 * return to it.
 */
using System;
using EngineStub;
using XHFrameWork;
using Xunit;

public class ShopTests : GameTest
{
    public ShopTests(ServerFixture server) : base(server) { }

    /// <summary>
    /// Opens the shop through the ball screen. The short waits let each screen appear before the
    /// next click.
    /// </summary>
    protected static void OpenShop()
    {
        Driver.Click("MainUI/BallBtn");
        Driver.Wait(0.2f);
        Driver.Click("BallUI/ShopBtn");
        Driver.Wait(0.2f);
    }

    [Fact]
    public void BuysWithGoldAndOpensGoldPacksWhenShort()
    {
        StartGame();
        OpenShop();
        int balls = ThePlayer.balls, shoes = ThePlayer.shoes;
        // Ball_10_100 adds 10 balls for 100 gold, taking gold from 500 to 400. The shop label
        // changes at once, and ThePlayer is checked after the wait.
        Driver.Click("ShopUI/Scroll/Grid/Balls/Ball_10_100");
        Assert.Equal("400", Label("ShopUI/GoldBtn/Text"));
        Driver.Wait(0.5f);
        Assert.Equal(balls + 10, ThePlayer.balls);
        Assert.Equal(400, ThePlayer.gold);
        Assert.Equal((balls + 10).ToString(), Label("BallUI/Balls"));

        // Boot_5_500 costs 500 but only 400 is left, so the gold screen opens and neither gold nor
        // boots change.
        Driver.Click("ShopUI/Scroll/Grid/Boots/Boot_5_500");
        Driver.Wait(0.5f);
        Assert.Equal(EnumUIType.BuyGoldUI, UIManager.Instance.CurrentUI);
        Assert.Equal(400, ThePlayer.gold);
        Assert.Equal(shoes, ThePlayer.shoes);
    }

    // "Type_Amount_Gold": the type picks the stock, the amount is bought, the gold is paid.
    [Fact]
    public void EachItemTypeBuysItsAmountForItsGold()
    {
        StartGame();
        OpenShop();
        // Each entry gives the button path, a reader for the matching stock, and the amount and
        // price written in the button name.
        var items = new (string button, Func<int> stock, int amount, int gold)[]
        {
            ("Books/Book_20_100", () => ThePlayer.expbooks, 20, 100),
            ("Lures/Lure_1_50", () => ThePlayer.bait, 1, 50),
            ("Boots/Boot_1_100", () => ThePlayer.shoes, 1, 100),
            ("Picks/Pick_5_100", () => ThePlayer.picks, 5, 100),
        };
        foreach (var item in items)
        {
            int stock = item.stock(), gold = ThePlayer.gold;
            Driver.Click("ShopUI/Scroll/Grid/" + item.button);
            Driver.Wait(0.5f);
            Assert.Equal(stock + item.amount, item.stock());
            Assert.Equal(gold - item.gold, ThePlayer.gold);
        }
        // Starting from 500, the four purchases cost 100 + 50 + 100 + 100 = 350, which leaves 150.
        Assert.Equal("150", Label("ShopUI/GoldBtn/Text"));
    }

    [Fact]
    public void GoldPacksGoThroughTheStoreAndRestoreIsHidden()
    {
        StartGame();
        Driver.Click("MainUI/GoldBtn");
        Driver.Wait(0.2f);
        Assert.Equal(EnumUIType.BuyGoldUI, UIManager.Instance.CurrentUI);
        Assert.False(Shown("BuyGoldUI/RestoreBtn"));
        Driver.Click("BuyGoldUI/Buy600");
        Driver.Wait(0.5f);
        // While AppStore.Paid is unset, the store declines the purchase and gold stays at 500.
        Assert.Equal("Purchase failed: PaymentDeclined", Label("LabelWarning"));
        Assert.Equal(500, ThePlayer.gold);

        // With Paid set, the next purchase succeeds: 500 + 13500 = 14000, shown on both gold
        // labels.
        UnityEngine.Purchasing.AppStore.Paid = true;
        Driver.Click("BuyGoldUI/Buy13500");
        Driver.Wait(0.5f);
        Assert.Equal(14000, ThePlayer.gold);
        Assert.Equal("14000", Label("BuyGoldUI/GoldBtn/Text"));
        Assert.Equal("14000", Label("MainUI/GoldBtn/Text"));
    }

    [Fact]
    public void BallScreenShowsCountsAndOpensItsScreens()
    {
        StartGame();
        Driver.Click("MainUI/BallBtn");
        Driver.Wait(0.2f);
        Assert.Equal("500", Label("BallUI/CoinBtn/Text"));
        Assert.Equal("30", Label("BallUI/Balls"));
        Assert.Equal(ThePlayer.candy.ToString(), Label("BallUI/Candy"));
        Assert.Equal(ThePlayer.picks.ToString(), Label("BallUI/Picks"));
        // Each button must open its screen, and that screen's ExitBtn must return to BallUI.
        var opens = new (string button, EnumUIType view)[]
        {
            ("BallBtn", EnumUIType.PetBagUI), ("ShopBtn", EnumUIType.ShopUI), ("CoinBtn", EnumUIType.BuyGoldUI),
            ("AddCoin", EnumUIType.BuyGoldUI), ("SettingBtn", EnumUIType.SettingUI),
        };
        foreach (var o in opens)
        {
            Driver.Click("BallUI/" + o.button);
            Driver.Wait(0.2f);
            Assert.Equal(o.view, UIManager.Instance.CurrentUI);
            Driver.Click(o.view + "/ExitBtn");
            Driver.Wait(0.2f);
            Assert.Equal(EnumUIType.BallUI, UIManager.Instance.CurrentUI);
        }
        Driver.Click("BallUI/HelpBtn");
        Driver.Wait(0.2f);
        Assert.True(Shown("HelpBook/Page/BallUI(Clone)"));
    }
}
