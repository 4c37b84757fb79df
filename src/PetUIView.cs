/*
 * Shows one monster's details and offers level-up, release and team change. The monster arrives
 * through SetUI as the single parameter and is kept in CurMonster. Start wires the buttons, then
 * Init spawns a rotatable 3D model, picks element artwork and fills the labels. SetPetExp derives
 * the experience-book cost of the next level from GameManger.Instance.MonsterLevelInfo for the
 * monster's rarity. That cost is stored in NextLevelNeedExp, which UpgradePet checks. Release goes
 * through a confirm box before DoAbandonPet removes the monster locally and on the server.
 */
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;
using Beltera;

public class PetUIView : BaseUI
{
    public Text ExpBooksLabel;
    public Text CharaValue;
    public Text HeightValue;
    public Text WeightValue;
    public Text PetName;
    public Text PetLevel;
    public Text PetCP;
    public Text Hp;
    public Text Attack;
    public Text skill;
    public Text UpgradePetNeedsExp;

    public Button AddExpBooksBtn;
    public Button UpgradePetBtn;

    public Image PetTitle;
    public Image PetMainBg;
    public Image PetKindLogo;

    public Button SetFreeBtn;

    /// <summary>
    /// Element family derived from the monster's mid range in GetPetKind; None marks ids of 300 and
    /// above.
    /// </summary>
    public enum PetKindEnum
    {
        None = -1,
        Fire = 0,
        Grass = 1,
        Water = 2,
    }

    /// <summary>
    /// Set only by SetUI; Init logs and returns while it is still null.
    /// </summary>
    Monster CurMonster;
    Transform PetGo;

    int CurLevelNeedExp;    //当前级别
    int NextLevelNeedExp;   //下2级别的经验

    void Start()
    {
        //关闭按钮
        Button closeBtn = transform.Find("ExitBtn").GetComponent<Button>();
        closeBtn.onClick.AddListener(OpenMainUI);

        PetGo = transform.Find("PetGo");
        //交换精灵
        Button changeBtn = transform.Find("FightBtn").GetComponent<Button>();
        changeBtn.onClick.AddListener(DoChangePetTeam);

        AddExpBooksBtn.onClick.AddListener(() =>
        {
            UIManager.Instance.OpenUI(EnumUIType.ShopUI);
        });

        UpgradePetBtn.onClick.AddListener(UpgradePet);

        SetFreeBtn.onClick.AddListener(AbandonPet);

        Init();

        SetPetExp();
    }

    void AbandonPet()
    {
        // Team members cannot be released; the blue warning has no callbacks.
        if(GameManger.Instance.ThePlayer.IsInBattleTeam(CurMonster.id))
        {
            WarningWindowManager.Instance.ShowMesasgeBox(new WarningMessage(WarningMessage.MessageEnumType.BlueWarning, "Warning", "Beltera's in the battle team.", string.Empty, string.Empty), null, null);
            return;
        }

        int books = CountSetFreeBooksGet();

        string message = "Set it free. And you will get <color=#FFFFFFFF>" + books.ToString() + "</color> exp books";
        // DoAbandonPet is the confirm callback, so nothing is removed until the player agrees.
        WarningWindowManager.Instance.ShowMesasgeBox(new WarningMessage(WarningMessage.MessageEnumType.YesOrNoWarning, "Warning", message, string.Empty, string.Empty), DoAbandonPet, null);
    }

    void DoAbandonPet()
    {
        // The monster is removed from the local table before the server call, so the UI reflects
        // the release at once.
        GameManger.Instance.UserMonsters.Remove(CurMonster.id);
        NetManager.Instance.MonsterSetFree(CurMonster.id);
        // Raising this flag asks UIManager to refresh the views showing user data, such as the bag
        // list.
        UIManager.Instance.UpdateUserInfo = true;

        //刷新精灵列表
        UIManager.Instance.CloseUI(EnumUIType.PetUI);
    }

    /// <summary>
    /// The reward is half the book total of the last finished level plus a rarity bonus. For
    /// example, rarity 2 at level 3 with levelInfos[2] = 400 gives 400 * 0.5 + 10 = 210.
    /// </summary>
    int CountSetFreeBooksGet()
    {
        int levelIndex = CurMonster.level;
        if (CurMonster.rarity == 0)
        {
            Debug.Log("Error!!!");
            return 0;
        }

        int addval = 0;
        // Bonus by rarity is 1 → 5, 2 → 10, 3 → 20; any other nonzero rarity adds 0.
        switch (CurMonster.rarity)
        {
            case 1:
                addval = 5;
                break;
            case 2:
                addval = 10;
                break;
            case 3:
                addval = 20;
                break;
        }

        int[] levelInfos = GameManger.Instance.MonsterLevelInfo[CurMonster.rarity].ToArray();
        int currExp = 0;
        // A level-0 monster has finished no level, so only the rarity bonus is paid.
        if (levelIndex == 0)
        {
            return addval;
        }
        else if (levelIndex == 1)
        {
            // Level 1 uses the first table entry, the same entry the general branch would use with
            // levelIndex - 1 = 0.
            return (int)(levelInfos[0] * 0.5f + addval);
        }
        else
        {
            currExp = levelInfos[levelIndex - 1];
            return (int)(currExp * 0.5f + addval);
        }
    }

    void DoChangePetTeam()
    {
        UIManager.Instance.OpenUI(EnumUIType.ChangePetUI, CurMonster);
    }

    PetKindEnum GetPetKind(int id)
    {
        PetKindEnum kind = PetKindEnum.None;
        // Ranges of mid: below 100 is Fire, 100 to 199 Grass, 200 to 299 Water, and anything
        // higher stays None.
        if (id < 100)
        {
            kind = PetKindEnum.Fire;
        }
        else if (id < 200)
        {
            kind = PetKindEnum.Grass;
        }
        else if (id < 300)
        {
            kind = PetKindEnum.Water;
        }

        return kind;
    }

    void Init()
    {
        if (CurMonster == null)
        {
            Debug.Log("CurMonster is null !!!");
            return;
        }

        // The model is loaded by the monster's mid, the same value GetPetKind uses for its
        // element.
        GameObject objOrigin = GameManger.Instance.LoadPrefab(MapObjectType.Monster, CurMonster.mid);
        GameObject obj = GameObject.Instantiate(objOrigin);
        obj.transform.SetParent(PetGo);
        obj.transform.localPosition = new Vector3(0, 75, -500);
        obj.transform.localScale *= 5.5f;
        obj.transform.localEulerAngles = new Vector3(0, 215, 0);

        // DragRotateObject is added here so the spawned model can be turned in the UI.
        obj.AddComponent<DragRotateObject>();

        PetKindEnum kind = GetPetKind(CurMonster.mid);
        // The model is moved to the UI layer so it renders with the panel.
        UtilLayerTags.SetLayer(obj.transform, "UI");

        switch (kind)
        {
            case PetKindEnum.Fire:
                PetMainBg.sprite = Resources.Load<Sprite>("UIImage/20_2");
                PetTitle.sprite = Resources.Load<Sprite>("UIImage/18_2");
                PetKindLogo.sprite = Resources.Load<Sprite>("UIImage/23_2");
                break;
            // Grass keeps the prefab's default artwork, so no sprites are loaded.
            case PetKindEnum.Grass:
                break;
            case PetKindEnum.Water:
                PetMainBg.sprite = Resources.Load<Sprite>("UIImage/20_3");
                PetTitle.sprite = Resources.Load<Sprite>("UIImage/18_3");
                PetKindLogo.sprite = Resources.Load<Sprite>("UIImage/23_3");
                break;
        }

        UpdateLabels();
    }

    void UpdateLabels()
    {
        CharaValue.text = UIManager.Instance.GetPetCharacter(CurMonster.ch);

        ExpBooksLabel.text = GameManger.Instance.ThePlayer.expbooks.ToString();

        HeightValue.text = CurMonster.height.ToString("F2") + "m";
        WeightValue.text = CurMonster.weight.ToString("F1") + "kg";

        PetName.text = CurMonster.name;
        PetLevel.text = UIManager.GetPetLevelColor(CurMonster.rarity, CurMonster.level);
        // The combat power shown is truncated to an int, the same figure the bag list sorts by.
        PetCP.text = ((int)CountinUtil.GetPetCP(CurMonster)).ToString();

        Hp.text = ((int)CurMonster.life).ToString();

        Attack.text = ((int)CurMonster.attack).ToString();
        skill.text = ((int)CurMonster.skill_hurt).ToString() + "(" + CurMonster.skill_times.ToString() + ")";

        // Labels and upgrade cost are refreshed together so NextLevelNeedExp follows the current
        // level.
        SetPetExp();
    }

    void UpgradePet()
    {
        // A monster can never be raised above the player's own level.
        if (CurMonster.level + 1 > GameManger.Instance.ThePlayer.level)
        {
            return;
        }

        // A zero cost means the level table is exhausted; see SetPetExp.
        if (NextLevelNeedExp == 0)
            return;

        // Upgrade needs enough experience books for NextLevelNeedExp; otherwise the shop opens
        // instead.
        if (NextLevelNeedExp <= GameManger.Instance.ThePlayer.expbooks)
        {
            // The level rises locally first and the cost is recomputed for the next step before
            // the server is told.
            CurMonster.level++;
            SetPetExp();
            NetManager.Instance.MonsterLevelup(CurMonster.id);
            
        }
        else
        {
            UIManager.Instance.OpenUI(EnumUIType.ShopUI);
        }
    }

    /// <summary>
    /// The cost of the next level is the table entry for the next level minus the entry for the
    /// current one. For example, level 2 with levelInfos = [100, 250, 450] costs 450 - 250 = 200.
    /// Rarity 0 has no table, so nothing is set.
    /// </summary>
    void SetPetExp()
    {
        int levelIndex = CurMonster.level;
        if (CurMonster.rarity == 0)
        {
            Debug.Log("Error!!!");
            return;
        }

        int[] levelInfos = GameManger.Instance.MonsterLevelInfo[CurMonster.rarity].ToArray();
        int nextLevelExp,currExp=0;
        if (levelIndex == 0)
        {
            // At level 0 the full first entry is needed, because no level has been finished.
            nextLevelExp=levelInfos[0];
        }
        else
        {
            currExp = levelInfos[levelIndex - 1];
            // At the last table level the last entry is used for the next level, so the difference
            // becomes 0 and UpgradePet stops.
            if (levelIndex >= levelInfos.Length)
            {
                nextLevelExp = levelInfos[levelInfos.Length - 1];
            }
            else
            {
                nextLevelExp = levelInfos[levelIndex];
            }
        }

        int val= nextLevelExp - currExp;

        NextLevelNeedExp = val;
        UpgradePetNeedsExp.text = val.ToString();

    }

    public override EnumUIType GetUIType()
    {
        return EnumUIType.PetUI;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OpenMainUI()
    {
        UIManager.Instance.CloseUI(GetUIType());
    }

    protected override void SetUI(params object[] uiParams)
    {
        // Exactly one parameter, the Monster, is required; otherwise CurMonster keeps its previous
        // value.
        if(uiParams.Length != 1)
        {
            Debug.LogError("Need Monster as param !!!");
            return;
        }

        // "as" yields null for a non-Monster argument, which is rejected here.
        Monster mon = uiParams[0] as Monster;
        if(mon == null)
        {
            Debug.LogError("Bad Parameters!");
            return;
        }

        CurMonster = mon;
    }

    #region implemented abstract members of BaseUI

    public override void UpdateUserDataLabels()
    {
        base.UpdateUserDataLabels();
        // Re-reads all labels so book and level counts follow changes from other screens.
        UpdateLabels();
    }

    #endregion


}
