/*
 * Shows the player's monsters as a scrollable bag list and as three battle-team slots, and opens
 * the detail view for whichever cell is clicked. Start builds the bag cells once from
 * GameManger.Instance.UserMonsters, skipping team members, and fills the team slots from the
 * player's mon1 to mon3. Later UpdateUserDataLabels calls reconcile both against the current data.
 * Each cell's GameObject name is its monster id as a string, and OnPetClick parses that name back
 * to look the monster up. Bag cells are kept in bagDic by id and reordered through sortList by
 * combat power.
 */
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;
using System.Collections.Generic;
using Beltera;

public class PetBagUIView : BaseUI
{
    public ScrollRect PetsScrollView;
    public GameObject PetCellPrefab;
    public PetBagCell[] PetTeam;

    /// <summary>
    /// Bag cells keyed by monster id; holds only monsters outside the battle team.
    /// </summary>
    Dictionary<int, PetBagCell> bagDic;
    /// <summary>
    /// Working copy of bagDic's cells, rebuilt before each DoSort so the list order can be turned
    /// into sibling order.
    /// </summary>
    List<PetBagCell> sortList;

    void Start()
    {
        //关闭按钮
        Button closeBtn = transform.Find("ExitBtn").GetComponent<Button>();
        closeBtn.onClick.AddListener(() =>
        {
            UIManager.Instance.CloseUI(GetUIType());
        });

        InitBagPets();
        InitTeam();
    }

    void InitTeam()
    {
        Player player = GameManger.Instance.ThePlayer;
        // Team ids from the player's three slots; -1 marks an empty slot.
        int[] teamIds = new int[]
        {
            player.mon1,
            player.mon2,
            player.mon3
        };

        for (int i = 0; i < teamIds.Length; i++)
        {
            PetBagCell cell = PetTeam[i].GetComponent<PetBagCell>();
            // InitTeam runs once from Start, so each slot, an empty one too, gets exactly one click
            // listener; UpdateTeam re-targets slots only by renaming them.
            cell.ClickBtn.onClick.AddListener(() => {
                OnPetClick(cell.gameObject);
            });
            // An empty slot is hidden but keeps its listener, so filling it later only needs a
            // rename and SetPet.
            if (teamIds[i] == -1)
            {
                PetTeam[i].Hide();
            }
            else
            {
                // The name carries the id that OnPetClick parses, so it must be set before the
                // slot can be clicked.
                cell.gameObject.name = teamIds[i].ToString();
                cell.SetPet(GameManger.Instance.UserMonsters[teamIds[i]]);
            }
        }
    }

    void InitBagPets()
    {
        bagDic = new Dictionary<int, PetBagCell>();

        Dictionary<int, Monster>.ValueCollection monsters = GameManger.Instance.UserMonsters.Values;
        // Content height grows by about 120 units per monster on top of 500, e.g. 6 monsters give
        // 6 * 0.333333 * 360 + 500 ≈ 1220. The count includes team members even though they get no
        // bag cell.
        float height = monsters.Count * 0.333333f * 360 + 500;

        Player player = GameManger.Instance.ThePlayer;
        foreach (Monster mon in monsters)
        {
            // Team members appear only in the PetTeam slots, never in the bag.
            if (player.IsInBattleTeam(mon.id))
                continue;

            GameObject cellInstance = GameObject.Instantiate(PetCellPrefab);
            cellInstance.transform.parent = PetsScrollView.content;
            cellInstance.transform.localScale = new Vector3(1, 1, 1);
            cellInstance.transform.localPosition = Vector3.zero;

            // The id name is what OnPetClick parses when this cell is clicked.
            cellInstance.name = mon.id.ToString();
            PetBagCell bagCell = cellInstance.GetComponent<PetBagCell>();
            bagCell.ClickBtn.onClick.AddListener(() => {
                OnPetClick(cellInstance.gameObject);
            });

            bagCell.SetPet(mon);

            // Add throws on a repeated key, but ids come from dictionary keys here, so each
            // appears once.
            bagDic.Add(mon.id, bagCell);
        }

        // The sorted copy drives the sibling order that the layout uses to place the cells.
        sortList = new List<PetBagCell>(bagDic.Values);
        DoSort();

        PetsScrollView.content.sizeDelta = new Vector2(PetsScrollView.content.sizeDelta.x, height);
    }

    /// <summary>
    /// Reconciles the cells with UserMonsters: ids collected in keptIds stay, and every other cell
    /// is destroyed afterwards.
    /// </summary>
    void UpdatePets()
    {
        Dictionary<int, Monster>.ValueCollection monsters = GameManger.Instance.UserMonsters.Values;
        List<int> keptIds = new List<int>();

        Player player = GameManger.Instance.ThePlayer;
        foreach (Monster mon in monsters)
        {
            // Team membership decides whether an existing cell survives and whether a missing one
            // is created.
            bool isInTeam = player.IsInBattleTeam(mon.id);

            PetBagCell cell;
            if (bagDic.TryGetValue(mon.id, out cell))
            {
                // A cell whose monster joined the team is destroyed here, but its id is not added
                // to keptIds, so the pass below removes its dictionary entry.
                if (isInTeam)
                {
                    GameObject.Destroy(cell.gameObject);
                }
                else
                {
                    cell.UpdateData(mon);
                    keptIds.Add(mon.id);
                }
            }
            else
            {
                // Team monsters without a bag cell need nothing, and leaving them out of keptIds
                // is harmless because bagDic has no entry for them.
                if (isInTeam)
                    continue;

                GameObject cellInstance = GameObject.Instantiate(PetCellPrefab);
                cellInstance.transform.parent = PetsScrollView.content;
                cellInstance.transform.localScale = new Vector3(1, 1, 1);
                cellInstance.transform.localPosition = Vector3.zero;

                cellInstance.name = mon.id.ToString();
                PetBagCell bagCell = cellInstance.GetComponent<PetBagCell>();
                bagCell.ClickBtn.onClick.AddListener(() => {
                    OnPetClick(cellInstance.gameObject);
                });

                bagCell.SetPet(mon);

                bagDic.Add(mon.id, bagCell);
                keptIds.Add(mon.id);
            }
        }

        // Keys are copied first because entries are removed from bagDic inside the loop.
        List<int> allIds = new List<int>(bagDic.Keys);
        foreach (int key in allIds)
        {        
            // Any id not confirmed above, whether it left UserMonsters or joined the team, is
            // dropped here.
            if(!keptIds.Contains(key))
            {
                PetBagCell cell;
                if (bagDic.TryGetValue(key, out cell))
                {
                    GameObject.Destroy(cell.gameObject);
                    bagDic[key] = null;
                    bagDic.Remove(key);
                }
            }
        }

        sortList.Clear();
        // sortList is rebuilt from the surviving cells so DoSort never sees a removed entry.
        sortList = new List<PetBagCell>(bagDic.Values);
        DoSort();

        // Same height rule as InitBagPets, recomputed from the current monster count.
        PetsScrollView.content.sizeDelta = new Vector2(PetsScrollView.content.sizeDelta.x, monsters.Count * 0.333333f * 360 + 500);
    }

    void DoSort()
    {
        // Comparing y to x gives descending order: the highest PetCP comes first.
        sortList.Sort(delegate(PetBagCell x, PetBagCell y)
        {
            return y.PetCP.CompareTo(x.PetCP);
        });

        int index = 0;
        foreach (PetBagCell cell in sortList)
        {
            // Sibling index 0 is the first child, so the strongest monster is placed first by the
            // content's layout.
            cell.transform.SetSiblingIndex(index++);
        }

        // Forces the scroll view to refresh after the children were reordered.
        PetsScrollView.Rebuild(CanvasUpdate.PostLayout);
    }

    public override EnumUIType GetUIType()
    {
        return EnumUIType.PetBagUI;
    }

    void OnPetClick(GameObject sender)
    {
        // int.Parse throws if a cell's name is not an id; every cell here is named from an id
        // before it gets a listener.
        int id = int.Parse(sender.name);
        UIManager.Instance.OpenUI(EnumUIType.PetUI, GameManger.Instance.UserMonsters[id]);
    }

    void UpdateTeam()
    {
        Player player = GameManger.Instance.ThePlayer;
        int[] teamIds = new int[]
        {
            player.mon1,
            player.mon2,
            player.mon3
        };

        for (int i = 0; i < teamIds.Length; i++)
        {
            if (teamIds[i] == -1)
            {
                PetTeam[i].Hide();
            }
            else
            {
                // Show is needed because the slot may have been hidden while it was empty.
                PetTeam[i].Show();
                PetBagCell cell = PetTeam[i].GetComponent<PetBagCell>();
                // Renaming re-targets the click listener that InitTeam added, so it opens the new
                // monster.
                cell.gameObject.name = teamIds[i].ToString();
                cell.SetPet(GameManger.Instance.UserMonsters[teamIds[i]]);
            }
        }
    }

    #region implemented abstract members of BaseUI

    public override void UpdateUserDataLabels()
    {
        base.UpdateUserDataLabels();

        // The team is refreshed before the bag, matching the order Start uses.
        UpdateTeam();
        UpdatePets();
    }

    #endregion
}
