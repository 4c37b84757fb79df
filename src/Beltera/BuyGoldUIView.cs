/*
 * Screen for buying gold through in-app purchases or watching an ad. Start wires the buttons: the
 * first six entries of BuyGoldButtons each pass a fixed product id string to IAPManager.Purchase,
 * the ad button asks AdManager for a rewarded ad, and the exit button closes this screen. The gold
 * label is found by path and must be set before UpdateUserDataLabels runs. The restore button gets
 * its listener but is then hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;

namespace Beltera
{
    public class BuyGoldUIView : BaseUI
    {
        private Text goldLabel;
        public Button RestoreBtn;
        public Button[] BuyGoldButtons;
        void Start()
        {
            Button exit = transform.Find("ExitBtn").GetComponent<Button>();
            exit.onClick.AddListener(OpenMainUI);
            // Must come before the call to UpdateUserDataLabels below, which writes to this label.
            goldLabel = transform.Find("GoldBtn/Text").GetComponent<Text>();
            transform.Find("AdsBtn/Button")
                .GetComponent<Button>()
                .onClick.AddListener(delegate
                {
                    // Requests an ad with the AdButton reward type and an argument of 0.
                    AdManager.Instance.ShowAd(AdRwardType.AdButton, 0);
                });
            UpdateUserDataLabels();
            RestoreBtn.onClick.AddListener(Restore);
            // Hidden straight after wiring, so Restore can only run if something later shows the
            // button again.
            RestoreBtn.gameObject.SetActive(false);
            // BuyGoldButtons needs at least six entries in the inspector, or indexing here throws.
            BuyGoldButtons[0].onClick.AddListener(buy0);
            BuyGoldButtons[1].onClick.AddListener(buy1);
            BuyGoldButtons[2].onClick.AddListener(buy2);
            BuyGoldButtons[3].onClick.AddListener(buy3);
            BuyGoldButtons[4].onClick.AddListener(buy4);
            BuyGoldButtons[5].onClick.AddListener(buy5);
        }
        public override EnumUIType GetUIType()
        {
            return EnumUIType.BuyGoldUI;
        }
        private void OpenMainUI()
        {
            // Only closes this screen; it opens nothing.
            UIManager.Instance.CloseUI(EnumUIType.BuyGoldUI);
        }
        public override void UpdateUserDataLabels()
        {
            goldLabel.text = GameManger.Instance.ThePlayer.gold.ToString();
            base.UpdateUserDataLabels();
        }

        void Restore() 
		{
		    IAPManager.Instance.RestoreTranactions ();
		}

		void buy0() 
		{
			IAPManager.Instance.Purchase ("100gold");
		}
        void buy1()
        {
            IAPManager.Instance.Purchase("600gold");
        }
        void buy2()
        {
            IAPManager.Instance.Purchase("13500gold");
        }
        void buy3()
        {
            IAPManager.Instance.Purchase("2800gold");
        }
        void buy4()
        {
            IAPManager.Instance.Purchase("7500gold");
        }
        void buy5()
        {
            IAPManager.Instance.Purchase("18000gold");
        }
    }
}
