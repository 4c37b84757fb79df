/*
 * Scales the shop's grid cells and moves the sub-grids on screens wider than 720, so the layout
 * fills the width. Start computes one scale factor from the main grid and applies it to every
 * grid, then Reset moves each sub-grid below the title image.
 */
using UnityEngine;

using UnityEngine.UI;

public class ShopScrollViewExtend : MonoBehaviour {

    ///<summary>
    /// The Grid of the shop contents.
    ///</summary>
    [Tooltip("The Grid of the shop contents.")]
    public GridLayoutGroup MainShopGrid;
    public GridLayoutGroup BookGrid;
    public GridLayoutGroup LureGrid;
    public GridLayoutGroup PickGrid;
    public GridLayoutGroup FlyingBootGrid;
    public GridLayoutGroup BallGrid;

    /// <summary>
    /// The title image is taken as 10.8 times wider than tall; UpdateSubGridPosition uses this to
    /// find its height.
    /// </summary>
    float _titleImgAspect = 10.8f;

    void Start()
    {
        // Screens up to 720 wide keep the cell sizes set in the prefab.
        if (Global.ScreenWidth <= 720)
            return;

        Vector2 oldSize = MainShopGrid.cellSize;
        // For example, Screen.width 1080 and a 720-wide cell give rate 1.5, so the main cell
        // becomes 1080 wide and 1.5 times taller.
        float rate = Screen.width / oldSize.x;

        MainShopGrid.cellSize = 
            new Vector2(Screen.width, rate * MainShopGrid.cellSize.y);

        // All five sub-grids take BookGrid's original size scaled by the same rate, so they end up
        // the same size.
        Vector2 oldSubSize = BookGrid.cellSize;
        BookGrid.cellSize = new Vector2(oldSubSize.x * rate, oldSubSize.y * rate);
        LureGrid.cellSize = new Vector2(oldSubSize.x * rate, oldSubSize.y * rate);
        FlyingBootGrid.cellSize = new Vector2(oldSubSize.x * rate, oldSubSize.y * rate);
        PickGrid.cellSize = new Vector2(oldSubSize.x * rate, oldSubSize.y * rate);
        BallGrid.cellSize = new Vector2(oldSubSize.x * rate, oldSubSize.y * rate);

        Reset();
    }

    /// <summary>
    /// Unity also calls a method named Reset in the editor when the component is added or reset.
    /// </summary>
    void Reset()
    {
        UpdateSubGridPosition(BookGrid.transform);
        UpdateSubGridPosition(LureGrid.transform);
        UpdateSubGridPosition(PickGrid.transform);
        UpdateSubGridPosition(FlyingBootGrid.transform);
        UpdateSubGridPosition(BallGrid.transform);
    }

    void UpdateSubGridPosition(Transform trans)
    {
        RectTransform rect = trans.GetComponent<RectTransform>();
        // The sub-grid sits 90% of a title-image height down. For example, a width of 1080 gives
        // -(1080 / 10.8) * 0.9 = -90.
        float newY = -(Global.ScreenWidth / _titleImgAspect) * 0.9f;
        rect.anchoredPosition = new Vector3(rect.anchoredPosition.x, newY, 0);
    }

}
