/*
 * A settings window with only an exit button, which closes it via UIManager by its UI type.
 */
using UnityEngine.UI;
using XHFrameWork;

public class SettingUIView : BaseUI
{
    void Start()
    {
        transform.Find("ExitBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            UIManager.Instance.CloseUI(GetUIType());
        });
    }

    public override EnumUIType GetUIType()
    {
        return EnumUIType.SettingUI;
    }
}
