/*
 * Shows the experience, candy and ball rewards, plus their extra amounts, passed in as a
 * PlayerRewards object. Closing returns to MainUI.
 */
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;
using Beltera;

public class RewardUIView : BaseUI {

    public Text expLabel;
    public Text candyLabel;
    public Text ballLabel;
    public Text extral_expLabel;
    public Text extral_candyLabel;
    public Text extral_ballLabel;

    UIManager.PlayerRewards _rewards = null;

    void Start ()
    {
        Button closeBtn = this.transform.Find ("CloseButton").GetComponent<Button> ();
        closeBtn.onClick.AddListener (CloseUI);

        // Labels are filled only if SetUI supplied a rewards object; otherwise they keep the
        // prefab text.
        if(_rewards != null)
        {
            UpdateLabels();
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        	
	}

    public override EnumUIType GetUIType()
    {
        return EnumUIType.PlayerRewardUI;
    }

    protected override void SetUI(params object[] uiParams)
    {
        // Only a single parameter is taken; any other count leaves _rewards null.
        if(uiParams.Length == 1)
        {
            _rewards = uiParams[0] as UIManager.PlayerRewards;
        }
    }

    void UpdateLabels()
    {
        expLabel.text = "+" + _rewards.exps.ToString();
        candyLabel.text = "+" + _rewards.candy.ToString();
        ballLabel.text = "+" + _rewards.balls.ToString();
        extral_expLabel.text = "+" + _rewards.extra_exps.ToString();
        extral_candyLabel.text = "+" + _rewards.extra_candy.ToString();
        extral_ballLabel.text = "+" + _rewards.extra_balls.ToString();
    }

    /// <summary>
    /// Closing this panel also opens MainUI, so the reward screen leads back to the main view.
    /// </summary>
    void CloseUI()
    {
        UIManager.Instance.CloseUI (GetUIType ());
        UIManager.Instance.OpenUI(EnumUIType.MainUI);
    }
}
