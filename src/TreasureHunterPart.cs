/*
 * Shows or hides the treasure-hunt scene and controls how many of its six mine cells are active.
 * Start registers the component with UIManager and hides it. Show(true) or InitNumber then resets
 * every cell to its starting state.
 */
using UnityEngine;
using XHFrameWork;

public class TreasureHunterPart : MonoBehaviour
{
    public GameObject All3DGameObjs;

    public Animator HunterAnimator;
    public GameObject AllGo;

    public bool IsNeedReset = true;//是否重置地图模块，一般在进入地图模式时用

    public Camera GyroCamera;

    public GameObject[] MineCells;

    // Use this for initialization
    void Start()
    {
        // Registering here lets UIManager reach this component after Start.
        UIManager.Instance.TreasureHunterPartComp=this;
        this.Hide();
    }
	
    public void Hide()
    {
        this.AllGo.SetActive(false);
    }
    public void Show()
    {
       this.AllGo.SetActive(true);
    }

    /// <summary>
    /// 重置几个模块的状态
    /// </summary>
    public void Show(bool isNeedReset)
    {
        //一般是进入treasureHunter的地方调，
        //需要刷新各个地块的显示情况，显示信息情况

        //地图的刷新
        this.AllGo.SetActive(true);

        if (isNeedReset)
            Reset();
    }

    /// <summary>
    /// Expects at least six entries in MineCells; each is activated and set back to its start
    /// state.
    /// </summary>
    void Reset()
    {
        //地图的刷新
    
        for (int i = 0; i < 6; i++)
        {
            this.MineCells[i].SetActive(true);
            MineCells[i].GetComponent<GoldMineCell>().ResetToBegin();
        }
    }

    /// <summary>
    /// Reset runs first, so 1 leaves cell 0 active, 3 leaves cells 0 to 2 active, and 6 or any
    /// other number leaves all six active.
    /// </summary>
    public void InitNumber(int number)
    { 
        Reset();
        if (number == 1)
        {
            //只开启一个
            for (int i = 1; i < 6; i++)
            {
                MineCells[i].SetActive(false);
            }
        }
        else if (number == 3)
        {
            //只开启前3个
            for (int i = 3; i < 6; i++)
            {
                MineCells[i].SetActive(false);
            }
        }
        else if (number == 6)
        {
            //开启所有
            for (int i = 0; i < 6; i++)
            {
                MineCells[i].SetActive(true);
            }
        }
    }
}
