/*
 * Popup for one task level that shows its rewards and lets the player start the fight. SetPrize
 * must be called before Show to fill the labels and pick the level. While the popup is visible,
 * EventManager.BlockEventRecive stays true.
 */
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;
using Beltera;

public class TaskPopMenu : MonoBehaviour
{
    public Button ChallengeBtn;
    public Button CloseBtn;

    public Text LevelText;
    public Text CoinText;
    public Text BallText;
    public Text CandyText;

    /// <summary>
    /// Level from the last SetPrize, used by the challenge button.
    /// </summary>
    int level;
    
    // Use this for initialization
    void Start()
    {
        CloseBtn.onClick.AddListener(Hide);
        ChallengeBtn.onClick.AddListener(() =>
        {
            // The popup and task map are hidden before the task is fetched and FightUI opens with
            // this level.
            Hide();
            TaskMapManager.Instance.Hide();
            NetManager.Instance.FetchTask(level);
            UIManager.Instance.OpenUI(EnumUIType.FightUI, level , true);
        });
    }

    public void SetPrize(int level, int coin, int balls, int candy)
    {
        this.level = level;
        this.LevelText.text = "Level " + level.ToString();
        this.CoinText.text = "+" + coin.ToString();
        this.BallText.text = "+" + balls.ToString();
        this.CandyText.text = "+" + candy.ToString();

        // Only the level matching TaskMapManager's current level can be challenged; other levels
        // only show their rewards.
        if(TaskMapManager.Instance.CurLevel == level)
        {
            ChallengeBtn.gameObject.SetActive(true);
        }
        else
        {
            ChallengeBtn.gameObject.SetActive(false);
        }
    }

    public void Show()
    {
        this.gameObject.SetActive(true);

        // Event receiving is blocked while the popup is open; Hide clears the flag again.
        EventManager.BlockEventRecive = true;
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);

        EventManager.BlockEventRecive = false;
    }
}
