using UnityEngine;
using XHFrameWork;

/// <summary>
/// On scene Main's "Avatar": opens the main HUD when the scene starts and gives the avatar's
/// PlayerMoveController the HUD's joystick (the HUD is built at run time, so no layout can name it).
/// </summary>
public class MainStarter : MonoBehaviour
{
    void Awake()
    {
        UIManager.Instance.OpenUI(EnumUIType.MainUI);
        GetComponent<PlayerMoveController>()._moveJoystick = transform.Find("/MainUI/JoyStick").GetChild(0).GetComponent<FixedJoyStickHandler>();
    }
}
