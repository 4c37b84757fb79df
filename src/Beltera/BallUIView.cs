/*
 * Shows the player's gold, picks, candy and balls, and wires the buttons that lead to the other
 * screens. Start looks up the child buttons by name, so a renamed or missing child makes Find
 * return null and the listener setup throws there. Every button only asks UIManager to open or
 * close a screen by its EnumUIType. UpdateUserDataLabels copies the current player values into the
 * labels, and Start calls it once so the labels are filled on first display.
 */
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;

namespace Beltera
{
	public class BallUIView:BaseUI 
	{
        /// <summary>
        /// Assigned in the inspector rather than found by name like the other buttons.
        /// </summary>
        public Button SettingBtn;
		public Text GoldText;
		public Text Picks;
        public Text Balls;
        public Text Candy;
        // Use this for initialization
        void Start () 
		{
			Button exit = transform.Find ("ExitBtn").GetComponent<Button>();
			exit.onClick.AddListener(CloseUI);

			Button balls = transform.Find ("BallBtn").GetComponent<Button>();
			balls.onClick.AddListener(OpenPetUI);

			Button shopBtn = transform.Find ("ShopBtn").GetComponent<Button> ();
			shopBtn.onClick.AddListener(OpenShopUI);

            SettingBtn.onClick.AddListener(()=> {
                Singleton<UIManager>.Instance.OpenUI(EnumUIType.SettingUI);
            });
			// CoinBtn and AddCoin both open the gold purchase screen.
			transform.Find ("CoinBtn")
				.GetComponent<Button> ().onClick.AddListener (OpenAddCoinUI);
            transform.Find("AddCoin")
                .GetComponent<Button>().onClick.AddListener(OpenAddCoinUI);
            transform.Find("HelpBtn")
                .GetComponent<Button>().onClick.AddListener(delegate {
                    // Passes this view's own type, BallUI, so the tutorial matches the screen it
                    // was opened from.
                    Singleton<UIManager>.Instance.ShowTutorial(GetUIType());
                });
            UpdateUserDataLabels();
        }

		public override EnumUIType GetUIType ()
		{
			return EnumUIType.BallUI;
		}
		private void CloseUI()
		{
			UIManager.Instance.CloseUI (EnumUIType.BallUI);
		}

		private void OpenShopUI() 
		{
			UIManager.Instance.OpenUI (EnumUIType.ShopUI);
		}

		private void OpenPetUI() 
		{
			UIManager.Instance.OpenUI (EnumUIType.PetBagUI);
		}

		private void OpenAddCoinUI() 
		{
			UIManager.Instance.OpenUI (EnumUIType.BuyGoldUI);
		}
        public override void UpdateUserDataLabels()
        {
            // Reads GameManger.Instance.ThePlayer again for each label, so it needs a player to
            // exist before Start runs.
            GoldText.text = GameManger.Instance.ThePlayer.gold.ToString();
            Picks.text = GameManger.Instance.ThePlayer.picks.ToString();
            Candy.text = GameManger.Instance.ThePlayer.candy.ToString();
			Balls.text = GameManger.Instance.ThePlayer.balls.ToString();
            base.UpdateUserDataLabels();
        }
    }
}
