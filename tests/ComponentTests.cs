/*
 * Exercises small components and UI rules in a running game. It covers a spinner and a tweened
 * cube on new objects timed with Driver.Wait, and map creatures expiring after a fixed time. It
 * also covers a long-press trigger, the shop's grid sizing, the bag's combat-power label, and
 * which screens let EventManager accept slides and report clicks over controls. Each test starts
 * its own game and builds any extra objects itself.
 */
using System.Linq;
using EngineStub;
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;
using Xunit;

/// <summary>The small components.</summary>
public class ComponentTests : GameTest
{
    public ComponentTests(ServerFixture server) : base(server) { }

    [Fact]
    public void AutoRotateTurnsAndSequencesPlaysItsYoyo()
    {
        StartGame();
        GameObject spinner = new GameObject("Spinner");
        spinner.AddComponent<AutoRotate>();
        GameObject cube = new GameObject("Cube");
        cube.AddComponent<MeshRenderer>();
        // Sequences is only handed the cube, so any movement below comes from the component
        // itself.
        new GameObject("Seq").AddComponent<Sequences>().cube = cube.transform;

        Driver.Wait(1);
        // 10 degrees a second about y.
        Assert.InRange(spinner.transform.eulerAngles.y, 9.5f, 10.1f);
        // Nothing moves during the first second.
        Assert.Equal(0, cube.transform.position.x);
        // The sequence starts after a second: half way (2 s) the cube has moved 3 and turned 45 degrees.
        Driver.Wait(2);
        Assert.InRange(cube.transform.position.x, 2.7f, 3.3f);
        Assert.InRange(cube.transform.eulerAngles.y, 40f, 45.1f);
        Driver.Wait(2);
        Assert.InRange(cube.transform.position.x, 5.9f, 6.01f);
        // At the end the turn is back near 0 degrees.
        Assert.InRange(cube.transform.eulerAngles.y, 0f, 2f);
        // By the end of the forward run the blue channel has faded to near zero.
        Assert.True(cube.GetComponent<Renderer>().material.color.b < 0.05f);
        // Then it plays backwards.
        Driver.Wait(4);
        // The four seconds backwards undo the 6 units of travel.
        Assert.InRange(cube.transform.position.x, -0.01f, 0.1f);
    }

    [Fact]
    public void MapCreaturesVanishAfterThreeMinutesUnlessBeingCaught()
    {
        StartGame();
        string caught = WalkTo("Monster");
        Driver.Tap(caught);
        Assert.Equal(EnumUIType.CaughtPetUI, UIManager.Instance.CurrentUI);
        // Only creatures still on the map are kept, and the one being caught is left out.
        string[] others = GM.MapMonsters.Keys.Select(id => "Monster_" + id).Where(n => n != caught && Find(n) != null).ToArray();
        Assert.NotEmpty(others);
        Driver.Wait(170);
        Assert.All(others, n => Assert.NotNull(Find(n)));
        // Present at 170 s but gone by 181 s, which brackets the 180-second limit.
        Driver.Wait(11);
        Assert.All(others, n => Assert.Null(Find(n)));
        Assert.NotNull(Find(caught));
    }

    [Fact]
    public void LongPressFiresOnceAndNotAfterASlideOrARelease()
    {
        StartGame();
        GameObject button = new GameObject("Press") { layer = 5 };
        ButtonLongPressEventTrigger trigger = button.AddComponent<ButtonLongPressEventTrigger>();
        // Short enough that a still hold passes it.
        trigger.LongPressTime = 0.05f;
        int fired = 0;
        trigger.OnLongPress.AddListener(() => fired++);

        // Held without moving for 0.14 s.
        Driver.Drag("Press", 0, 0);
        // Fired once in the hold, not again on later frames.
        Assert.Equal(1, fired);
        // A slide of 10 pixels a frame, past MAX_LEN_SLIDE.
        Driver.Drag("Press", 50, 0);
        Driver.Wait(1);
        Assert.Equal(1, fired);
        // Released before LongPressTime.
        trigger.LongPressTime = 0.5f;
        Driver.Drag("Press", 0, 0);
        Driver.Wait(1);
        Assert.Equal(1, fired);
    }

    [Fact]
    public void ShopGridsFitTheScreenAndTheBagShowsCombatPower()
    {
        StartGame();
        Driver.Click("MainUI/BallBtn");
        Driver.Click("BallUI/ShopBtn");
        Driver.Frames(1);
        // Authored 100 wide, the cells grow by 1080 / 100; sub-grids sit under a 1080 / 10.8 * 0.9 title.
        Assert.Equal(new Vector2(1080, 1080), Find("ShopUI/Scroll/Grid").GetComponent<GridLayoutGroup>().cellSize);
        Assert.Equal(new Vector2(1080, 1080), Find("ShopUI/Scroll/Grid/Boots").GetComponent<GridLayoutGroup>().cellSize);
        // 1080 / 10.8 * 0.9 = 90, placed downward as -90.
        Assert.Equal(-90, Find("ShopUI/Scroll/Grid/Lures").GetComponent<RectTransform>().anchoredPosition.y, 3);

        // The starter Emberkit: life 100, attack 20, skill 35 once: sqrt(100 * 55 / 2) = 52.4.
        Driver.Click("BallUI/BallBtn");
        Driver.Wait(0.2f);
        // The label shows 52 for the computed 52.4.
        Assert.Equal("CP 52", Label("PetBagUI/Team/" + ThePlayer.mon1 + "/CP"));
    }

    [Fact]
    public void SlidesAndClicksAreTakenOnlyWhereTheGameAllowsThem()
    {
        StartGame(name: null);
        Driver.Wait(2);
        // Slides are refused while the rename prompt blocks events.
        Assert.False(EventManager.IsValidSlide());
        Driver.Type("MainUI/ChangeName(Clone)/InputText", "Sam");
        Driver.Click("MainUI/ChangeName(Clone)/SaveBtn");
        Assert.True(EventManager.IsValidSlide());

        Driver.Click("MainUI/BallBtn");
        Assert.False(EventManager.IsValidSlide());
        Driver.Click("BallUI/ExitBtn");
        Driver.Frames(1);
        Assert.True(EventManager.IsValidSlide());
        Driver.Click("MainUI/TaskBtn");
        Assert.False(EventManager.IsValidSlide());
        Driver.Click("TaskMap/ExitBtn");
        Assert.True(EventManager.IsValidSlide());

        bool valid, over = false;
        // Records the result from inside a real click, while the pointer is over the gold button.
        Find("MainUI/GoldBtn").GetComponent<Button>().onClick.AddListener(() => over = EventManager.IsClickedUIControl(out valid));
        // Outside any click no control is under the pointer, yet the check still reports valid.
        Assert.False(EventManager.IsClickedUIControl(out valid));
        Assert.True(valid);
        Driver.Click("MainUI/GoldBtn");
        Assert.True(over);
    }
}
