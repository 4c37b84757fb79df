using System.Linq;
using Beltera;
using EngineStub;
using UnityEngine;
using XHFrameWork;
using Xunit;

public class PetTests : GameTest
{
    public PetTests(ServerFixture server) : base(server) { }

    /// <summary>Walks to common creatures and throws balls until COUNT more pets are held.</summary>
    protected static void CatchPets(int count)
    {
        int goal = GM.UserMonsters.Count + count;
        for (int tries = 0; tries < 20 && GM.UserMonsters.Count < goal; tries++)
        {
            Vector3 avatar = Find("Avatar").transform.position;
            GameObject go = GM.MapMonsters.Values.Where(m => m.rarity == 1).Select(m => Find("Monster_" + m.id)).Where(g => g != null)
                .OrderBy(g => Vector3.Distance(g.transform.position, avatar)).FirstOrDefault();
            // Creatures leave after 180 s: two tiles east there are new ones.
            StandAt(go == null ? avatar + new Vector3(400, 0, 0) : go.transform.position);
            if (go == null)
                continue;
            Driver.Tap(go.name);
            Driver.Wait(1);
            // Candy raises the odds, which are low once the team is full.
            for (int i = 0; i < 3 && ThePlayer.IsTeamFull(); i++)
            {
                Driver.Click("CaughtPetUI/DoCaught/UIPanel/FeedBtn");
                Driver.Wait(2.1f);
            }
            // A throw ends when the panel comes back (missed), the pet is caught or it ran away.
            for (int i = 0; i < 10 && Shown("CaughtPetUI/DoCaught/UIPanel"); i++)
            {
                Driver.Drag("CaughtPetUI/DoCaught/Ball", 0, 400);
                for (int t = 0; t < 20 && Find("CaughtPetUI") != null && !Shown("CaughtPetUI/DoCaught/UIPanel") && !Shown("CaughtPetUI/Success"); t++)
                    Driver.Wait(0.5f);
            }
            if (Shown("CaughtPetUI/Success/OkBtn"))
                Driver.Click("CaughtPetUI/Success/OkBtn");
            Driver.Wait(0.5f);
        }
        Assert.Equal(goal, GM.UserMonsters.Count);
    }

    protected static void OpenBag()
    {
        Driver.Click("MainUI/BallBtn");
        Driver.Wait(0.2f);
        Driver.Click("BallUI/BallBtn");
        Driver.Wait(0.2f);
    }

    /// <summary>Opens a bag cell's pet screen, then its change-team screen.</summary>
    protected static void OpenChangeTeam(string cell)
    {
        Driver.Click("PetBagUI/" + cell);
        Driver.Wait(0.2f);
        Driver.Click("PetUI/FightBtn");
        Driver.Wait(0.2f);
    }

    // The starter (life 100, attack 20, skill 35 once) has CP sqrt(100 * 55 / 2) = 52.4.
    [Fact]
    public void BagShowsTheTeamAndTheOthersByCpAndOpensAPet()
    {
        StartGame();
        int starter = ThePlayer.mon1;
        CatchPets(4);
        OpenBag();
        Assert.Equal("CP 52", Label("PetBagUI/Team/" + starter + "/CP"));
        foreach (int id in new[] { ThePlayer.mon1, ThePlayer.mon2, ThePlayer.mon3 })
            Assert.Equal(GM.UserMonsters[id].name, Label("PetBagUI/Team/" + id + "/Name"));
        Transform list = Find("PetBagUI/Scroll/Content").transform;
        Assert.Equal(2, list.childCount);
        Assert.True(list.GetChild(0).GetComponent<PetBagCell>().PetCP >= list.GetChild(1).GetComponent<PetBagCell>().PetCP);
        Assert.False(ThePlayer.IsInBattleTeam(int.Parse(list.GetChild(0).name)));

        Driver.Click("PetBagUI/Scroll/Content/" + list.GetChild(1).name);
        Driver.Wait(0.2f);
        Assert.Equal(EnumUIType.PetUI, UIManager.Instance.CurrentUI);
        Assert.Equal(GM.UserMonsters[int.Parse(list.GetChild(1).name)].name, Label("PetUI/Name"));
    }

    // Level-up cost: the next cumulative book threshold less the current one (rarity 1: 0, 10, 30);
    // set free: the books the message names are the books received; team members are refused.
    [Fact]
    public void PetScreenLevelsUpWithBooksAndSetsFreeOnlyOutsideTheTeam()
    {
        StartGame();
        int starter = ThePlayer.mon1;
        CatchPets(3);
        OpenBag();
        Driver.Click("PetBagUI/Team/" + starter);
        Driver.Wait(0.2f);
        Assert.Equal("Emberkit", Label("PetUI/Name"));
        Assert.Equal("100", Label("PetUI/Hp"));
        Assert.Equal("35(1)", Label("PetUI/Skill"));
        Assert.Equal("10", Label("PetUI/UpgradeBtn/Text"));
        int books = ThePlayer.expbooks;
        Driver.Click("PetUI/UpgradeBtn");
        Driver.Wait(0.5f);
        Assert.Equal(books - 10, ThePlayer.expbooks);
        Assert.Equal(2, GM.UserMonsters[starter].level);
        Assert.Equal("20", Label("PetUI/UpgradeBtn/Text"));
        Assert.Equal((books - 10).ToString(), Label("PetUI/ExpBooks"));

        Driver.Click("PetUI/SetFreeBtn");
        Driver.Wait(0.2f);
        Assert.Equal("Beltera's in the battle team.", Label("WarningContainer/BlueWarning/Message"));
        Driver.Click("WarningContainer/BlueWarning/OkButton");
        Driver.Click("PetUI/ExitBtn");
        Driver.Wait(0.2f);
        Assert.True(GM.UserMonsters.ContainsKey(starter));

        string pet = Find("PetBagUI/Scroll/Content").transform.GetChild(0).name;
        Driver.Click("PetBagUI/Scroll/Content/" + pet);
        Driver.Wait(0.2f);
        Driver.Click("PetUI/SetFreeBtn");
        Driver.Wait(0.2f);
        string message = Label("WarningContainer/YesOrNoWarning/Message");
        books = ThePlayer.expbooks;
        Driver.Click("WarningContainer/YesOrNoWarning/OkButton");
        Driver.Wait(0.5f);
        Assert.Contains(">" + (ThePlayer.expbooks - books) + "</color> exp books", message);
        Assert.False(GM.UserMonsters.ContainsKey(int.Parse(pet)));
        Assert.Null(Find("PetBagUI/Scroll/Content/" + pet));
    }

    // From a team member the clicked slot swaps places with it; from another pet it takes the slot.
    [Fact]
    public void ChangeTeamSwapsWithinTheTeamOrReplacesASlot()
    {
        StartGame();
        CatchPets(3);
        int a = ThePlayer.mon1, b = ThePlayer.mon2, c = ThePlayer.mon3;
        OpenBag();
        OpenChangeTeam("Team/" + b);
        Assert.Equal(GM.UserMonsters[b].name, Label("ChangePetUI/ChangePet/Name"));
        Driver.Click("ChangePetUI/Team/1");
        Driver.Wait(0.5f);
        Assert.Equal(new[] { b, a, c }, new[] { ThePlayer.mon1, ThePlayer.mon2, ThePlayer.mon3 });
        Assert.Equal(EnumUIType.PetBagUI, UIManager.Instance.CurrentUI);

        string pet = Find("PetBagUI/Scroll/Content").transform.GetChild(0).name;
        OpenChangeTeam("Scroll/Content/" + pet);
        Driver.Click("ChangePetUI/Team/3");
        Driver.Wait(0.5f);
        Assert.Equal(new[] { b, a, int.Parse(pet) }, new[] { ThePlayer.mon1, ThePlayer.mon2, ThePlayer.mon3 });
        Assert.NotNull(Find("PetBagUI/Team/" + pet));
        Assert.NotNull(Find("PetBagUI/Scroll/Content/" + c));
    }

    // The change screen shakes the other slots in place and, closed, stops no other screen's
    // tweens; a slot empty when the bag opened answers clicks once a pet moves into it.
    [Fact]
    public void ChangeTeamShakesInPlaceAndFillsAnEmptySlotThatOpensItsPet()
    {
        StartGame();
        int starter = ThePlayer.mon1;
        CatchPets(1);
        int pet = ThePlayer.mon2;
        OpenBag();
        OpenChangeTeam("Team/" + pet);
        // A round turns the other pets to -8 degrees, back, to 15 and back.
        float most = 0;
        for (int i = 0; i < 65; i++, Driver.Frames(1))
        {
            float z = Find("ChangePetUI/Team/1/Img").transform.localEulerAngles.z;
            most = Mathf.Max(most, z > 180 ? z - 360 : z);
        }
        Assert.InRange(most, 14f, 15.5f);

        Transform gift = Find("MainUI/GetRewardBtn").transform; // pulses: the first gift is due
        Driver.Click("ChangePetUI/Team/3");
        Driver.Wait(0.5f);
        Assert.Equal(new[] { starter, -1, pet }, new[] { ThePlayer.mon1, ThePlayer.mon2, ThePlayer.mon3 });
        Vector3 scale = gift.localScale;
        Driver.Wait(0.25f);
        Assert.NotEqual(scale, gift.localScale);
        // The starter takes the emptied second slot, so only the third bears the pet's name.
        OpenChangeTeam("Team/" + starter);
        Driver.Click("ChangePetUI/Team/2");
        Driver.Wait(0.5f);
        Assert.Equal(new[] { -1, starter, pet }, new[] { ThePlayer.mon1, ThePlayer.mon2, ThePlayer.mon3 });
        Driver.Click("PetBagUI/Team/" + pet);
        Driver.Wait(0.2f);
        Assert.Equal(EnumUIType.PetUI, UIManager.Instance.CurrentUI);
    }
}
