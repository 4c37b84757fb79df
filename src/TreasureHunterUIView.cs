/*
 * Runs the box-digging screen opened on a tapped map box: SetUI looks up the box data, Start wires
 * buttons and the 3D hunter scene, and each punch raycasts from the gyroscope camera at a
 * gold-mine cell. A damaging hit spends one pick, and a cell that opens adds its prizes to a
 * reward tally. Picks used, opened prize indices and rewards stay in fields until CloseUI reports
 * them to the server, shows the reward screen if anything was won, and removes the box from the
 * map. Update meanwhile points an arrow toward an off-screen target.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Beltera;
using XHFrameWork;

public class TreasureHunterUIView : BaseUI
{
    private Animator _hunterAnimator;//挖矿人动画控制

    private Camera _gyrCam;//陀螺仪里面的Camera

    private Text _picksRestLabel, _showUseOutPicks;//显示剩余的挖矿器和挖矿器用完的提示

    private MapTreasureBox BoxesData;//宝箱数据

    /// <summary>
    /// Picks left this session, shown in the rest label; UpdatePicks clamps it at zero.
    /// </summary>
    private int _picksHave;//剩余的挖矿器数量

    private TreasureHunterPart _partComp;//挖矿人和宝箱金矿物体

    /// <summary>
    /// Boxes opened so far; compared with BoxesData.number to decide when the last prize and the
    /// extras are paid.
    /// </summary>
    private int _digBoxCount = 0;

    /// <summary>
    /// Picks spent on damaging hits this session; sent with HitBox and subtracted from the player's
    /// total in UpdateUserDataLabels.
    /// </summary>
    int usePicks = 0;


    /// <summary>
    /// Reward tally, created on the first opened box; null means nothing was won, which CloseUI
    /// uses to pick its path.
    /// </summary>
    UIManager.PlayerRewards _rewards;

    List<int> _indexs;

    private GameObject leftArrow;//提示方向的左右上下箭头
    private GameObject rightArrow;

    private GameObject upArrow;
    private GameObject downArrow;


    public enum DirectionArrowEnum
    {
        None,
        Up,
        Down,
        Left,
        Right,
    }


    void Start()
    {
        _picksHave = Singleton<GameManger>.Instance.ThePlayer.picks;
        Transform backBtn = transform.Find("UIPanel/BackBtn");
        backBtn.GetComponent<Button>().onClick.AddListener(CloseUI);

        var ChangeBtn = transform.Find("UIPanel/ARSwitchBtn");
        ChangeBtn.GetComponent<Button>().onClick.AddListener(ARCameraSwitch);

        Transform punchBtn = transform.Find("Punch");
        punchBtn.GetComponent<Button>().onClick.AddListener(DoPunch);

        _partComp = transform.Find("/CanvasGameController/3DPanel/TreasureHunter").GetComponent<TreasureHunterPart>();
        _hunterAnimator = _partComp.HunterAnimator;
        _gyrCam = _partComp.GyroCamera;

        _picksRestLabel = transform.Find("UIPanel/RestNumber").GetComponent<Text>();
        _showUseOutPicks = transform.Find("UIPanel/UseOutPicksLabel").GetComponent<Text>();
        _showUseOutPicks.gameObject.SetActive(false);

        _picksRestLabel.text = _picksHave.ToString();

        _partComp.Show(true);

        // BoxesData must already be set by SetUI here, since its number of boxes is read.
        _partComp.InitNumber(BoxesData.number);

        leftArrow = transform.Find("Left").gameObject;
        rightArrow = transform.Find("Right").gameObject;
        upArrow = transform.Find("Up").gameObject;
        downArrow = transform.Find("Down").gameObject;
        _gyroSys = _partComp.GyroCamera.transform.GetComponent<GyroscopeSys>();

        _dcamera = transform.Find("CamBg").GetChild(0).GetComponent<CamBackGround>();


        HideArrow();

        this.HelpBtn = this.transform.Find("UIPanel/HelpBtn").GetComponent<Button>();
        this.HelpBtn.onClick.AddListener(
             () =>
             {
                 Singleton<UIManager>.Instance.ShowTutorial(EnumUIType.TreasureHunterUI);
             }
        );

        Singleton<UIManager>.Instance.SetCrossHairVisible(true);
    }

    GyroscopeSys _gyroSys;
    float lastCheck;
    /// <summary>
    /// Seconds between direction checks, so DirectionCheck runs about five times per second rather
    /// than every frame.
    /// </summary>
    float checkTime = 0.2f;
    CamBackGround _dcamera;
    Button HelpBtn;
    void Update()
    {
        if (Time.time - lastCheck >= checkTime)
        {
            DirectionCheck();
            lastCheck = Time.time;
        }
    }

    void OnDestroy()
    {
        Singleton<UIManager>.Instance.SetCrossHairVisible(false);
    }


    void DirectionCheck()
    {
        if (_gyroSys == null)
        {
            return;
        }
        bool check = false;

        // Each matching test below hides all arrows before showing its own, so the last match
        // wins: a point off the right edge and below the bottom shows only Down.
        Vector3 screenPoint = _gyroSys.TargetPosToScreen;// target position

        Debug.Log(screenPoint);
        if (screenPoint.x > Screen.width)
        {
            check = true;
            ShowDirectionArrow(DirectionArrowEnum.Right);
        }

        if (screenPoint.x < 0)
        {
            check = true;
            ShowDirectionArrow(DirectionArrowEnum.Left);
        }

        // Up triggers above 85% of the screen height rather than at the top edge; with a height of
        // 1000, y of 851 already shows Up.
        if (screenPoint.y > Screen.height * 0.85f)
        {
            check = true;
            ShowDirectionArrow(DirectionArrowEnum.Up);
        }

        if (screenPoint.y < 0)
        {
            check = true;
            ShowDirectionArrow(DirectionArrowEnum.Down);
        }

        if (!check)
        {
            HideArrow();
        }
    }

    public override EnumUIType GetUIType()
    {
        return EnumUIType.TreasureHunterUI;
    }

    /// <summary>
    /// 关闭UI
    /// </summary>
    void CloseUI()
    {
        Singleton<UIManager>.Instance.CloseUI(GetUIType());

        _partComp.Hide();

        if (_rewards == null)
        {
            Singleton<UIManager>.Instance.CloseUI(GetUIType());
            // No box opened: picks are reported only if some were spent, with an empty index list.
            if (usePicks > 0)
            {
                Singleton<NetManager>.Instance.HitBox(BoxesData.id, this.usePicks, new List<int>());
            }
        }
        else 
        {
            // A box opened: the spent picks and opened indices go to the server and the reward
            // screen gets the tally.
            Singleton<NetManager>.Instance.HitBox(BoxesData.id, this.usePicks, _indexs);
            Singleton<UIManager>.Instance.CloseUI(GetUIType());
            Singleton<UIManager>.Instance.OpenUI(EnumUIType.PlayerRewardUI, _rewards);
        }
        // The box is removed from the map on every close, whether or not it was dug.
        Clear();
    }

    void ARCameraSwitch()
    {
        _dcamera.SwitchCamMode();
    }

    void DoPunch()
    {
        DoHitCheck();
        Singleton<UIManager>.Instance.DoPunchAnimation();
        _hunterAnimator.SetTrigger("DoPunch");

    }

    /// <summary>
    /// Ray cast nearest target and do damage for it.
    /// Do open box is damage is out of box's hp.
    /// </summary>
    void DoHitCheck()
    {
        RaycastHit hit;
        // Casts 1000 units along the gyroscope camera's view, hitting only objects on GyroLayer.
        if (Physics.Raycast(_gyrCam.transform.position, _gyrCam.transform.forward, out hit, 1000f, 1 << LayerMask.NameToLayer("GyroLayer")))
        {
            var rootObj = hit.collider.gameObject;
            if (rootObj.tag == "GoldMine")
            {
                int index = -1;
                // Cells are named by a one-based number; ShowRewards gets it minus one, so a cell
                // named 3 reads prize slot 2.
                int.TryParse(rootObj.name, out index);
                if (index == -1) { Debug.Log("Error ..."); return; }
                if (IsCanDig())
                {
                    bool ifOpenBox;
                    // DoDamage reports whether the hit took effect and, through ifOpenBox, whether
                    // this hit opened the box.
                    var needParticle = rootObj.transform.GetComponent<GoldMineCell>().DoDamage(out ifOpenBox);
                    
                    if(needParticle)
                    {
                        UsePick();
                        this.usePicks++;

                        DDOLSingleton<UIAudioManager>.Instance.PlayUISound(UIAudioManager.UIAudioType.Punch, 0.15f);

                        if (ifOpenBox) // reward;
                        {
                            _digBoxCount++;
                            ShowRewards(index - 1);
                        }
                    }
                }
                else//user do not have pick to dig
                {
                    // No picks left: the warning shows, the 3D scene is hidden and the shop opens
                    // with the argument Picks.
                    _showUseOutPicks.gameObject.SetActive(true);
                    HideGameObjects();
                    Singleton<UIManager>.Instance.OpenUI(EnumUIType.ShopUI, "Picks");
                }
            }
        }
        else
        {
            if (_picksHave < 1)
            {
                Singleton<UIManager>.Instance.OpenUI(EnumUIType.ShopUI, "Picks");
            }
        }
    }

    void ShowRewards(int index)
    {
        // The index is recorded before the count check, so it is sent to the server even for a box
        // past the expected number.
        if (this._indexs == null)
        {
            this._indexs = new List<int>();
        }
        this._indexs.Add(index);

        if (this._rewards == null)
        {
            this._rewards = new UIManager.PlayerRewards();
        }
        // Once more boxes are opened than BoxesData.number, no further prizes are added.
        if (this.BoxesData.number < this._digBoxCount) return;
        this._rewards.balls += this.BoxesData.prize_ball[index];
        this._rewards.candy += this.BoxesData.prize_candy[index];
        this._rewards.exps += this.BoxesData.prize_exp[index];
        // The box that brings the count to BoxesData.number also adds the extras and closes the
        // screen; with number 3, the third opened box does this.
        if (this.BoxesData.number == this._digBoxCount)
        {
            this._rewards.extra_balls = this.BoxesData.extra_ball;
            this._rewards.extra_candy = this.BoxesData.extra_candy;
            this._rewards.extra_exps = this.BoxesData.extra_exp;
            CloseUI();
        }
    }

    /// <summary>
    /// 检查能不能打
    /// </summary>
    /// <returns></returns>
    bool IsCanDig()
    {
        if (_picksHave > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 用Pick 挖一次.
    /// </summary>
    void UsePick()
    {
        if (_picksHave <= 0)
        {
            Singleton<UIManager>.Instance.OpenUI(EnumUIType.ShopUI, "Picks");
        }
        else
        {
            UpdatePicks();
        }
    }

    void UpdatePicks()
    {
        _picksHave--;
        // Clamps a decrement from zero back to zero and shows the out-of-picks warning.
        if (_picksHave < 0)
        {
            _picksHave = 0;
            _showUseOutPicks.gameObject.SetActive(true);
        }

        _picksRestLabel.text = _picksHave.ToString();
    }

    public void UpdatePlayerData()
    {
        _partComp.Show(false);
    }


    /// <summary>
    /// 隐藏挖宝物和小矿镐
    /// </summary>
    void HideGameObjects()
    {
        _partComp.Hide();
       
    }
    /// <summary>
    /// 显示挖宝物和小矿镐
    /// </summary>
    void ShowGameObjects()
    {
        _partComp.Show(true);
    }

    protected override void SetUI(params object[] uiParams)
    {
        base.SetUI(uiParams);
        GameObject obj = null;
        // Only a GameObject tagged Box is used; its MapObjectComponent.mapid keys
        // GameManger.MapBoxes, and Start later reads the result.
        foreach (var e in uiParams)
        {
            obj = e as GameObject;
            if (obj == null)
            {
                continue;
            }
            if (obj.tag == "Box")
            {
                var mcomp = obj.GetComponent<MapObjectComponent>();
                int mapid = mcomp.mapid;
                BoxesData = Singleton<GameManger>.Instance.MapBoxes[mapid];
                if (BoxesData == null) { Debug.Log("Error ! The Wolrd map do not have this Box data info."); }
            }
        }
    }

    void Clear()
    {
        Singleton<GameManger>.Instance.RemoveMapObject(MapObjectType.Box, BoxesData.id);
    }


    void ShowDirectionArrow(DirectionArrowEnum dir)
    {
        // Clearing first keeps at most one arrow visible; None leaves all hidden.
        HideArrow();

        switch (dir)
        {
            case DirectionArrowEnum.Up:
                upArrow.SetActive(true);
                break;
            case DirectionArrowEnum.Down:
                downArrow.SetActive(true);
                break;
            case DirectionArrowEnum.Left:
                leftArrow.SetActive(true);
                break;
            case DirectionArrowEnum.Right:
                rightArrow.SetActive(true);
                break;
        }


    }

    void HideArrow()
    {
        upArrow.SetActive(false);
        downArrow.SetActive(false);
        leftArrow.SetActive(false);
        rightArrow.SetActive(false);
    }


    public override void UpdateUserDataLabels()
    {
        // Recomputes picks from the player's current total minus those spent here, so a shop
        // purchase shows up: a total of 10 with 4 used gives 6.
        this._picksHave = Singleton<GameManger>.Instance.ThePlayer.picks - this.usePicks;
        this._picksRestLabel.text = this._picksHave.ToString();
        if (_picksHave > 0)
        {
            this._showUseOutPicks.gameObject.SetActive(false);
        }
        this._partComp.Show();

    }

}
