/*
 * Shows a countdown while a match is being searched for, then hands control back to FightUIView.
 * Call SetWait first to set the seconds and message, then StartCounting. The cancel button stops
 * the countdown and quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;
using Beltera;

public class SearchCountDown : MonoBehaviour {

	public FightUIView FightUIScript;

	//剩余时间
	public Text RestTimeLabel;

	public Button CancelButton;

	public Text InfoText;

    //匹配时间
    public float WaitSeconds = 5;

	/// <summary>
	/// 设置匹配时间和匹配提示文字
	/// </summary>
    /// <param name="seconds">Seconds.</param>
    /// <param name="info">Info.</param>
	public void SetWait(int seconds, string info) {
		this.WaitSeconds = seconds;
		InfoText.text = info;
	}

	/// <summary>
	/// For example, 5 seconds shows 5, 4, 3, 2, 1 one second apart, then opens the main panel.
	/// WaitSeconds reaches zero and stays there, so counting again without SetWait opens the panel
	/// at once.
	/// </summary>
	void Start() {
    	CancelButton.onClick.AddListener(DoCancel);
    }

	// 开始倒数
	public void StartCounting() {
		StartCoroutine("BeginCountDownTimer");
	}

	IEnumerator BeginCountDownTimer() {
		while (WaitSeconds>0) {
            RestTimeLabel.text = WaitSeconds.ToString();
            WaitSeconds--;
			yield return new WaitForSeconds(1f);
		}
		FightUIScript.OpenMainPanel();
	}

	void DoCancel() {
    	//停止匹配时间
    	StopCoroutine("BeginCountDownTimer");
    	// The coroutine is started by name so that it can be stopped by name here.
    	FightUIScript.Quit();
    }
}
