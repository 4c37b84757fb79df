/*
 * Checks the character screen and the rename prompt through the UI. The screen reads the player's
 * level, cups, gold and name, and it saves a typed name and a chosen model to the server. Its
 * level label and bar show progress within the current level. The prompt appears for a player
 * started without a name. It refuses empty and default names and keeps events blocked until a
 * valid name is saved.
 */
using EngineStub;
using UnityEngine.UI;
using XHFrameWork;
using Xunit;

/// <summary>The character screen and the rename prompt, and their rules.</summary>
public class CharacterTests : GameTest
{
    public CharacterTests(ServerFixture server) : base(server) { }

    [Fact]
    public void CharacterScreenShowsThePlayerSavesTheNameAndChangesTheModel()
    {
        StartGame();
        Driver.Click("MainUI/CharacterBtn");
        Driver.Wait(0.2f);
        Assert.Equal("LV 1", Label("CharacterUI/MainPanel/Level"));
        Assert.Equal("0/100", Label("CharacterUI/MainPanel/LevelInfo"));
        Assert.Equal("100", Label("CharacterUI/MainPanel/Cups"));
        Assert.Equal("500", Label("CharacterUI/MainPanel/GoldText"));
        // The name sits in an editable input field, not a label.
        Assert.Equal("Tester", Find("CharacterUI/MainPanel/PlayerName").GetComponent<InputField>().text);

        Driver.Type("CharacterUI/MainPanel/PlayerName", "Zed");
        Driver.Click("CharacterUI/MainPanel/SaveNameBtn");
        Driver.Click("CharacterUI/MainPanel/ChangeRoleBtn");
        Driver.Wait(0.2f);
        Assert.False(Shown("CharacterUI/MainPanel"));
        // The entry named "5" comes back from the server as model 5.
        Driver.Click("CharacterUI/ChangeRoleView/Roles/Content/5");
        Driver.Click("CharacterUI/ChangeRoleView/OkBtn");
        Driver.Wait(0.2f);
        Assert.True(Shown("CharacterUI/MainPanel"));
        Assert.False(Shown("CharacterUI/ChangeRoleView"));
        // One model stands in the screen: the old one went.
        Assert.Equal(1, Find("CharacterUI/BackImg/Character").transform.childCount);

        // Signing in again reads what the server kept.
        GM.InitGame();
        // Gives the new sign-in time to read the player back from the server.
        Driver.Wait(0.5f);
        Assert.Equal("Zed", ThePlayer.name);
        Assert.Equal(5, ThePlayer.model);
    }

    [Fact]
    public void LevelBarShowsTheProgressWithinTheLevel()
    {
        StartGame();
        Driver.Click("MainUI/CharacterBtn");
        Driver.Wait(0.2f);
        // levelinfo: level n is reached at 50 n (n - 1) exp, level 30 the table's last; here level 1
        // starts at 20, and still keeps the raw total.
        GM.UserLevelInfo[1] = 20;
        // Level 3 starts at 300 and level 4 at 600, so 380 shows 80/300. Level 30 starts at 43500
        // and has no next entry, so 44000 shows 500 over the 29-to-30 gap of 2900. At level 1 the
        // span is 100 - 20 = 80, but the numerator stays the raw 40.
        foreach (var (level, exp, info) in new[] { (1, 40, "40/80"), (3, 380, "80/300"), (30, 44000, "500/2900") })
        {
            ThePlayer.level = level;
            ThePlayer.exp = exp;
            // The labels are read with no wait, so setting this flag must refresh the open screen
            // at once.
            UIManager.Instance.UpdateUserInfo = true;
            Assert.Equal("LV " + level, Label("CharacterUI/MainPanel/Level"));
            Assert.Equal(info, Label("CharacterUI/MainPanel/LevelInfo"));
        }
        Slider bar = Find("CharacterUI/MainPanel/LevelBar").GetComponent<Slider>();
        // The bar keeps the last case: the level-30 span and the progress within it.
        Assert.Equal(2900, bar.maxValue);
        Assert.Equal(500, bar.value);
    }

    [Fact]
    public void RenamePromptAppearsForTheDefaultNameAndSavesANewOne()
    {
        // With no name, StartGame leaves the prompt up for the test to fill.
        StartGame(name: null);
        Driver.Wait(2);
        Assert.True(Shown("MainUI/ChangeName(Clone)"));
        // Events stay blocked while the prompt is open.
        Assert.True(EventManager.BlockEventRecive);
        Driver.Type("MainUI/ChangeName(Clone)/InputText", "Ann");
        Driver.Click("MainUI/ChangeName(Clone)/SaveBtn");
        Driver.Wait(0.5f);
        Assert.Null(Find("MainUI/ChangeName(Clone)"));
        Assert.False(EventManager.BlockEventRecive);
        Assert.Equal("Ann", ThePlayer.name);
    }

    [Fact]
    public void EmptyAndDefaultNamesAreRefused()
    {
        StartGame(name: null);
        Driver.Wait(2);
        // Each refused name leaves the same prompt open, so the loop can type into it again.
        foreach (string name in new[] { "", "PLAYER" })
        {
            Driver.Type("MainUI/ChangeName(Clone)/InputText", name);
            Driver.Click("MainUI/ChangeName(Clone)/SaveBtn");
            Driver.Wait(0.5f);
            Assert.Equal("Name is invalid!", Label("LabelWarning"));
            Assert.True(Shown("MainUI/ChangeName(Clone)"));
            Assert.True(EventManager.BlockEventRecive);
        }
        Driver.Type("MainUI/ChangeName(Clone)/InputText", "Kim");
        Driver.Click("MainUI/ChangeName(Clone)/SaveBtn");
        Driver.Wait(0.5f);

        // The character screen keeps the name when the field is left empty.
        Driver.Click("MainUI/CharacterBtn");
        // An empty field must not overwrite the name saved through the prompt.
        Driver.Type("CharacterUI/MainPanel/PlayerName", "");
        Driver.Click("CharacterUI/MainPanel/SaveNameBtn");
        Assert.Equal("Kim", ThePlayer.name);
    }
}
