/*
 * Runs the main map screen. Start finds child buttons by name, wires them to screens and server
 * calls, and then restores any timed state. If the game is already in the Walking state, the
 * 180-second free-move countdown resumes from the time elapsed since FlyShoeTime. A second
 * countdown, started by name, runs until the gift box can be claimed, and it restarts whenever the
 * gift-received event fires. The boot toggle, joystick and MoveAvatar work together: turning boots
 * on enables free movement and shows the joystick, and the countdown's end sends the avatar back
 * and hides the joystick. Fighting and opening the task map both require at least one filled
 * monster slot.
 */
using DG.Tweening;
using Beltera;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;

public class MainUIView : BaseUI
{

    public Text CupsLabel;
    public Text GoldLabel;


    public Button TaskBtn;
    public Button CupBtn;
    public GameObject TaskMapPrefab;


    private Text _bootText;
    private Text _lureText;
    public Button OpenGoldUIBtn;
    private Toggle BootBtn;

    /// <summary>
    /// Length of one free-move period in seconds. usedSeconds counts up toward this value.
    /// </summary>
    private int WaitSeconds = 180;
    private int usedSeconds;
    private bool startCounting;

    private Transform AvatarTrans;
    private MoveAvatar avatarMove;
    private FixedJoyStickHandler joyStickHandler;



    private Button rewardBtn;
    private Text rewardText;
    private int RewardWaitSeconds = 10;
    /// <summary>
    /// Seconds already elapsed toward the gift box, taken from GiftboxTime. The wait itself comes
    /// from GiftboxDue.
    /// </summary>
    private int RewardUsedSconds;

    /// <summary>
    /// Time.time of the last accepted fight press. Because it starts at 0, presses in the first
    /// five seconds of game time are ignored.
    /// </summary>
    private float lastFightTime;

    // Use this for initialization
    void Start()
    {
        rewardBtn = transform.Find("GetRewardBtn").GetComponent<Button>();
        rewardBtn.onClick.AddListener(GetPerHourRewards);
        rewardBtn.interactable = false;
        rewardText = rewardBtn.transform.Find("Text").GetComponent<Text>();

        Button fightBtn = transform.Find("FightBtn").GetComponent<Button>();
        fightBtn.onClick.AddListener(FightButtonHandler);

        Button blureBtn = transform.Find("BlureBtn").GetComponent<Button>();
        blureBtn.onClick.AddListener(OpenLureUI);

        BootBtn = transform.Find("BootBtn").GetComponent<Toggle>();
        BootBtn.onValueChanged.AddListener(OpenBoot);

        Button ballBtn = transform.Find("BallBtn").GetComponent<Button>();
        ballBtn.onClick.AddListener(OpenBallUI);

        Button adsPlayBtn = transform.Find("AdsPlayBtn").GetComponent<Button>();
        adsPlayBtn.onClick.AddListener(PlayAds);

        OpenGoldUIBtn.onClick.AddListener(() =>
        {
            UIManager.Instance.OpenUI(EnumUIType.BuyGoldUI);//BuyGoldUI
        });

        transform.Find("CharacterBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            UIManager.Instance.OpenUI(EnumUIType.CharacterUI);
        });


        TaskBtn.onClick.AddListener(OpenTaskMap);

        CupBtn.onClick.AddListener(delegate
        {
            UIManager.Instance.OpenUI(EnumUIType.RankingListUI);
        });

        _lureText = transform.Find("BlureBtn/Text").GetComponent<Text>();
        _bootText = transform.Find("BootBtn/Label").GetComponent<Text>();

        // The leading '/' makes Find search from the scene root, not under this view.
        AvatarTrans = transform.Find("/Avatar");
        avatarMove = AvatarTrans.GetComponent<MoveAvatar>();

        joyStickHandler = transform.Find("JoyStick").GetChild(0).GetComponent<FixedJoyStickHandler>();
        joyStickHandler.beginControl.AddListener(JoystickBegin);
        joyStickHandler.controlling.AddListener(JoystickMoving);
        joyStickHandler.endControl.AddListener(JoystickEnd);


        UpdateUserDataLabels();
        HideJoystick();


        if (GameManger.Instance.State == GameState.Walking)
        {
            BootBtn.isOn = true;
            this.BootBtn.interactable = false;
            // Elapsed real time since the shoes were started. For example, if they started 60
            // seconds ago, the countdown resumes with 120 seconds left. If more than 180 seconds
            // have passed, DoFreeMove ends at once and restores the walking-off state.
            this.usedSeconds = (int)(DateTime.Now - GameManger.Instance.FlyShoeTime).TotalSeconds;
            avatarMove.SetCanFreeMove();
            // Starting coroutines by name lets StopCoroutine with the same string stop them later,
            // as OnUserGiftRecived does for the reward countdown.
            StartCoroutine("DoFreeMove");
            startCounting = true;
            ShowJoystick();
        }

        GameManger.Instance.UserOnGiftRecived += OnUserGiftRecived;
        RewardUsedSconds = GameManger.Instance.GiftboxTime;
        RewardWaitSeconds = GameManger.Instance.GiftboxDue;
        StartCoroutine("DoGetRewardCount");

        StartCoroutine("CheckName");
        
    }

    private IEnumerator CheckName()
    {

        //等待其他界面弹出完成
        yield return new WaitForSeconds(2);
        if (GameManger.Instance.ThePlayer.name.ToLower() == "player")
        {
            //弹出改名界面
            GameObject go = Resources.Load<GameObject>("Prefabs/Views/ChangeName");
            GameObject newGo = GameObject.Instantiate<GameObject>(go);
            newGo.transform.SetParent(transform);
            newGo.transform.localScale = new Vector3(1, 1, 1);
            newGo.transform.localPosition = Vector3.zero;
            newGo.transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        }
        yield return null;
    }

    private void OpenTaskMap()
    {
        if (!IsCanFight())
        {
            DDOLSingleton<WarningWindowManager>.Instance.ShowMesasgeBox(new WarningMessage(WarningMessage.MessageEnumType.BlueWarning, "Sorry", "You must have at least one beltera", string.Empty, string.Empty));
            return;
        }
        if (TaskMapManager.Instance != null)
            TaskMapManager.Instance.Show();
        else
        {
            GameObject copy = GameObject.Instantiate(TaskMapPrefab);
            copy.name = "TaskMap";
            // The instantiated prefab must make TaskMapManager.Instance available at once, because
            // this line dereferences it straight after Instantiate.
            TaskMapManager.Instance.InitTaskMap(GameManger.Instance.ThePlayer.task + 1);
        }
    }


    private void OnUserGiftRecived()
    {
        RewardUsedSconds = GameManger.Instance.GiftboxTime;
        RewardWaitSeconds = GameManger.Instance.GiftboxDue;
        rewardBtn.interactable = false;
        // The running countdown is stopped before a new one starts, so only one loop writes
        // rewardText at a time.
        StopCoroutine("DoGetRewardCount");
        StartCoroutine("DoGetRewardCount");
    }

    IEnumerator DoGetRewardCount()
    {
        int usedSeconds = RewardUsedSconds;
        // The test uses >= so the last tick shows 00:00:00. For example, a wait of 3725 seconds
        // with none used shows 01:02:05 first. WaitForSecondsRealtime keeps counting even when the
        // time scale is changed.
        while (RewardWaitSeconds - usedSeconds >= 0)
        {
            int hour = (RewardWaitSeconds - usedSeconds) / 3600;
            int minutes = ((RewardWaitSeconds - usedSeconds) / 60) % 60;
            int seconds = (RewardWaitSeconds - usedSeconds) % 60;
            rewardText.text = hour.ToString().PadLeft(2, '0') + ":" + minutes.ToString().PadLeft(2, '0') + ":" + seconds.ToString().PadLeft(2, '0');
            ++usedSeconds;
            yield return new WaitForSecondsRealtime(1f);
        }
        rewardBtn.interactable = true;


        yield return new WaitForSecondsRealtime(.2f);
        DoRewardAnimation();
        yield return null;
    }

    private void DoRewardAnimation()
    {
        rewardText.text = string.Empty;
        // A loop count of -1 makes the pulse repeat until GetPerHourRewards kills the tween on
        // claim.
        rewardBtn.transform.DOScale(.85f, .5f).SetLoops(-1, LoopType.Yoyo);
    }

    private void GetPerHourRewards()
    {
        NetManager.Instance.FetchGiftbox();
        rewardBtn.transform.DOKill(false);
    }

    private void DoReady()
    {
    }

    IEnumerator DoFreeMove()
    {
        // usedSeconds rises before it is shown, so a fresh start displays 02:59 first and the loop
        // ends once 180 is reached.
        while (WaitSeconds - usedSeconds > 0)
        {
            ++usedSeconds;
            int minutes = (WaitSeconds - usedSeconds) / 60;
            int seconds = (WaitSeconds - usedSeconds) % 60;
            _bootText.text = minutes.ToString().PadLeft(2, '0') + ":" + seconds.ToString().PadLeft(2, '0');
            yield return new WaitForSecondsRealtime(1f);
        }
        startCounting = false;
        BootBtn.interactable = true;
        // Turning the toggle off fires OpenBoot with false, which does nothing, so the countdown
        // is not restarted.
        this.BootBtn.isOn = false;
        usedSeconds = 0;
        HideJoystick();
        avatarMove.GoBack();
        // Puts the shoe count back on the boot label, replacing the countdown text.
        SetBoots(GameManger.Instance.ThePlayer.shoes);
        yield return null;
    }

    private void ShowJoystick()
    {
        joyStickHandler.transform.gameObject.SetActive(true);
    }

    private void HideJoystick()
    {
        joyStickHandler.transform.gameObject.SetActive(false);
        avatarMove.JoyStickEnd();
    }


    private void JoystickBegin()
    {
        if (joyStickHandler.transform.gameObject.activeInHierarchy)
        {
            avatarMove.JoyStickBegin();
        }
    }

    private void JoystickEnd()
    {
        avatarMove.JoyStickEnd();
    }

    private void JoystickMoving(Vector3 dir)
    {
        avatarMove.JoystickMoving(dir);
    }

    private void OnDestroy()
    {
        joyStickHandler.beginControl.RemoveListener(JoystickBegin);
        joyStickHandler.controlling.RemoveListener(JoystickMoving);
        joyStickHandler.endControl.RemoveListener(JoystickEnd);
        GameManger.Instance.UserOnGiftRecived -= OnUserGiftRecived;
    }

    public override EnumUIType GetUIType()
    {
        return EnumUIType.MainUI;
    }

    private bool IsCanFight()
    {
        Player p = GameManger.Instance.ThePlayer;
        int first = p.mon1;
        int second = p.mon2;
        int third = p.mon3;
        // A slot value of -1 means the slot is empty. Fighting is refused only when all three
        // slots are empty.
        if (first == -1 && second == -1 && third == -1)
        {
            return false;
        }
        return true;
    }

    private void FightButtonHandler()
    {
        if (!IsCanFight())
        {
            DDOLSingleton<WarningWindowManager>.Instance.ShowMesasgeBox(new WarningMessage(WarningMessage.MessageEnumType.BlueWarning, "Sorry", "You must have at least one beltera to fight", string.Empty, string.Empty));
            return;
        }

        // Presses less than five seconds apart in scaled game time are dropped, before any server
        // call is made.
        if (Time.time - lastFightTime < 5)
        {
            return;
        }

        lastFightTime = Time.time;

        NetManager.Instance.FightUI();
        UIManager.Instance.OpenUI(EnumUIType.FightUI);
    }

    /// <summary>
    /// Negative bait or shoe counts leave the current label text as it is, because of the checks in
    /// SetLure and SetBoots.
    /// </summary>
    public override void UpdateUserDataLabels()
    {
        base.UpdateUserDataLabels();
        Player player = GameManger.Instance.ThePlayer;

        this.CupsLabel.text = player.cups.ToString();
        this.GoldLabel.text = player.gold.ToString();

        this.SetLure(player.bait);
        this.SetBoots(player.shoes);
    }

    private void OpenLureUI()
    {
        if (GameManger.Instance.ThePlayer.bait <= 0)
        {
            UIManager.Instance.OpenUI(EnumUIType.ShopUI);
            return;
        }
        GameObject go = Resources.Load<GameObject>("Prefabs/MapItem/LureMapObj");
        GameObject mapItem = GameObject.Instantiate(go);
        // The integer Range excludes its upper bound, so the lure appears at a whole-degree
        // heading from 0 to 359 and 10 to 19 units from the avatar. The object is destroyed after
        // 30 seconds.
        int randomX = UnityEngine.Random.Range(0, 360);
        Vector3 offsetVector = new Vector3(0, 0, UnityEngine.Random.Range(10, 20));
        Vector3 effect = Quaternion.Euler(0, randomX, 0) * offsetVector;
        mapItem.transform.position = effect + AvatarTrans.position;
        Destroy(mapItem, 30f);

        UIManager.Instance.ShowLabelWarning("Beltera will be here soon.");

        Coordinates pos = Coordinates.convertVectorToCoordinates(AvatarTrans.transform.position);
        // The avatar's latitude and longitude are truncated to whole numbers before they are sent
        // to the server.
        NetManager.Instance.Lure((int)pos.latitude, (int)pos.longitude);

    }

    private void OpenBoot(bool isSelected)
    {
        if (isSelected)
        {
            if (GameManger.Instance.ThePlayer.shoes <= 0)
            {
                UIManager.Instance.OpenUI(EnumUIType.ShopUI);
                // Clearing the toggle when there are no shoes leaves the boots off while the shop
                // is open. The second callback, with false, does nothing.
                BootBtn.isOn = false;
                return;
            }
            // This guard prevents a second countdown when the toggle is switched on again during
            // an active walk.
            if (!this.startCounting)
            {
                this.BootBtn.interactable = false;
                startCounting = true;
                avatarMove.SetCanFreeMove();
                GameManger.Instance.State = GameState.Walking;
                StartCoroutine("DoFreeMove");
                ShowJoystick();
                GameManger.Instance.StartFlyShoe();
            }
        }
    }

    private void OpenBallUI()
    {
        UIManager.Instance.OpenUI(EnumUIType.BallUI);
    }

    private void OpenGoldUI()
    {
        UIManager.Instance.OpenUI(EnumUIType.BuyGoldUI);
    }

    private void PlayAds()
    {
        AdManager.Instance.ShowAd(AdRwardType.AdButton, 0);
    }

    private void SetBoots(int boots)
    {
        if (boots < 0)
            return;
        this._bootText.text = boots.ToString();
    }

    private void SetLure(int lure)
    {
        if (lure < 0)
            return;
        this._lureText.text = lure.ToString();
    }
}
