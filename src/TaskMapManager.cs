using UnityEngine;
using UnityEngine.UI;
using Beltera;

/// <summary>
/// The task (challenge) map, one button a level (LevelBtns[i] is level i + 1): a level's button
/// shows its prize in the pop menu, which lets the player challenge only CurLevel.
/// </summary>
public class TaskMapManager : MonoBehaviour
{
    public static TaskMapManager Instance;

    public TaskPopMenu PopMenu;
    public Button[] LevelBtns;
    public int CurLevel;

    void Awake()
    {
        Instance = this;
        for (int i = 0; i < LevelBtns.Length; i++)
        {
            int level = i + 1;
            LevelBtns[i].onClick.AddListener(() => ShowPrize(level));
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void InitTaskMap(int level)
    {
        CurLevel = level;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Shown again (after a challenge fight), the map offers the level after the last one won.
    /// </summary>
    public void Show()
    {
        CurLevel = GameManger.Instance.ThePlayer.task + 1;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void ShowPrize(int level)
    {
        TaskPrize prize = GameManger.Instance.TaskPrizes[level];
        PopMenu.SetPrize(level, prize.gold, prize.balls, prize.candy);
        PopMenu.Show();
    }
}
