using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// The HUD's joystick: a press raises beginControl, each drag raises controlling with the normalized
/// offset from the press point (x right, y up), and the release raises endControl.
/// </summary>
public class FixedJoyStickHandler : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public UnityEvent beginControl = new UnityEvent();
    public UnityEvent<Vector3> controlling = new UnityEvent<Vector3>();
    public UnityEvent endControl = new UnityEvent();

    public void OnPointerDown(PointerEventData eventData)
    {
        beginControl.Invoke();
    }

    public void OnDrag(PointerEventData eventData)
    {
        controlling.Invoke((eventData.position - eventData.pressPosition).normalized);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        endControl.Invoke();
    }
}
