/*
 * Checks the map items by driving the game with Driver clicks, taps, drags and simulated waits.
 * The lure adds creatures beside the avatar, and once no lures are left it opens the shop instead.
 * The boots switch the avatar from device location to joystick walking for a timed spell. The
 * avatar's facing follows the heading, and its walk and idle animations follow the joystick.
 */
using System.Linq;
using Beltera;
using EngineStub;
using UnityEngine;
using XHFrameWork;
using Xunit;

/// <summary>The lure, the boots and the avatar.</summary>
public class MapItemTests : GameTest
{
    public MapItemTests(ServerFixture server) : base(server) { }

    [Fact]
    public void LureDrawsCreaturesNearTheAvatarAndNoLureOpensTheShop()
    {
        StartGame();
        // The keys are taken before the lure so that the Except below keeps only the entries the
        // lure added.
        int[] before = GM.MapMonsters.Keys.ToArray();
        Driver.Click("MainUI/BlureBtn");
        Driver.Wait(0.5f);
        // The label counts down from the 3 a new game shows, so it reads 2 after one use.
        Assert.Equal("2", Label("MainUI/BlureBtn/Text"));
        Assert.Equal("Beltera will be here soon.", Label("LabelWarning"));
        int[] lured = GM.MapMonsters.Keys.Except(before).ToArray();
        // The lure adds two or three new entries, not a fixed count.
        Assert.InRange(lured.Length, 2, 3);
        // A lured creature stands close enough to be caught.
        Driver.Tap("Monster_" + lured[0]);
        Assert.Equal(EnumUIType.CaughtPetUI, UIManager.Instance.CurrentUI);
        UIManager.Instance.CloseUI(EnumUIType.CaughtPetUI);

        // These two clicks use up the remaining lures, going from 2 to 0, so the click after them
        // finds none and opens the shop.
        Driver.Click("MainUI/BlureBtn");
        Driver.Click("MainUI/BlureBtn");
        Driver.Wait(0.5f);
        Assert.Equal(0, ThePlayer.bait);
        Driver.Click("MainUI/BlureBtn");
        Assert.Equal(EnumUIType.ShopUI, UIManager.Instance.CurrentUI);
    }

    [Fact]
    public void BootsWalkByJoystickForThreeMinutesThenGoBack()
    {
        StartGame();
        Transform avatar = Find("Avatar").transform;
        // The start position is kept so that later checks can measure movement against it.
        Vector3 home = avatar.position;
        Driver.Click("MainUI/BootBtn");
        // The countdown reads mm:ss just under three minutes and has ticked down once after 1.5
        // seconds.
        Assert.Equal("02:59", Label("MainUI/BootBtn/Label"));
        Driver.Wait(1.5f);
        Assert.Equal("02:58", Label("MainUI/BootBtn/Label"));
        Assert.Equal(GameState.Walking, GM.State);
        // One of the two starting pairs is spent when the boots are switched on, not when the
        // spell ends.
        Assert.Equal(1, ThePlayer.shoes);
        Assert.True(Shown("MainUI/JoyStick/Stick"));

        // The joystick walks east; the device location no longer moves the avatar.
        Driver.Drag("MainUI/JoyStick/Stick", 100, 0);
        // A location update during joystick walking must not move the avatar, so x grows only from
        // the eastward drag and z stays at home within two decimals.
        Driver.Location(48.857, 2.353);
        Assert.True(avatar.position.x > home.x + 0.2f);
        Assert.Equal(home.z, avatar.position.z, 2);

        // After the 180-second spell, the label shows the pairs left and the state is Normal
        // again. The avatar also jumps to within one unit of the last reported location.
        Driver.Wait(180);
        Assert.Equal("1", Label("MainUI/BootBtn/Label"));
        Assert.Equal(GameState.Normal, GM.State);
        Assert.False(Shown("MainUI/JoyStick/Stick"));
        Assert.True(Vector3.Distance(new Coordinates(48.857, 2.353).convertCoordinateToVector(), avatar.position) < 1);

        // The second pair runs out; then the shop opens and the toggle stays off.
        Driver.Click("MainUI/BootBtn");
        // Waiting 181 seconds runs out the second pair and leaves 0.
        Driver.Wait(181);
        Assert.Equal("0", Label("MainUI/BootBtn/Label"));
        Driver.Click("MainUI/BootBtn");
        Assert.Equal(EnumUIType.ShopUI, UIManager.Instance.CurrentUI);
        // With no pairs left, the click opens the shop and the toggle must not stay on.
        Assert.False(Find("MainUI/BootBtn").GetComponent<UnityEngine.UI.Toggle>().isOn);
    }

    [Fact]
    public void AvatarFacesTheHeadingAndWalksAndIdlesWithTheJoystick()
    {
        StartGame();
        Transform avatar = Find("Avatar").transform;
        // A heading of 90 degrees should turn the avatar's forward vector along +x.
        Driver.Heading(90);
        AssertFacesEast(avatar);

        Animator anim = Find("Avatar/MalePrefab").GetComponent<Animator>();
        string walking = null;
        Driver.Click("MainUI/BootBtn");
        // The listener samples the animator while the stick is dragged and records "True,2",
        // meaning the walk state at speed 2.
        Find("MainUI/JoyStick/Stick").GetComponent<FixedJoyStickHandler>().controlling
            .AddListener(d => walking = anim.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.walk") + "," + anim.speed);
        Driver.Drag("MainUI/JoyStick/Stick", 0, 100);
        Assert.Equal("True,2", walking);
        // Once the drag ends, the animator is back to idle at speed 1. The northward drag has not
        // changed the facing set by the heading.
        Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.idle"));
        Assert.Equal(1, anim.speed);
        AssertFacesEast(avatar);
    }

    static void AssertFacesEast(Transform avatar)
    {
        // Three decimals allow for rounding in the rotation.
        Assert.Equal(1, avatar.forward.x, 3);
        Assert.Equal(0, avatar.forward.z, 3);
    }
}
