/*
 * Builds a grid of selectable role cells in a scroll view and applies the chosen role to the
 * player. Start sizes the grid cells from the scroll rect's width and sets the content height. It
 * then creates one cell per role, each holding a clothed model on the UI layer, and stores every
 * cell by its index. SelectedRole tracks the current choice and resets the cell chosen before it.
 * The button then writes that index to the player's model, the avatar, the main panel and the
 * server.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Beltera;

public class ChangeRoleView : MonoBehaviour
{
    // Unity
    public ScrollRect RolesScrollRect;
    public GameObject RoleScrollViewCell;
    public CharactorUIView ChangeMainScript;
    public GridLayoutGroup Grid;
    public Button ChangeRoleBtn;
    // Member
    protected RectTransform contentTransform;

    protected RectTransform viewPointTransform;

    private MoveAvatar avatarMove;
    // What  is more clear to store the values of every cell,so that you can give a easy look
    protected Dictionary<int, RoleItemCell> _rolesDics = new Dictionary<int, RoleItemCell>();

    /// <summary>
    /// -1 means no role has been picked yet; the change button does nothing until SelectedRole sets
    /// a real index.
    /// </summary>
    private int originSelected = -1;

    void Start()
    {
        RectTransform rolesScrollRectTransForm = RolesScrollRect.transform.GetComponent<RectTransform>();
        avatarMove = this.transform.Find("/Avatar").GetComponent<MoveAvatar>();
        // Three columns share the width, with 20 units held back; for a width of 320 each cell is
        // 100 wide and, through the 1.2 ratio, 120 tall.
        float minCellSize = (rolesScrollRectTransForm.rect.width - 20) / 3;
        float cellSizeRatio = 1.2f;
        float finalHeight = minCellSize * cellSizeRatio;
        Grid.cellSize = new Vector2(minCellSize, finalHeight);
        // 22 roles fill 7 full rows plus one partial row, so 8 rows of (height + 10) set the scroll
        // height.
        int rolesCount = 22;
        int notDivisible = rolesCount % 3 == 0 ? 0 : 1;
        float finalScrollRectContentHeight = (rolesCount / 3 + notDivisible)*(finalHeight+10);
        RolesScrollRect.content.sizeDelta = new Vector2(RolesScrollRect.content.sizeDelta.x, finalScrollRectContentHeight);

        GameObject roleItemPrefab = Resources.Load<GameObject>("Prefabs/Role/Item");
        // Init the roleScorllView childs
        for (int i = 0; i < rolesCount; ++i)
        {
            GameObject roleitem = GameObject.Instantiate(roleItemPrefab);
            roleitem.transform.parent = RolesScrollRect.content;
            roleitem.transform.localScale = new Vector3(1, 1, 1);
            roleitem.transform.localPosition = Vector3.zero;

            GameObject rolePrefab = GameManger.Instance.LoadPrefab(MapObjectType.Npc, i);

            // The cell is registered before the null-prefab check, so a cell without a model can
            // still be reset by SelectedRole.
            _rolesDics.Add(i, roleitem.GetComponent<RoleItemCell>());

            roleitem.transform.name = i.ToString();
            if (rolePrefab == null)
            {
                UnityEngine.Debug.LogError("Error !!!");
                continue;
            }
            // A null prefab is logged and its cell stays without a model.
            GameObject newSelectRole = GameObject.Instantiate(rolePrefab);
            newSelectRole.GetComponent<CharecterChangeCloth>().SetCloth(i);
            newSelectRole.transform.parent = roleitem.transform.Find("GameObject");

            newSelectRole.transform.localPosition = Vector3.zero;
            // The model is scaled by 10 to fit inside the cell and is then moved onto the "UI"
            // layer.
            newSelectRole.transform.localScale = new Vector3(10.0f, 10.0f, 10.0f);
            UtilLayerTags.SetLayer(newSelectRole.transform, "UI");
        }
        this.ChangeRoleBtn.onClick.AddListener(() =>
        {
            if (originSelected != -1)
            {
                // The player's model must change before OpenMainPanel, because that call rebuilds
                // the preview from ThePlayer.model.
                GameManger.Instance.ThePlayer.model = originSelected;
                avatarMove.ChangeRole(originSelected);

                ChangeMainScript.OpenMainPanel();
                //通知服务器端角色换了。
                NetManager.Instance.ChangeModel(originSelected);
            }
        });
    }

    public void SelectedRole(int index)
    {
        // Picking the same index again changes nothing; picking 3 and then 5 resets cell 3 and
        // stores 5.
        if (originSelected != index)
        {
            if (originSelected != -1)
            {
                _rolesDics[originSelected].Reset();
            }
            originSelected = index;
        }
    }
}
