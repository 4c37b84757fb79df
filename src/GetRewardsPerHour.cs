/*
 * Shows the balls, candy, and boots or lures from an hourly gift, and closes when the button is
 * pressed. SetUI stores the GiftPerHour given as its only parameter, and Start fills the labels
 * from it. Start closes the window at once if no gift has been set by then. When isLure is set,
 * the third label shows lures and the image switches to a lure sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;

public class GetRewardsPerHour : BaseUI
{
    // Unity
    public Button GetBtn;
    public Text CandyLabel;
    public Text BallsLabel;
    public Text BootOrLureLabel;
    public Image LureImg;

    GiftPerHour gift;

    void Start()
    {
        // locate memeber
        if (gift == null)
        {
            UIManager.Instance.CloseUI(GetUIType());
            return;
        }
        int ball = gift.balls;
        int candy = gift.candy;
        int boot = gift.boots;
        if (gift.isLure)
        {
            string path = "UIImage/gift/77";
            LureImg.sprite = Resources.Load<Sprite>(path);
            boot = gift.lures;
        }
        this.BallsLabel.text = "+" + ball.ToString();
        this.CandyLabel.text = "+" + candy.ToString();
        this.BootOrLureLabel.text = "+" + boot.ToString();
        GetBtn.onClick.AddListener(()=>{
            UIManager.Instance.CloseUI(GetUIType());
        });
    }

    public override EnumUIType GetUIType()
    {
        return EnumUIType.GiftUI;
    }

    protected override void SetUI(params object[] uiParams)
    {
        base.SetUI(uiParams);
        // Any other parameter count is logged and leaves gift unset, so Start closes the window.
        if (uiParams.Length != 1)
        {
            UnityEngine.Debug.Log("Error!!!");
            return;
        }
        gift = uiParams[0] as GiftPerHour;
    }
}
