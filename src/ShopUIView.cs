/*
 * Runs the shop panel: shows the player's gold, opens the gold-purchase and ad flows, and handles
 * item buttons. Each item button passes Buy a string in the form Type_Amount_Gold. Gold is checked
 * and deducted locally before the purchase is sent to the server.
 */
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;
using Beltera;

public class ShopUIView : BaseUI
{
    /// <summary>
    /// Names must match the first part of the Buy strings, since Enum.Parse reads that text.
    /// </summary>
    public enum ShopItemEnum
    {
        Book = 0,
        Lure = 1,
        Ball = 2,
        Boot = 3,
        Pick = 4,
    }

    Text _goldText;

    void Start()
    {
        Button exitBtn = transform.Find("ExitBtn").GetComponent<Button>();
        exitBtn.onClick.AddListener(CloseUI);

        Button addCoin = transform.Find("AddCoin").GetComponent<Button>();
        addCoin.onClick.AddListener(() =>
        {
            UIManager.Instance.OpenUI(EnumUIType.BuyGoldUI);
        });

        Button goldBtn = transform.Find("GoldBtn").GetComponent<Button>();
        goldBtn.onClick.AddListener(() =>
        {
            UIManager.Instance.OpenUI(EnumUIType.BuyGoldUI);
        });

        // _goldText must be found before UpdateUserDataLabels runs, which Start does next.
        _goldText = transform.Find("GoldBtn/Text").GetComponent<Text>();

        Button adBtn = transform.Find("AdsBtn/Button").GetComponent<Button>();
        adBtn.onClick.AddListener(() => {
            AdManager.Instance.ShowAd(AdRwardType.AdButton, 0);
        });

        UpdateUserDataLabels();

    }


    public override EnumUIType GetUIType()
    {
        return EnumUIType.ShopUI;
    }

    void CloseUI()
    {
        UIManager.Instance.CloseUI(EnumUIType.ShopUI);
    }

    /// <summary>
    /// For example, "Book_10_200" splits into type Book, amount 10 and cost 200. A string without
    /// two underscores, or with a type that is not a ShopItemEnum name, throws.
    /// </summary>
    public void Buy(string info)
    {
        int firstIndex = info.IndexOf('_', 0);
        string type = info.Substring(0, firstIndex);

        int secIndex = info.IndexOf('_', firstIndex + 1);
        string buyNumber = info.Substring(firstIndex + 1, secIndex - firstIndex - 1);

        string usegold = info.Substring(secIndex + 1);

        ShopItemEnum itemType = (ShopItemEnum)System.Enum.Parse(typeof(ShopItemEnum), type);
        int addVal = int.Parse(buyNumber);
        int useGold = int.Parse(usegold);

        int myGolds = GameManger.Instance.ThePlayer.gold;
        // Without enough gold nothing is bought and the gold purchase screen opens instead.
        if (myGolds < useGold)
        {
            UIManager.Instance.OpenUI(EnumUIType.BuyGoldUI);
        }
        else
        {
            // Gold is reduced locally and the label refreshed before the server Store call for the
            // matching item key.
            GameManger.Instance.ThePlayer.gold = GameManger.Instance.ThePlayer.gold - useGold;
            UpdateUserDataLabels();

            switch (itemType)
            {
                case ShopItemEnum.Ball:
                    NetManager.Instance.Store("balls", addVal);
                    break;
                case ShopItemEnum.Book:
                    NetManager.Instance.Store("expbooks", addVal);
                    break;
                case ShopItemEnum.Boot:
                    NetManager.Instance.Store("shoes", addVal);
                    break;
                case ShopItemEnum.Lure:
                    NetManager.Instance.Store("bait", addVal);
                    break;
                case ShopItemEnum.Pick:
                    NetManager.Instance.Store("picks", addVal);
                    break;
            }
        }
    }

    public override void UpdateUserDataLabels()
    {
        _goldText.text = GameManger.Instance.ThePlayer.gold.ToString();

        base.UpdateUserDataLabels();
    }

    /// <summary>
    /// Parses a button string the same way as Buy, but only logs the three parts.
    /// </summary>
    public void DebugButtonInfo(string info)
    {
        int firstIndex = info.IndexOf('_', 0);
        string type = info.Substring(0, firstIndex);

        int secIndex = info.IndexOf('_', firstIndex + 1);
        string buyNumber = info.Substring(firstIndex + 1, secIndex - firstIndex - 1);

        string usegold = info.Substring(secIndex + 1);

        Debug.Log("Type = " + type + ", buy number = " + buyNumber + ", use gold = " + usegold);
    }

}
