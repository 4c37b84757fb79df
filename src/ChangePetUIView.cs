/*
 * Lets the player place a chosen monster into one of three team slots. SetUI stores the monster,
 * which Start needs, so it must run first. If the monster is already on the team, tapping another
 * slot swaps the two positions; otherwise it replaces that slot. The new team goes to the server
 * and into the local player before this view and the pet view close. The other slots wobble in an
 * endless DOTween loop tied to this object and killed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;
using DG.Tweening;
public class ChangePetUIView : BaseUI
{
    public Button ExitBtn;
    public PetBagCell[] Team;
    public PetBagCell ChangePet;
    private Beltera.Monster ChangeMonster;

    /// <summary>
    /// changeOrder marks that the chosen monster is already on the team; changeOrderIndex and
    /// changeOrderID keep its slot and id, and stay -1 otherwise.
    /// </summary>
    private bool changeOrder;
    private int changeOrderIndex = -1;
    private int changeOrderID = -1;

    void Start()
    {
        Beltera.GameManger gm = Singleton<Beltera.GameManger>.Instance;
        Beltera.Player player = gm.ThePlayer;
        // A team id of -1 marks an empty slot and is shown as no pet.
        Beltera.Monster mon1 = player.mon1 == -1 ? null : gm.UserMonsters[player.mon1];
        Beltera.Monster mon2 = player.mon2 == -1 ? null : gm.UserMonsters[player.mon2];
        Beltera.Monster mon3 = player.mon3 == -1 ? null : gm.UserMonsters[player.mon3];

        Team[0].SetPet(mon1);
        Team[1].SetPet(mon2);
        Team[2].SetPet(mon3);

        Team[0].ClickBtn.onClick.AddListener(() =>
        {
            DOChange(0);
        });
        Team[1].ClickBtn.onClick.AddListener(() =>
        {
            DOChange(1);
        });
        Team[2].ClickBtn.onClick.AddListener(() =>
        {
            DOChange(2);
        });
        ChangePet.SetPet(ChangeMonster);
        ExitBtn.onClick.AddListener(() =>
        {
            UIManager.Instance.CloseUI(GetUIType());
        });

        int mon1ID = player.mon1;
        int mon2ID = player.mon2;
        int mon3ID = player.mon3;

        if (player.IsInBattleTeam(ChangeMonster.id))
        {
            changeOrder = true;
            // If the id matches neither of the first two slots, the third is assumed.
            changeOrderIndex = mon1ID == ChangeMonster.id ? 0 : (mon2ID == ChangeMonster.id ? 1 : 2);
            changeOrderID = changeOrderIndex == 0 ? mon1ID : (changeOrderIndex == 1 ? mon2ID : mon3ID);
        }


        DoShake();
    }
    void DoShake()
    {
        for (int i = 0; i < 3; ++i)
        {
            // The slot holding the chosen monster is the only one left still.
            if (Team[i].GetPetID() == ChangeMonster.id)
                continue;
            DOTween.Sequence().Append(Team[i].PetImg.transform.DORotate(new Vector3(0f, 0f, -8f), 0.3f, RotateMode.LocalAxisAdd)).Append(
             Team[i].PetImg.transform.DORotate(new Vector3(0f, 0f, 8f), 0.3f, RotateMode.LocalAxisAdd)).Append(
             Team[i].PetImg.transform.DORotate(new Vector3(0f, 0f, 15f), 0.3f, RotateMode.LocalAxisAdd)).Append(
             Team[i].PetImg.transform.DORotate(new Vector3(0f, 0f, -15f), 0.3f, RotateMode.LocalAxisAdd)).SetLoops(-1).SetTarget(this);
        }
    }

    public override EnumUIType GetUIType()
    {
        return EnumUIType.ChangePetUI;
    }

    protected override void SetUI(params object[] uiParams)
    {
        if (uiParams.Length == 0)
        {
            Debug.LogError("Bad Parameter !");
        }
        // Only the first parameter is read; it is the monster being placed.
        ChangeMonster = uiParams[0] as Beltera.Monster;
        if (ChangeMonster == null)
        {
            Debug.LogError("Bad Parameter !");
        }
        base.SetUI(uiParams);
    }

    public void DOChange(int index)
    {
        // Tapping the slot that already holds the chosen monster does nothing.
        if (Team[index].GetPetID() == changeOrderID)
            return;

        int[] teamIds = new int[3];
        for (int i = 0; i < teamIds.Length; ++i)
            teamIds[i] = Team[i].GetPetID();

        // Example: team 7, 9, 12 with 12 chosen and slot 0 tapped becomes 12, 9, 7; with 20 chosen
        // (not on the team) and slot 1 tapped it becomes 7, 20, 12.
        if (changeOrder)
        {
            int original_index = changeOrderIndex;
            int change_index = index;
            int tmpID = teamIds[original_index];
            teamIds[original_index] = teamIds[change_index];
            teamIds[change_index] = tmpID;
        }
        else
        {
            teamIds[index] = ChangeMonster.id;
        }

        // Sends the new order to the server and writes it into the local player at once.
        Singleton<Beltera.NetManager>.Instance.ChangeMonsters(teamIds[0], teamIds[1], teamIds[2]);
        Beltera.Player player = Singleton<Beltera.GameManger>.Instance.ThePlayer;
        player.mon1 = teamIds[0];
        player.mon2 = teamIds[1];
        player.mon3 = teamIds[2];
        UIManager.Instance.CloseUI(GetUIType());
        UIManager.Instance.CloseUI(EnumUIType.PetUI);
        UIManager.Instance.UpdateUserInfo = true;
    }
    void OnDestroy()
    {
        // Kills every wobble tween tagged with this object by SetTarget, ending the infinite
        // loops.
        DOTween.Kill(this);
    }
}
