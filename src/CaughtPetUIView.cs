/*
 * Runs one catch encounter with a map monster. SetUI picks the monster's data, and Start wires the
 * buttons, caches scene parts and sets the catch odds from rarity and team state. The player then
 * feeds candy through UseCandy, which raises the odds and plays a feeding tween, or spends balls
 * through UseBall, which ends in ShowMiss or HitPetSucc. HitPetSucc rolls the catch and the
 * run-away check, then starts a ball animation chain that Update drives by polling the Animator
 * state each frame. The chain ends in the success panel, a retry, or a return to the main UI
 * through ShowMainUI, which reports spent items to the server and removes the monster from the
 * map.
 */
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;
using DG.Tweening;
using Beltera;
public class CaughtPetUIView : BaseUI
{ 
    public Text RarityText;
    public Transform _candy_0;
    public Transform _candy_1;
    public Transform _pet_candy_container;
    public Transform _candy_middle_container;
    public Transform _candy_pos1;
    public Transform _candy_way_p0;
    public Transform _candy_way_p1;
    public Transform _ballAniEndPos;
    public Text MainResultText;
    private CamBackGround _dcam;
    private GameObject _doCaughtPanel;
    private GameObject _doCaughtUIPanel;
    private GameObject _successPanel;
    private Text _resultText;
    private Text _missText;
    private RectTransform _caughtRectTrans;
    public Text _candyRest;
    private Camera _uiCamera;
    public Text _restBallText;
    public Image _percentImage;
    private Dragrotate _ballController;
    /// <summary>
    /// Tween paths for the two candies, built once in Start from where the candies and way-point
    /// transforms sit at that moment.
    /// </summary>
    private Vector3[] wayPoints, wayPoints_0;
    private GameObject _caughtPanelPetsGo;
    /// <summary>
    /// Start positions of both candies, restored by ResetCandyPos after every feed so each feed
    /// begins from the same place.
    /// </summary>
    private Vector3[] _candyOriginPos;
    public Image PetTitleImg;
    public Text PetNameLabel;
    public Image PetKindLogo;
    public Text ExpEarnLabel;
    public GameObject HelpPanel;
    public Button HelpBtn;
    public Button OkBtn;

    public Animator _ballAnimator;
    public Transform BallAniBeginPos;
    private Monster CurrentPet;
    private Transform PetParentTrans;
    private Transform PetSuccessParentTrans;
    /// <summary>
    /// Set only by a failed roll in HitPetSucc, and read once the Lost animation ends to choose
    /// between release and retry.
    /// </summary>
    private bool _runAway;
    /// <summary>
    /// _feedCount selects the shrinking candy bonus in UseCandy, while _useCandy is the count sent
    /// to the server; both rise by one per candy.
    /// </summary>
    private int _feedCount;
    /// <summary>
    /// Odds used by the catch roll when the team is full; starts at the monster's catch_rate and
    /// grows with candy and with balls beyond minBalls.
    /// </summary>
    private float _catch_percent;
    private GameObject PetGo;
    private int _usedBalls;
    private int _useCandy;
    /// <summary>
    /// Player exp captured in Start; UpdateUserDataLabels subtracts it from the current exp to show
    /// what a catch earned.
    /// </summary>
    private int originExp;
    /// <summary>
    /// Fixed odds that replace _catch_percent in the roll while the team still has room.
    /// </summary>
    private float specialRate;
    private bool isTeamFull;
    /// <summary>
    /// Makes sure run_rate is halved at most once per encounter, however many balls follow.
    /// </summary>
    private bool DoHalfRate;
    public bool FeedDuration;
    /// <summary>
    /// A catch needs strictly more balls than this, and the per-ball bonus only starts past it.
    /// </summary>
    private int minBalls;
    private int rarity;
    /// <summary>
    /// Odds shown by the circle colour; it follows candy bonuses but, unlike _catch_percent, never
    /// gets the per-ball bonus.
    /// </summary>
    private float circleShowRate;
    private bool isCaught;
    /// <summary>
    /// Rows are brackets of balls past minBalls (1–3, 4–6, 7–10, more), columns are rarity 1 to 3;
    /// a rarity outside 1..3 would index outside the table.
    /// </summary>
    private int[,] RateTable = new int[4, 3] { { 3, 3, 1 }, { 5, 4, 2 }, { 7, 4, 3 }, { 7, 5, 5 } };
    /// <summary>
    /// While true, Update polls the ball Animator; cleared during the move to centre and at the end
    /// of the chain so those handlers do not run again.
    /// </summary>
    private bool _isPlayingBallAnimation;

    void CountingCatchRate()
    {
        // Called once per hit, so the bonus for the current ball count is added on every hit.
        _catch_percent += GetPerBallPercentageAdd();
    }
    int GetPerBallPercentageAdd()
    {
        // Example: rarity 2 gives minBalls 3, so 5 used balls gives index 2, the first bracket,
        // and RateTable[0, 1] adds 3.
        int count_index = _usedBalls - minBalls;
        if (count_index <= 0)
            return 0;
        if (count_index <= 3)
        {
            return RateTable[0, rarity - 1];
        }
        else if (count_index <= 6)
        {
            return RateTable[1, rarity - 1];
        }
        else if (count_index <= 10)
        {
            return RateTable[2, rarity - 1];
        }
        return RateTable[3, rarity - 1];
    }
    /// <summary>
    /// Reads CurrentPet, which only SetUI assigns, so SetUI must have run before Start.
    /// </summary>
    void Start()
    {

        HelpBtn.onClick.AddListener(() =>
        {
            UIManager.Instance.ShowTutorial(GetUIType());
        });
        Button _ARCameraSwitch = transform.Find("DoCaught/UIPanel/ARSwitchBtn").GetComponent<Button>();
        _ARCameraSwitch.onClick.AddListener(ARSwitch);
        Button _backBtn = transform.Find("DoCaught/UIPanel/BackBtn").GetComponent<Button>();
        _backBtn.onClick.AddListener(ShowMainUI);
        Button _resultOk = transform.Find("Success/OkBtn").GetComponent<Button>();
        _resultOk.onClick.AddListener(ShowMainUI);
        Button _feedBtn = transform.Find("DoCaught/UIPanel/FeedBtn").GetComponent<Button>();
        _feedBtn.onClick.AddListener(UseCandy);

        _doCaughtPanel = transform.Find("DoCaught").gameObject;
        _doCaughtUIPanel = transform.Find("DoCaught/UIPanel").gameObject;
        _successPanel = transform.Find("Success").gameObject;

        PetSuccessParentTrans = transform.Find("Success/GameObject");
        _successPanel.SetActive(false);

        _dcam = transform.Find("BackImage/RawImage").GetComponent<CamBackGround>();
        _resultText = transform.Find("DoCaught/ResultInfo").GetComponent<Text>();
        _resultText.text = string.Empty;
        _missText = transform.Find("DoCaught/MissText").GetComponent<Text>();
        _missText.text = string.Empty;
        _caughtPanelPetsGo = transform.Find("DoCaught/GameObject").gameObject;
        _caughtRectTrans = _doCaughtPanel.GetComponent<RectTransform>();
        _uiCamera = transform.Find("/UICamera").GetComponent<Camera>();
        // Way points and origin positions are sampled here once; moving the candy anchors later
        // does not change the feed paths.
        wayPoints = new Vector3[3];
        // Set up the way points
        wayPoints[0] = _candy_1.transform.position;
        wayPoints[1] = _candy_pos1.position;
        wayPoints[2] = _pet_candy_container.position;
        // Set up the way points
        wayPoints_0 = new Vector3[3];
        wayPoints_0[1] = _candy_way_p0.position;
        wayPoints_0[2] = _candy_way_p1.position;
        wayPoints_0[0] = _candy_0.transform.position;
        _candyOriginPos = new Vector3[2];
        _candyOriginPos[0] = _candy_0.transform.position;
        _candyOriginPos[1] = _candy_1.transform.position;
        // The ball's parent holds the Dragrotate controller, which is reset after a miss, a failed
        // catch or a feed with no candy.
        _ballController = _ballAnimator.transform.parent.GetComponent<Dragrotate>();

        PetParentTrans = transform.Find("DoCaught/GameObject/PetGO");

        // Both odds begin equal; they drift apart once balls add the per-ball bonus to
        // _catch_percent only.
        _catch_percent = CurrentPet.catch_rate;
        circleShowRate = CurrentPet.catch_rate;
        originExp = GameManger.Instance.ThePlayer.exp;
        isTeamFull = GameManger.Instance.ThePlayer.IsTeamFull();
        // specialRate is only assigned when the team has room; a rarity other than 1 to 3 leaves
        // it at its default 0.
        if (!isTeamFull)
        {
            switch (CurrentPet.rarity)
            {
                case 1:
                    specialRate = 80f;
                    break;
                case 2:
                    specialRate = 50f;
                    break;
                case 3:
                    specialRate = 25f;
                    break;
            }
        }
        rarity = CurrentPet.rarity;
        SetCaughtCircleColor(CurrentPet.catch_rate);
        InitPet();
        SetRestBall(GameManger.Instance.ThePlayer.balls.ToString());
        SetCandyLabel();
        // Rarity 1 needs more than 1 ball, rarity 2 more than 3, and any other rarity more than 5.
        minBalls = rarity == 1 ? 1 : (rarity == 2 ? 3 : 5);
    }
    void InitPet()
    {
        // Loads the prefab by the monster's mid and spawns a copy scaled and posed for the catch
        // panel.
        GameObject thePet = GameManger.Instance.LoadPrefab(MapObjectType.Monster, CurrentPet.mid);
        GameObject go = Instantiate(thePet);
        PetGo = go;
        // Removes the first existing child so only one pet model sits under the parent.
        if (PetParentTrans.childCount > 0)
            Destroy(PetParentTrans.GetChild(0).gameObject);
        go.transform.parent = PetParentTrans;
        go.transform.localScale *= 5.5f;
        go.transform.localEulerAngles = new Vector3(15f, 180f, 0f);
        go.transform.localPosition = new Vector3(0f, 0f, -300f);
        // Moves every transform in the spawned hierarchy to the UI layer.
        SetLayer(go.transform, "UI");
    }

    public override void UpdateUserDataLabels()
    {
        SetRestBall(GameManger.Instance.ThePlayer.balls.ToString());
        SetCandyLabel();
        base.UpdateUserDataLabels();
        if (isCaught)
        {
            // Exp gained is the difference from the value captured in Start; it is shown only
            // after a successful catch.
            int earnExp = GameManger.Instance.ThePlayer.exp - originExp;
            ExpEarnLabel.text = "+" + earnExp.ToString();
        }
    }

    public override EnumUIType GetUIType()
    {
        return EnumUIType.CaughtPetUI;
    }

    void ShowMainUI()
    {
        // Closes this view, opens the main UI, reports any non-catch, and finally drops the
        // monster from the map.
        UIManager.Instance.CloseUI(GetUIType());
        UIManager.Instance.OpenUI(EnumUIType.MainUI);
        SendToServer();
        GameManger.Instance.RemoveMapObject(MapObjectType.Monster, CurrentPet.id);
    }
    void ARSwitch()
    {
        _dcam.SwitchCamMode();
    }
    public void HideDoCaughtUI()
    {
        _doCaughtUIPanel.SetActive(false);
    }
    public void ShowDoCaughtUI()
    {
        _doCaughtUIPanel.SetActive(true);
    }
    public void SetRestBall(string value)
    {
        _restBallText.text = value;
    }
    public void SetCandyLabel()
    {
        _candyRest.text = GameManger.Instance.ThePlayer.candy.ToString();
    }
    void PlayFeedCandyAnimation()
    {
        HideDoCaughtUI();
        // Both candies follow CatmullRom paths in 0.75 seconds, turning to face along the path as
        // they move.
        _candy_0.DOPath(wayPoints_0, 0.75f, PathType.CatmullRom, PathMode.Full3D, 10).SetLookAt(.001f);
        // Only the second candy's tween chains on; both take the same time, so they finish
        // together and RotateCandy then spins both.
        _candy_1.DOPath(wayPoints, 0.75f, PathType.CatmullRom, PathMode.Full3D, 10).SetLookAt(.001f).OnComplete(RotateCandy);
    }
    void RotateCandy()
    {
        // FastBeyond360 lets the angles go past a full turn, so the candies spin several times
        // instead of taking the short way.
        _candy_0.DOLocalRotate(new Vector3(-15f, 1271f, 0f), 1.25f, RotateMode.FastBeyond360);
        _candy_1.DOLocalRotate(new Vector3(-68f, 1258f, 0f), 1.25f, RotateMode.FastBeyond360).OnComplete(ResetCandyPos);
    }
    void ResetCandyPos()
    {
        // Ends the feed sequence and brings back the hidden buttons before the candies jump back
        // to their start positions.
        FeedDuration = false;
        ShowDoCaughtUI();
        _candy_0.position = _candyOriginPos[0];
        _candy_1.position = _candyOriginPos[1];
    }
    public void SetCaughtCircleColor(float percent)
    {
        // Thresholds are upper bounds: 6 or less is red, up to 18 a custom colour, up to 35 blue,
        // above 35 green; for example 20 shows blue.
        if (percent <= 6)
            _percentImage.color = Color.red;
        else if (percent <= 18)
            _percentImage.color = new Color(1.0039216f, 0.5019608f, 0.039215688f);
        else if (percent <= 35)
            _percentImage.color = Color.blue;
        else
            _percentImage.color = Color.green;
    }
    /// <summary>
    /// Handles a ball that hits the pet: adds the per-ball bonus, rolls the catch, and on failure
    /// may mark the pet as running away, then throws the ball into its animation.
    /// </summary>
    public void HitPetSucc()
    {
        CountingCatchRate();
        // The integer form of Random.Range excludes the upper bound, so the roll is 0 to 99.
        int addition_percent_by_ball = UnityEngine.Random.Range(0, 100);
        // A full team uses the grown _catch_percent; otherwise the fixed specialRate for the
        // rarity applies.
        float positive_percent = isTeamFull ? _catch_percent : specialRate;
        // Example: team not full, rarity 2, specialRate 50, roll 42 and 4 balls used against
        // minBalls 3 succeeds; with 3 balls it fails whatever the roll.
        if (addition_percent_by_ball <= positive_percent && _usedBalls > minBalls)
        {
            isCaught = true;
            // A success is reported at once, which is why SendToServer skips caught encounters.
            NetManager.Instance.CatchMonster(CurrentPet.id, isCaught, _usedBalls, _useCandy);
        }
        else
        {
            int check = UnityEngine.Random.Range(0, 100);
            // From the fifth ball the pet can no longer run; from the third, run_rate is halved
            // once, so 30 becomes 15 and a run check of 10 then flees.
            if (_usedBalls >= 5)
            {
                CurrentPet.run_rate = 0;
            }
            else if (_usedBalls >= 3 && !DoHalfRate)
            {
                CurrentPet.run_rate /= 2;
                DoHalfRate = true;
            }
            if (check < CurrentPet.run_rate)
            {
                _runAway = true;
            }
        }
        // The hit label is shown and faded on every hit, caught or not.
        _resultText.text = "Perfect";
        _resultText.color = Color.white;
        _resultText.DOFade(0f, 1.5f);
        BallAni_Throw();
    }
    public void UseBall()
    {
        // Each throw spends one ball from the player and refreshes the ball counter.
        DDOLSingleton<UIAudioManager>.Instance.PlayUISound(UIAudioManager.UIAudioType.ThrowBall, 0.15f);
        _usedBalls++;
        GameManger.Instance.ThePlayer.balls -= 1;
        SetRestBall(GameManger.Instance.ThePlayer.balls.ToString());
    }
    public void UseCandy()
    {
        // With no candy the shop opens instead, and the ball is reset so the player can keep
        // throwing.
        if (GameManger.Instance.ThePlayer.candy <= 0)
        {
            UIManager.Instance.OpenUI(EnumUIType.ShopUI);
            _ballController.HandleResetCallBack();
            return;
        }

        FeedDuration = true;
        DDOLSingleton<UIAudioManager>.Instance.PlayUISound(UIAudioManager.UIAudioType.ThrowCandy, 0.15f);
        _feedCount++;
        _useCandy++;
        GameManger.Instance.ThePlayer.candy--;
        if (_feedCount <= 5)
        {
            // Bonus per feed is catch_rate × (6 − feed number) × 0.1, with 1 as the lowest step:
            // catch_rate 10 gives 5, 4, 3, 2, 1; catch_rate 1 gives 0.5, so 1 is added instead.
            if (CurrentPet.catch_rate * (6 - _feedCount) * 0.1f < 1f)
            {
                _catch_percent += 1;
                circleShowRate += 1;
            }
            else
            {
                _catch_percent += CurrentPet.catch_rate * (6 - _feedCount) * 0.1f;
                circleShowRate += CurrentPet.catch_rate * (6 - _feedCount) * 0.1f;
            }
        }
        else
        {
            // From the sixth feed on, each candy adds a flat 0.5.
            _catch_percent += .5f;
            circleShowRate += .5f;
        }
        SetCandyLabel();
        SetCaughtCircleColor(circleShowRate);
        PlayFeedCandyAnimation();
    }

    void BallAni_Throw()
    {
        Transform ballTrans = _ballAnimator.transform.parent;
        // Kinematic mode stops physics from moving the ball while the tween carries it to the
        // start point.
        ballTrans.GetComponent<Rigidbody>().isKinematic = true;
        ballTrans.localEulerAngles = new Vector3(90f, 180f, 0f);
        ballTrans.DOMove(BallAniBeginPos.position, 0.5f).OnComplete(BallAni_Open);
    }
    void BallAni_Open()
    {
        _isPlayingBallAnimation = true;
        // Setting the flag here hands control to Update, which steps through the animation chain
        // by state name.
        _ballAnimator.SetTrigger("Open");
    }

    void BallAni_Close()
    {
        _ballAnimator.SetTrigger("Close");
        // The pet is hidden as the ball closes, giving the look of being drawn inside.
        HidePet();
    }

    void BallAni_Rotate()
    {
        _ballAnimator.SetTrigger("Rotate");
    }

    void BallAni_IsCaught()
    {
        // isCaught was fixed by the roll in HitPetSucc; this picks the Result or Lost trigger from
        // it.
        if (isCaught)
        {
            _ballAnimator.SetTrigger("Result");
        }
        else
        {
            _ballAnimator.SetTrigger("Lost");
        }
    }
    void BallAnim_CatchFail()
    {
        // Clearing the flag stops Update from calling this again while LostEnd stays current.
        _isPlayingBallAnimation = false;
        if (_runAway)
        {
            MainResultText.color = Color.white;
            MainResultText.text = "Beltera is release.";
            // A runaway pet ends the encounter through PetRun, which leaves for the main UI.
            MainResultText.DOFade(0f, 1.8f).OnComplete(PetRun);
        }
        else
        {
            MainResultText.color = Color.white;
            MainResultText.text = "Failed";
            MainResultText.DOFade(0f, 1.8f).OnComplete(() =>
            {
                // Otherwise the ball animation is sent back with Again and the pet, ball and
                // buttons come back for another try.
                _ballAnimator.SetTrigger("Again");
                CaughtFail();
            });
        }
    }
    void BallAnim_CatchSucc()
    {
        // Clears the flag so this runs only once, then waits for the fade before showing the
        // success panel.
        _isPlayingBallAnimation = false;
        if (isCaught)
        {
            MainResultText.color = Color.yellow;
            MainResultText.text = "Beltera is caught.";
            MainResultText.DOFade(0f, 1.8f).OnComplete(CaughtSuccess);
        }
    }
    void BallAni_MoveBallToCenter()
    {
        // The state stays RotateEnd while the ball moves: Update waits for the move to end.
        _isPlayingBallAnimation = false;
        Transform ballTrans = _ballAnimator.transform.parent;
        ballTrans.localEulerAngles = new Vector3(0f, 180f, 0f);
        ballTrans.DOMove(_ballAniEndPos.position, 0.56f).OnComplete(BallAni_ShakeAndRotate);
    }

    /// <summary>
    /// Resumes polling once the ball reaches the centre, so ShakeRotateEnd can lead to the result.
    /// </summary>
    void BallAni_ShakeAndRotate()
    {
        _isPlayingBallAnimation = true;
        _ballAnimator.SetTrigger("ShakeRotate");
    }
    void PetRun()
    {
        ShowMainUI();
    }
    void CaughtFail()
    {
        ShowPet();
        _ballController.HandleResetCallBack();
        ShowDoCaughtUI();
    }
    void Update()
    {
        // A handler runs on every frame its end state is current, so the ones that clear the flag
        // stop further calls.
        if (_isPlayingBallAnimation)
        {
            AnimatorStateInfo stateInfo = _ballAnimator.GetCurrentAnimatorStateInfo(0);
            if (stateInfo.IsName("Base Layer.OpenEnd"))
            {
                BallAni_Close();
            }
            else if (stateInfo.IsName("Base Layer.CloseEnd"))
            {
                BallAni_Rotate();
            }
            else if (stateInfo.IsName("Base Layer.RotateEnd"))
            {
                BallAni_MoveBallToCenter();
            }
            else if (stateInfo.IsName("Base Layer.ShakeRotateEnd"))
            {
                BallAni_IsCaught();
            }
            else if (stateInfo.IsName("Base Layer.LostEnd"))
            {
                BallAnim_CatchFail();
            }
            else if (stateInfo.IsName("Base Layer.LastEnd"))
            {
                BallAnim_CatchSucc();
            }
        }
    }
    void CaughtSuccUI()
    {
        // Plays the success sound, swaps the catch panel for the success panel and shows an ad.
        DDOLSingleton<UIAudioManager>.Instance.PlayUISound(UIAudioManager.UIAudioType.CatchSucc, 0.15f);
        _doCaughtPanel.SetActive(false);
        _successPanel.SetActive(true);
        AdManager.Instance.ShowAdmobCatch();
    }
    public void ShowMiss(Vector3 pos)
    {
        // Keeps the label inside the middle 70% of the screen: on a 1000-pixel width, x 50 becomes
        // 150 and x 990 becomes 850.
        pos.x = Mathf.Clamp(pos.x, Screen.width * .15f, Screen.width * .85f);
        pos.y = Mathf.Clamp(pos.y, Screen.height * .15f, Screen.height * .85f);
        Vector2 movePos;
        // Turns the clamped screen point into local coordinates of the catch panel, using the UI
        // camera.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_caughtRectTrans, new Vector2(pos.x, pos.y), _uiCamera, out movePos);
        _missText.transform.localPosition = new Vector3(movePos.x, movePos.y, 0f);
        _missText.text = "Miss";
        _missText.color = Color.white;
        // After the fade, MissCallBack resets the ball and brings back the buttons.
        _missText.DOFade(0f, 1.5f).OnComplete(MissCallBack);
    }
    public void MissCallBack()
    {
        _ballController.HandleResetCallBack();
        ShowDoCaughtUI();
    }
    void CaughtSuccess()
    {
        // The caught pet model moves to the success panel, gains drag rotation and is shown again
        // after HidePet turned its panel off.
        _ballAnimator.SetTrigger("CatchEnd");
        PetGo.transform.parent = PetSuccessParentTrans;
        PetGo.transform.localPosition = new Vector3(0f, 0f, -300f);
        PetGo.AddComponent<DragRotateObject>();
        PetGo.SetActive(true);

        SetRarityName();
        CaughtSuccUI();
        InitSuccessPanel();
    }
    void InitSuccessPanel()
    {
        PetNameLabel.text = CurrentPet.name;
        string commonPath = "UIImage/";
        string waterTitle = "18_3";
        string grassTitle = "18_1";
        string waterLogo = "23_3";
        string grassLogo = "23_1";
        string logoPath = string.Empty;
        string titlePath = string.Empty;
        // A mid below 100 leaves both images as they are; 100 to 199 loads the grassTitle and
        // grassLogo sprites, and 200 or more the water ones.
        if (CurrentPet.mid < 100)
        {
        }
        else
        {
            if (CurrentPet.mid < 200)
            {
                titlePath = commonPath + grassTitle;
                logoPath = commonPath + grassLogo;
            }
            else
            {
                titlePath = commonPath + waterTitle;
                logoPath = commonPath + waterLogo;
            }

            Sprite titleSprite = Resources.Load<Sprite>(titlePath);
            Sprite logoSprite = Resources.Load<Sprite>(logoPath);

            PetTitleImg.sprite = titleSprite;
            PetKindLogo.sprite = logoSprite;
        }
    }
    void ShowPet()
    {
        _caughtPanelPetsGo.SetActive(true);
    }
    void HidePet()
    {
        _caughtPanelPetsGo.SetActive(false);
    }
    protected override void SetUI(params object[] uiParams)
    {
        base.SetUI(uiParams);
        GameObject go = null;
        // Each item is cast to GameObject; only objects tagged Monster are read, and the last
        // match sets CurrentPet.
        foreach (var item in uiParams)
        {
            go = item as GameObject;
            if (go.tag == "Monster")
            {
                MapObjectComponent monster = go.GetComponent<MapObjectComponent>();
                int id = monster.mapid;
                if (!GameManger.Instance.MapMonsters.ContainsKey(id))
                {
                    Debug.LogError("Could Not Find Monster Data Info.");
                }
                CurrentPet = GameManger.Instance.MapMonsters[id];
                if (CurrentPet == null)
                    Debug.Log("Error ! Could Not Find Monster Data Info");
            }
        }
    }
    void SendToServer()
    {
        // Sends only if a ball or candy was spent and the pet was not caught, since HitPetSucc
        // already reports a catch.
        if (_usedBalls > 0 || _useCandy > 0)
        {
            if (!isCaught)
                NetManager.Instance.CatchMonster(CurrentPet.id, isCaught, _usedBalls, _useCandy);
        }
    }
    void SetRarityName()
    {
        string rarityName = string.Empty;
        // Rich-text colour tags colour the rarity label; any rarity other than 1 to 3 gets the
        // white fallback.
        if (CurrentPet.rarity == 1)
        {
            rarityName = "<color=#13CB00FF>Common</color>";
        }
        else if (CurrentPet.rarity == 2)
        {
            rarityName = "<color=#0078FFFF>Rare</color>";
        }
        else if (CurrentPet.rarity == 3)
        {
            rarityName = "<color=#9C00FFFF>Epic</color>";
        }
        else
        {
            rarityName = "<color=#FFFFFFFF>Unkown</color>";
        }
        RarityText.text = rarityName;
    }
    void SetLayer(Transform trans, string lname)
    {
        // The list holds trans itself and its active descendants, since this overload skips
        // inactive children.
        Transform[] ts_all = trans.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts_all)
        {
            t.gameObject.layer = LayerMask.NameToLayer(lname);
        }
    }
}
