/*
 * Shows one tutorial page at a time. Show turns a UI type into an index into Tutorials, and
 * ShowTutorial destroys the page under ParentTrans and instantiates that prefab in its place.
 * curIndex holds the page on screen and is -1 while hidden, so asking for the same page does not
 * rebuild it, and a Show after Hide builds it again. The previous and next buttons only switch
 * between pages 0 and 1, and they are visible only while one of those two is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;

public class HelpBook : MonoBehaviour
{
    public Transform ParentTrans;
    public Button OkBtn;
    public Button PreviousBtn;
    public Button NextBtn;
    public GameObject[] Tutorials;

    private int curIndex = -1;
    // Use this for initialization
    void Awake()
    {
        OkBtn.onClick.AddListener(delegate () { Hide(); });
        SetPreNexBtnVisible(false);
        Hide();

        NextBtn.onClick.AddListener(delegate () { ShowTutorial(1); });
        PreviousBtn.onClick.AddListener(delegate () { ShowTutorial(0); });
    }

    private void Hide()
    {
        curIndex = -1;
        gameObject.SetActive(false);
    }

    public void Show(EnumUIType type)
    {
        int index = 0;
        switch (type)
        {
            case EnumUIType.CaughtPetUI:
                index = 2;
                break;
            case EnumUIType.TreasureHunterUI:
                index = 3;
                break;
            case EnumUIType.BallUI:
                index = 0;
                break;
            default:
                // Types with no mapped page return here without calling ShowTutorial, so the book
                // keeps its current state and visibility.
                return;
        }
        ShowTutorial(index);
    }

    private void SetPreNexBtnVisible(bool value)
    {
        this.PreviousBtn.gameObject.SetActive(value);
        this.NextBtn.gameObject.SetActive(value);
    }

    private void ShowTutorial(int index)
    {
        if (index == curIndex)
            return;
        if (index == -1)
        {
            Hide();
            return;
        }

        SetPreNexBtnVisible(false);
        curIndex = index;
        if (index == 0 || index == 1)
            SetPreNexBtnVisible(true);
        DeleteOthers();

        // The new page is stretched to its parent by the zero sizeDelta and centred by the zero
        // localPosition.
        GameObject go = GameObject.Instantiate(Tutorials[index]);
        go.transform.SetParent(ParentTrans);
        go.transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        go.transform.localPosition = Vector3.zero;

        // Moving to the last sibling draws the book above the other UI that shares its parent.
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
    }

    private void DeleteOthers()
    {
        if (ParentTrans.childCount < 1)
            return;
        for (int i = 0; i < ParentTrans.childCount; i++)
        {
            GameObject.Destroy(ParentTrans.GetChild(i).gameObject);
        }
    }
}
