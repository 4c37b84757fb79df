/*
 * Static checks that decide whether pointer input belongs to the UI or to world sliding gestures.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using XHFrameWork;
public class EventManager
{
    public static bool BlockEventRecive = false;
    /// <summary>
    /// isValid always comes back true. The return value is the EventSystem's pointer-over-UI test.
    /// </summary>
    public static bool IsClickedUIControl(out bool isValid)
    {
        isValid = true;

        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            return true;
        return false;
    }

    /// <summary>
    /// A slide counts only when no task camera is active, the main UI is showing, the selected
    /// object is not tagged "Joystick", and BlockEventRecive is false.
    /// </summary>
    public static bool IsValidSlide() {
        if (TaskCameraMovement.mcamera != null && TaskCameraMovement.mcamera.isActiveAndEnabled)
        {
            return false;
        }
        bool isMainUI = Singleton<UIManager>.Instance.CurrentUI == EnumUIType.MainUI;

        bool hasJoystick = false;
        GameObject selectedObj = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        if (selectedObj != null) hasJoystick = (selectedObj.tag == "Joystick");

        return isMainUI && !hasJoystick && !BlockEventRecive;

    }

 
}
