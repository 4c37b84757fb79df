/*
 * Character screen that shows gold, cups, level progress, the player's name and a 3D model of the
 * player's role. Start wires the buttons and fills the labels from GameManger's player, and
 * UpdateUserDataLabels refreshes the same labels later. OpenChangeRoleUI and OpenMainPanel switch
 * between the main panel and ChangeRoleView. Returning to the main panel rebuilds the model from
 * the player's model index. Level progress is measured against the level thresholds stored in
 * UserLevelInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using Beltera;
using XHFrameWork;

public class CharactorUIView : BaseUI
{
    // Unity
    public Text GoldText;
    public Button AddCoinBtn;
    public ChangeRoleView ChanRoleView;
    public Slider PlayerLevelSlider;
    public Text LevelLabel;
    public Text LevelInfo;
    public Text CupsNumber;
    public Button ChangeRole;
    public InputField PlayerName;
    public GameObject MainPanel;
    public Button SavePlayerName;
    public Button CloseBtn;
    // Member
    Transform ChaParent;
    void Start()
    {
        // SetPlayerModel parents the model here, so this lookup must run before the SetPlayerModel
        // call below.
        ChaParent = this.transform.Find("BackImg/Character");
        ChangeRole.onClick.AddListener(OpenChangeRoleUI);
        Player player = GameManger.Instance.ThePlayer;
        PlayerName.text = GameManger.Instance.ThePlayer.name;
        AddCoinBtn.onClick.AddListener(()=>{
            UIManager.Instance.OpenUI(EnumUIType.BuyGoldUI);
        });
        SetCups(player.cups);
        SetPlayerModel();
        UpdateLevelExp();
        SetGold(GameManger.Instance.ThePlayer.gold);
        SavePlayerName.onClick.AddListener(SavePlayerNameHandler);
        CloseBtn.onClick.AddListener(() => {
            UIManager.Instance.CloseUI(EnumUIType.CharacterUI);
        });
    }

    private void SetGold(int gold)
    {
        // A negative amount leaves the label showing its previous value.
        if (gold < 0) return;
        GoldText.text = gold.ToString();
    }

    void SavePlayerNameHandler()
    {
        // Only an empty string is rejected; a name made only of spaces is still saved and sent.
        if (PlayerName.text != string.Empty)
        {
            GameManger.Instance.ThePlayer.name = PlayerName.text;
            NetManager.Instance.ChangeName(PlayerName.text);
        }
    }

    public override EnumUIType GetUIType()
    {
        return EnumUIType.CharacterUI;
    }
    // Look the chageView
    // Hide the MainPanel
    void OpenChangeRoleUI()
    {
        MainPanel.SetActive(false);
        ChanRoleView.transform.gameObject.SetActive(true);
    }

    // Open the mainpanel
    // Close the change role panel
    public void OpenMainPanel()
    {
        MainPanel.SetActive(true);
        //get the cur role Model
        ChanRoleView.transform.gameObject.SetActive(false);
        SetPlayerModel();
    }

    /// <summary>
    /// Experience above the current level's threshold is shown against the width of the next step;
    /// at level 2 with 150 exp and thresholds of 100 for level 2 and 250 for level 3, the label
    /// reads "50/150".
    /// </summary>
    void UpdateLevelExp()
    {
        Player player = GameManger.Instance.ThePlayer;
        int level = player.level;
        int value = player.exp;
        int max = 0;
        if (level > 0)
        {
            int index = GameManger.Instance.UserLevelInfo.Count;
            // At level 1 the raw exp is shown without subtracting a threshold.
            if (level == 1)
            {

            }
            else
            {
                value = value - GameManger.Instance.UserLevelInfo[level];
            }

            // Past the last level, the step between the entries at Count-1 and Count is used as
            // the maximum.
            if (level < GameManger.Instance.UserLevelInfo.Count)
            {
                max = GameManger.Instance.UserLevelInfo[level + 1] - GameManger.Instance.UserLevelInfo[level];
            }
            else
            {
                max = GameManger.Instance.UserLevelInfo[index] - GameManger.Instance.UserLevelInfo[index - 1];
            }
        }
        else if (level == 0)
        {
            max = GameManger.Instance.UserLevelInfo[1];
        }
        SetLevel(level, value, max);
    }

    public void SetLevel(int level, int value, int max)
    {
        LevelLabel.text = "LV " + level.ToString();
        LevelInfo.text = value.ToString() + "/" + max.ToString();
        PlayerLevelSlider.minValue = 0;
        PlayerLevelSlider.maxValue = max;

        PlayerLevelSlider.value = value;
    }

    public void SetCups(int cups)
    {
        CupsNumber.text = cups.ToString();
    }

    public void SetPlayerModel()
    {
        int roleId = GameManger.Instance.ThePlayer.model;
        GameObject rolePrefab = GameManger.Instance.LoadPrefab(MapObjectType.Npc, roleId);
        if (rolePrefab == null)
        {
            UnityEngine.Debug.LogError("Error !!!");
            return;
        }
        GameObject newSelectRole = GameObject.Instantiate(rolePrefab);
        newSelectRole.GetComponent<CharecterChangeCloth>().SetCloth(roleId);
        // Destroy takes effect at the end of the frame, and only the first child is removed, so at
        // most one old model is replaced per call.
        if (ChaParent.childCount > 0)
        {
            // The chacater must be the only one
            Destroy(ChaParent.GetChild(0).gameObject);
        }
        newSelectRole.transform.parent = ChaParent;
        newSelectRole.transform.localPosition = new Vector3(0, 0, -100);
        newSelectRole.transform.localScale = new Vector3(20.0f, 20.0f, 20.0f);
        newSelectRole.AddComponent<DragRotateObject>();

        UtilLayerTags.SetLayer(newSelectRole.transform, "UI");
    }

    /// <summary>
    /// Updates the field and the stored name locally, without notifying the server.
    /// </summary>
    void SetPlayerName(string name)
    {
        PlayerName.text = name;
        GameManger.Instance.ThePlayer.name = name;
    }

    /// <summary>
    /// Refreshes the labels only; the 3D model is left as it is.
    /// </summary>
    public override void UpdateUserDataLabels()
    {
        Player player = GameManger.Instance.ThePlayer;
        PlayerName.text = GameManger.Instance.ThePlayer.name;
        SetCups(player.cups);
        UpdateLevelExp();
        SetGold(player.gold);
        base.UpdateUserDataLabels();
    }
}
