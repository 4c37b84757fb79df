using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Records press start time and position; a release or the pointer leaving clears the held state.
/// </summary>
public class ButtonLongPressEventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    //滑屏最大距离
    private const float MAX_LEN_SLIDE = 6f;
    //长按的时间
    [Tooltip("The Long Press Time(Float, Count by Seconds).")]
    public float LongPressTime = 0.5f;
    //消息
    [Tooltip("Add Long Press Event Handler.")]
    public UnityEvent OnLongPress = new UnityEvent();
    //是否处于按住状态
    private bool isDown = false;
    //开始按下的时间
    private float lastIsDownTime;
    //按下的V3
    private Vector3 _pointerDownPos = Vector3.zero;


    void Start()
    {
    }

    void Update()
    {
        if (!isDown) return;
        // A slide ends the press; a press held LongPressTime fires once and ends.
        if (Vector3.Distance(Input.mousePosition, _pointerDownPos) > MAX_LEN_SLIDE)
            isDown = false;
        else if (Time.time - lastIsDownTime >= LongPressTime)
        {
            isDown = false;
            OnLongPress.Invoke();
        }
    }
    /// <summary>
    /// 按下
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
        isDown = true;
        lastIsDownTime = Time.time;
        // Reads Input.mousePosition rather than eventData.position, the value to compare against
        // MAX_LEN_SLIDE.
        _pointerDownPos = Input.mousePosition;
    }

    /// <summary>
    /// 松开
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
    }

    /// <summary>
    /// 不处于点击状态
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the button ends the press, so dragging off cannot finish a long press.
        isDown = false;
    }
}
