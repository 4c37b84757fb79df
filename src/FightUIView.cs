/*
 * Runs one fight screen against a map NPC, an NPC sent by the server, or a task level. SetUI picks
 * the mode from its parameter count. A map NPC builds both pet rows at once; the other modes start
 * a countdown and build the rows when GameManger raises the NPC or task-fight event with a valid
 * value. The fight button sends one request to NetManager. The result event starts the
 * FightDuration coroutine, which plays each turn with the front pets, and ShowResults then shows
 * the rewards and the player model. OnDestroy removes the NPC that was used and unsubscribes the
 * three events added in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Beltera;
using XHFrameWork;
using UnityEngine.UI;

public class FightUIView : XHFrameWork.BaseUI
{
    // Unity
    public SearchCountDown Countdown;   // Like 3-2-1

    public GameObject MainPanel;

    public HorizontalLayoutGroup PlayerPetsLayout;
    public HorizontalLayoutGroup EnemyPetsLayout;

    public Text PlayerLevelLabel;
    public Text EnemyLevelLabel;

    public Text Playercups;
    public Text Enemycups;

    public Text PlayerName;
    public Text EnemyName;

    public Image EnemyCupImg;

    public Button SurrenderBtn;
    public Button ExplainBtn;
    public Button FightBtn;

    public GameObject ResultPanel;
    public Text ResultTitle;
    public Text ResultInfo;
    public Text ExpRewardsLabel;
    public Text GoldCupsRewardsLabel;
    public Text ExpBookRewardsLabel;
    public Button QuitBtn;

    public Transform PlayerModelParentTrans;

    public GameObject NormalRewardsGo;
    public GameObject TaskRewardsGo;

    public GameObject TaskWin;
    public GameObject TaskLose;

    public Text TaskCoin;
    public Text TaskBall;
    public Text TaskCandy;

    public Text TaskTips;

    public GameObject Tips;
    public Button TipOk;

    /// <summary>
    /// Set by OnUserFightRecive and read by FightDuration and ShowResults.
    /// </summary>
    FightResult curResult;

    /// <summary>
    /// Captured in Start, so the player labels keep showing the values from before the fight even
    /// after Init redraws them.
    /// </summary>
    private int OriginPlayerLevel;

    private int OriginCups;

    /// <summary>
    /// Holds only the filled slots, in order; index 0 is the pet currently fighting and is removed
    /// when it dies.
    /// </summary>
    private List<PetICell> PlayerPets;
    private List<PetICell> enemyPets;

    /// <summary>
    /// HaveFighted blocks a second fight request once one is sent; canFight stays false until
    /// both pet rows exist.
    /// </summary>
    bool HaveFighted;
    bool canFight;

    /// <summary>
    /// MapNpc comes from a scene object passed to SetUI, and VirtualNpc comes from the NPC event;
    /// MapNpc takes priority wherever both could apply.
    /// </summary>
    Npc MapNpc;
    Npc VirtualNpc;
    /// <summary>
    /// Set only by the two-parameter form of SetUI; it switches the request, the enemy row, the
    /// rewards and the close behaviour.
    /// </summary>
    private bool isTaskFight = false;
    /// <summary>
    /// Shown as the enemy name and used as the key into TaskPrizes.
    /// </summary>
    private int challegeLevel = 0;
    /// <summary>
    /// False while FightDuration is playing; it blocks the fight and surrender buttons until the
    /// turns end.
    /// </summary>
    private bool isValidOperation = true;
    void Start()
    {
        OriginPlayerLevel = GameManger.Instance.ThePlayer.level;
        OriginCups = GameManger.Instance.ThePlayer.cups;
        SurrenderBtn.onClick.AddListener(ShowWarning);
        ExplainBtn.onClick.AddListener(()=>
            {
                Tips.SetActive(true);
            });
        FightBtn.onClick.AddListener(FightButtonHandler);
        QuitBtn.onClick.AddListener(CloseUI);
        GameManger.Instance.UserFightRecive += OnUserFightRecive;
        // Close
        TipOk.onClick.AddListener(()=>{
            Tips.SetActive(false);
        });

        GameManger.Instance.UserRequestNpcRecived += UserRequestNpcRecived;
        GameManger.Instance.UserRequestTaskFightRecived += UserRequestTaskFightRecived;
        SetPlayerInfo(OriginPlayerLevel, OriginCups, GameManger.Instance.ThePlayer.name);
    }

    /// <summary>
    /// A state of -1 is ignored; any other value builds both pet rows and allows the fight.
    /// </summary>
    void UserRequestTaskFightRecived(int state)
    {
        if (state != -1)
        {
            Init();
        }
    }

    void UserRequestNpcRecived(int npcId)
    {
        if (npcId != -1)
        {
            // The id indexes MapNpcs directly; OnDestroy removes this entry again.
            VirtualNpc = GameManger.Instance.MapNpcs[npcId];
            Init();
        }
    }
    // 发起战斗
    void FightButtonHandler()
    {
        // All three guards must pass, and HaveFighted is set before the request is sent, so
        // repeated clicks send at most one request.
        if (!isValidOperation)
        {
            return;
        }
        if (HaveFighted)
        {
            return;
        }
        if (!canFight)
        {
            return;
        }
        HaveFighted = true;
        if(isTaskFight)
        {
            // Requests the task after the player's current one, at player.task + 1.
            NetManager.Instance.FightTask(GameManger.Instance.ThePlayer.task + 1);
        } else {
            int npcId = MapNpc == null ? VirtualNpc.id : MapNpc.id;
            NetManager.Instance.FightNPC(npcId);
        }
    }

    IEnumerator FightDuration()
    {
        isValidOperation = false;
        // In each turn the player's front pet attacks first. A nonzero winner lets the enemy's
        // front pet hit back and kills the player's front pet; otherwise the enemy's front pet
        // dies. At 0.55 s per step, a turn takes 1.1 s or 2.2 s, so winners 0, 1, 0 play for 4.4
        // s. Each turn needs a pet at index 0 in both lists.
        foreach (FightTurn turn in this.curResult.turns)
        {
            PlayerPets[0].DoAttack();
            yield return new WaitForSeconds(0.55f);
            enemyPets[0].DoDamage();
            yield return new WaitForSeconds(0.55f);

            if (turn.winner != 0)
            {
                enemyPets[0].DoAttack();
                yield return new WaitForSeconds(0.55f);
                PlayerPets[0].DoDamage();
                yield return new WaitForSeconds(0.55f);
                PlayerPets[0].Die();
                PlayerPets.RemoveAt(0);
            }
            else
            {
                enemyPets[0].Die();
                enemyPets.RemoveAt(0);
            }
        }
        // Buttons are re-enabled before the results appear, so quitting and surrendering work on
        // the result panel.
        isValidOperation = true;
        ShowResults();
    }

    void ShowResults() {
        if (this.curResult.isWin)
        {
            DDOLSingleton<UIAudioManager>.Instance.PlayUISound(UIAudioManager.UIAudioType.FightSucc, 0.15f);
        }
        else
        {
            DDOLSingleton<UIAudioManager>.Instance.PlayUISound(UIAudioManager.UIAudioType.FightFail, 0.15f);
        }

        // The player model is loaded by its path from UtilPath, then dressed and layered like the
        // previews in the other views.
        string curPath = UtilPath.GetRolePath(GameManger.Instance.ThePlayer.model);
        GameObject rolePrefab = Resources.Load<GameObject>(curPath);
        GameObject playerModelGo = GameObject.Instantiate(rolePrefab);
        playerModelGo.transform.parent = PlayerModelParentTrans;
        playerModelGo.transform.localScale = new Vector3(20, 20, 20);
        playerModelGo.transform.localPosition = new Vector3(0, 0, -100);

        playerModelGo.GetComponent<CharecterChangeCloth>().SetCloth(GameManger.Instance.ThePlayer.model);
        UtilLayerTags.SetLayer(playerModelGo.transform, "UI");

        ResultPanel.SetActive(true);
        string title = curResult.isWin ? "Congratulations!" : "Sorry!";
        ResultTitle.text = title;
        ResultInfo.text = curResult.isWin ? "You Win!" : "You Lose!";
        if (isTaskFight)
        {
            this.NormalRewardsGo.SetActive(false);
            this.TaskRewardsGo.SetActive(true);
            TaskPrize prize;
            // If TaskPrizes has no entry for challegeLevel, neither the win nor the lose block is
            // switched.
            if (GameManger.Instance.TaskPrizes.TryGetValue(challegeLevel, out prize))
            {
                if (curResult.isWin)
                {
                    TaskWin.SetActive(true);
                    TaskLose.SetActive(false);

                    TaskCoin.text = "+" + prize.gold.ToString();
                    TaskBall.text = "+" + prize.balls.ToString();
                    TaskCandy.text = "+" + prize.candy.ToString();
                } else {
                    TaskWin.SetActive(false);
                    TaskLose.SetActive(true);
                }
            }
        } else {
            this.NormalRewardsGo.SetActive(true);
            this.TaskRewardsGo.SetActive(false);
            // Non-negative values get a leading "+" and negative ones keep their own sign, so 0
            // shows "+0" and -5 shows "-5".
            this.ExpRewardsLabel.text = curResult.prize_exp >= 0 ? "+" + curResult.prize_exp.ToString() : curResult.prize_exp.ToString();
            this.GoldCupsRewardsLabel.text = curResult.prize_cups >= 0 ? "+" + curResult.prize_cups.ToString() : curResult.prize_cups.ToString();
            this.ExpBookRewardsLabel.text = curResult.prize_expbooks >= 0 ? "+" + curResult.prize_expbooks.ToString() : curResult.prize_expbooks.ToString();
        }
        // 广告
        AdManager.Instance.ShowAdmobFight();
    }

    void OnDestroy()
    {
        // A map NPC is removed through RemoveMapObject, while a virtual NPC is only dropped from
        // the MapNpcs dictionary.
        if (MapNpc != null)
        {
            GameManger.Instance.RemoveMapObject(MapObjectType.Npc, MapNpc.id);
        }
        if (VirtualNpc != null)
        {
            GameManger.Instance.MapNpcs.Remove(VirtualNpc.id);
        }
        GameManger.Instance.UserFightRecive -= OnUserFightRecive;
        GameManger.Instance.UserRequestNpcRecived -= UserRequestNpcRecived;
        GameManger.Instance.UserRequestTaskFightRecived -= UserRequestTaskFightRecived;
    }

    void OnUserFightRecive(FightResult result)
    {
        // A null result is only logged; no fight is played.
        curResult = result;

        if (result == null)
        {
            UnityEngine.Debug.LogError("Error");
            return;
        }
        // Started by name, so the string must match the FightDuration method.
        this.StartCoroutine("FightDuration");
    }

    void ShowWarning()
    {
        if (!isValidOperation)
        {
            return;
        }
        // DoSurrender runs only if the player confirms; no callback is given for declining.
        WarningMessage mes = new WarningMessage(WarningMessage.MessageEnumType.YesOrNoWarning, "Alert", "Do you really want to leave the battle ?\nYou will lose several cups.", string.Empty, string.Empty);
        WarningWindowManager.Instance.ShowMesasgeBox(mes, DoSurrender, null);
    }

    /// <summary>
    /// The window closes first; task fights end there, and other fights also send a Flee for the
    /// NPC in use, preferring MapNpc.
    /// </summary>
    void DoSurrender()
    {
        CloseUI();
        if (isTaskFight)
        {
            return;
        }

        int npcId = MapNpc == null ? VirtualNpc.id : MapNpc.id;
        NetManager.Instance.Flee(npcId);
    }

    /// <summary>
    /// After a task fight the task map is shown again.
    /// </summary>
    void CloseUI()
    {
        UIManager.Instance.CloseUI(GetUIType());
        if (isTaskFight)
        {
            TaskMapManager.Instance.Show();
        }
    }

    void ShowHelp()
    {
        if (!isValidOperation)
        {
            return;
        }
    }

    public override EnumUIType GetUIType()
    {
        return EnumUIType.FightUI;
    }

    /// <summary>
    /// Shows the main panel and hides the countdown.
    /// </summary>
    public void OpenMainPanel()
    {
        MainPanel.SetActive(true);
        Countdown.gameObject.SetActive(false);
    }

    /// <summary>
    /// canFight is set only after both rows exist, so FightDuration always has both lists to work
    /// on.
    /// </summary>
    private void Init()
    {
        this.InitPlayerData();
        this.InitEnemeyData();
        canFight = true;
    }

    private void InitPlayerData()
    {
        GameObject cellPrefab = Resources.Load<GameObject>(UtilPath.GetUIPetCellPath());
        if (cellPrefab == null)
        {
            UnityEngine.Debug.LogError("Error!");
        }
        // Uses the level and cups captured in Start rather than the current player values.
        SetPlayerInfo(OriginPlayerLevel, OriginCups, GameManger.Instance.ThePlayer.name);
        Player player = GameManger.Instance.ThePlayer;
        PlayerPets = new List<PetICell>();
        // mon 0
        GameObject newPlayerMonster1 = GameObject.Instantiate(cellPrefab);
        newPlayerMonster1.transform.parent = PlayerPetsLayout.transform;
        newPlayerMonster1.transform.localScale = new Vector3(1, 1, 1);
        newPlayerMonster1.transform.localPosition = Vector3.zero;
        PetICell pet1 = newPlayerMonster1.GetComponent<PetICell>();
        // A slot of -1 still gets a cell, which is hidden, so the layout keeps three places; with
        // mon1 = -1, PlayerPets holds the second and third pets, with the second at the front.
        if (player.mon1 == -1)
        {
            pet1.Hide();
        }
        else
        {
            PlayerPets.Add(pet1);
            Monster apet1 = GameManger.Instance.UserMonsters[player.mon1];
            pet1.SetPet(apet1);
        }
        // mon 1
        GameObject newPlayerMonster2 = GameObject.Instantiate(cellPrefab);
        newPlayerMonster2.transform.parent = PlayerPetsLayout.transform;
        newPlayerMonster2.transform.localScale = new Vector3(1, 1, 1);
        newPlayerMonster2.transform.localPosition = Vector3.zero;
        PetICell pet2 = newPlayerMonster2.GetComponent<PetICell>();
        if (player.mon2 == -1)
        {
            pet2.Hide();
        }
        else
        {
            Monster apet2 = GameManger.Instance.UserMonsters[player.mon2];
            pet2.SetPet(apet2);
            PlayerPets.Add(pet2);
        }
        // mon 2
        GameObject newPlayerMonster3 = GameObject.Instantiate(cellPrefab);
        newPlayerMonster3.transform.parent = PlayerPetsLayout.transform;
        newPlayerMonster3.transform.localScale = new Vector3(1, 1, 1);
        newPlayerMonster3.transform.localPosition = Vector3.zero;
        PetICell pet3 = newPlayerMonster3.GetComponent<PetICell>();
        if (player.mon3 == -1)
        {
            pet3.Hide();
        }
        else
        {
            Monster apet3 = GameManger.Instance.UserMonsters[player.mon3];
            pet3.SetPet(apet3);
            PlayerPets.Add(pet3);
        }
    }

    private void InitEnemeyData()
    {
        GameObject cellPrefab = Resources.Load<GameObject>(UtilPath.GetUIPetCellPath());
        if (cellPrefab == null)
        {
            UnityEngine.Debug.LogError("Error!");
        }

        // Task enemies have no level or cups; the name shows "Level N" and exactly three pets are
        // taken from TaskMonsters 0 to 2.
        if (this.isTaskFight)
        {
            EnemyLevelLabel.text = string.Empty;
            Enemycups.text = string.Empty;
            EnemyName.text = "Level " + challegeLevel.ToString();
            EnemyCupImg.gameObject.SetActive(false);
            enemyPets = new List<PetICell>();
            // Create the monster
            for (int i = 0; i < 3; i++)
            {
                GameObject newEnemyMonsterGo = GameObject.Instantiate(cellPrefab);
                newEnemyMonsterGo.transform.parent = EnemyPetsLayout.transform;
                newEnemyMonsterGo.transform.localScale = new Vector3(1, 1, 1);
                newEnemyMonsterGo.transform.localPosition = Vector3.zero;

                PetICell petIC = newEnemyMonsterGo.GetComponent<PetICell>();
                petIC.SetPet(GameManger.Instance.TaskMonsters[i]);
                enemyPets.Add(petIC);
            }
        } else {
            Npc npc = MapNpc == null ? VirtualNpc : MapNpc;
            SetEnemyInfo(npc.level, npc.cups, npc.name);

            // Slots beyond the NPC's monster count are hidden and left out of enemyPets; with two
            // monsters the third cell is hidden and the list holds two.
            Monster[] monsterArray = npc.monsters.ToArray();
            int monsterNum = monsterArray.Length;

            enemyPets = new List<PetICell>();

            for (int i = 0; i < 3; i++)
            {
                GameObject newEnemyMonsterGo = GameObject.Instantiate(cellPrefab);
                newEnemyMonsterGo.transform.parent = EnemyPetsLayout.transform;
                newEnemyMonsterGo.transform.localScale = new Vector3(1, 1, 1);
                newEnemyMonsterGo.transform.localPosition = Vector3.zero;

                PetICell petIC = newEnemyMonsterGo.GetComponent<PetICell>();
                if (monsterNum < i + 1)
                {
                    petIC.Hide();
                }
                else
                {
                    petIC.SetPet(monsterArray[i]);
                    enemyPets.Add(petIC);
                }
            }
        }
    }

    public void SetPlayerInfo(int level, int cups, string name)
    {
        PlayerLevelLabel.text = "LV  " + level.ToString();
        Playercups.text = cups.ToString();
        PlayerName.text = name;
    }

    public void SetEnemyInfo(int level, int cups, string name)
    {
        // Lets the enemy name's best-fit text grow up to size 100.
        EnemyName.resizeTextMaxSize = 100;
        EnemyLevelLabel.text = "LV  " + level.ToString();
        Enemycups.text = cups.ToString();
        EnemyName.text = name;
    }

    /// <summary>
    /// Unlike CloseUI, this closes the window without showing the task map.
    /// </summary>
    public void Quit()
    {
        UIManager.Instance.CloseUI(GetUIType());
    }
    // 战斗面板消失
    //倒计时开始
    //战斗
    protected override void SetUI(params object[] uiParams)
    {
        // No parameters starts the countdown and waits for the NPC event. One parameter must be a
        // scene GameObject whose MapObjectComponent.mapid keys MapNpcs, and the rows are built at
        // once. Two parameters mean a task fight.
        if (uiParams.Length == 0)
        {
            MainPanel.SetActive(false);
            Countdown.gameObject.SetActive(true);
            Countdown.StartCounting();
        }
        else if (uiParams.Length == 1)
        {
            MainPanel.SetActive(true);
            Countdown.gameObject.SetActive(false);
            GameObject npcGo = uiParams[0] as GameObject;
            if (npcGo == null)
            {
                UnityEngine.Debug.LogError("Error  !!!");
            }
            MapObjectComponent mapObject = npcGo.GetComponent<MapObjectComponent>();
            MapNpc = GameManger.Instance.MapNpcs[mapObject.mapid];
            Init();
        }
        else if (uiParams.Length == 2)
        {
            // The first parameter must be a boxed int, or the cast throws; the second parameter is
            // not read.
            challegeLevel = (int)uiParams[0];
            MainPanel.SetActive(false);
            Countdown.gameObject.SetActive(true);
            Countdown.StartCounting();
            isTaskFight = true;
        }
    }
}
