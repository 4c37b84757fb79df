/*
 * Builds the ranking window once, in Start: the exit button closes it by its own UI type, and each
 * entry of GameManger's RankingLists becomes a RankingRow prefab instance under List, filled
 * through its child labels.
 */
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;
using Beltera;

/// <summary>
/// The top players from sign-in, a row each under "List" (rank, name, level, cups, pets), and the
/// player's own rank in "MyRank".
/// </summary>
public class RankingListUIView : BaseUI
{
    void Start()
    {
        transform.Find("ExitBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            UIManager.Instance.CloseUI(GetUIType());
        });
        transform.Find("MyRank").GetComponent<Text>().text = GameManger.Instance.PlayerRank.ToString();

        Transform list = transform.Find("List");
        GameObject rowPrefab = Resources.Load<GameObject>("Prefabs/Cells/RankingRow");
        // Rows follow the order of RankingLists; nothing here sorts them, and an empty list leaves
        // List with no rows.
        foreach (RankingPlayer player in GameManger.Instance.RankingLists)
        {
            GameObject row = GameObject.Instantiate(rowPrefab);
            row.transform.SetParent(list);
            // SetParent keeps world scale by default, so the local scale is reset to one.
            row.transform.localScale = Vector3.one;
            // Rows are named by rank, e.g. "RankingListUI/List/1/Name".
            row.name = player.TopValue.ToString();
            string pets = string.Empty;
            foreach (RankingPetUnit pet in player.pets)
            {
                // Joins pets with commas, e.g. two pets give "A LV 3, B LV 5".
                pets += (pets == string.Empty ? string.Empty : ", ") + pet.name + " LV " + pet.level.ToString();
            }
            SetLabel(row, "Rank", player.TopValue.ToString());
            SetLabel(row, "Name", player.name);
            SetLabel(row, "Level", "LV " + player.level.ToString());
            SetLabel(row, "Cups", player.cups.ToString());
            SetLabel(row, "Pets", pets);
        }
    }

    void SetLabel(GameObject row, string child, string text)
    {
        row.transform.Find(child).GetComponent<Text>().text = text;
    }

    public override EnumUIType GetUIType()
    {
        return EnumUIType.RankingListUI;
    }
}
