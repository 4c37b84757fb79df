/*
 * Checks that every monster, box and NPC listed in GM has a scene object and that together they
 * cover nine distinct tiles from tileCoordinates(17). A tap on any of them works within about 50
 * units and is refused past that. Uncaught creatures leave after their time runs out, while the
 * one being caught stays.
 */
using System.Linq;
using EngineStub;
using UnityEngine;
using XHFrameWork;
using Xunit;

public class MapTests : PlayTest
{
    public MapTests(ServerFixture server) : base(server) { }

    [Fact]
    public void TilesAroundTheAvatarAreFilledAndTapsReachFiftyMetres()
    {
        StartGame();
        GameObject[] placed = GM.MapMonsters.Keys.Select(i => "Monster_" + i).Concat(GM.MapBoxes.Keys.Select(i => "Box_" + i))
            .Concat(GM.MapNpcs.Keys.Select(i => "NPC_" + i)).Select(Find).ToArray();
        Assert.All(placed, Assert.NotNull);
        // Nine distinct tiles means the placed objects fill a three-by-three block.
        Assert.Equal(9, placed.Select(g => Coordinates.convertVectorToCoordinates(g.transform.position).tileCoordinates(17)).Distinct().Count());
        Assert.Contains(Enumerable.Range(1, 200), i => Find("Ad_" + i) != null);

        foreach ((string prefix, EnumUIType screen, string back) in new[] {
            ("Monster", EnumUIType.CaughtPetUI, "CaughtPetUI/DoCaught/UIPanel/BackBtn"),
            ("Box", EnumUIType.TreasureHunterUI, "TreasureHunterUI/UIPanel/BackBtn"),
            ("NPC", EnumUIType.FightUI, null) })
        {
            string name = WalkTo(prefix);
            Vector3 pos = Find(name).transform.position;
            Driver.Wait(2); // the last label is gone
            // 55 units north gives "Too Far" and 45 units opens the screen, which brackets the
            // reach at about 50.
            StandAt(pos + new Vector3(0, 0, 55), 0.5f);
            Driver.Tap(name);
            Assert.Equal("Too Far", Label("LabelWarning"));
            Assert.Equal(EnumUIType.MainUI, Current);
            StandAt(pos + new Vector3(0, 0, 45), 0.5f);
            Driver.Tap(name);
            Driver.Frames(1);
            Assert.Equal(screen, Current);
            if (back != null)
                Driver.Click(back);
        }
    }

    [Fact]
    public void CreaturesLeaveAfter180SecondsUnlessBeingCaught()
    {
        StartGame();
        string caught = WalkTo("Monster");
        Driver.Tap(caught);
        string[] others = GM.MapMonsters.Keys.Select(i => "Monster_" + i).Where(n => n != caught).ToArray();
        // At 165 seconds every creature is still there and at 185 seconds all but the one being
        // caught are gone, so their lifetime falls between the two.
        Driver.Wait(165);
        Assert.All(others, n => Assert.NotNull(Find(n)));
        Driver.Wait(20);
        Assert.All(others, n => Assert.Null(Find(n)));
        Assert.NotNull(Find(caught));
        Assert.Equal(EnumUIType.CaughtPetUI, Current);
    }
}
