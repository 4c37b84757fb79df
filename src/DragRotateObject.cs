using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Dragging sideways turns the object (a pet or character model in the UI) about its y axis.
/// </summary>
public class DragRotateObject : MonoBehaviour, IDragHandler
{
    /// <summary>
    /// Degrees per pixel dragged.
    /// </summary>
    public float Speed = 0.5f;

    public void OnDrag(PointerEventData eventData)
    {
        transform.Rotate(Vector3.up * -eventData.delta.x * Speed);
    }
}
