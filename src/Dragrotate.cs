using UnityEngine;
using UnityEngine.EventSystems;
using XHFrameWork;
using Beltera;

/// <summary>
/// The catch screen's ball: a swipe up throws it. A straight swipe hits the creature, one that
/// slants more than MaxSlant misses; HandleResetCallBack puts the ball back for the next throw.
/// </summary>
public class Dragrotate : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Screen pixels upwards that make a throw.
    /// </summary>
    public float MinSwipe = 100f;
    /// <summary>
    /// Pixels sideways per pixel upwards that still hit.
    /// </summary>
    public float MaxSlant = 0.5f;

    private Vector3 _startPos;
    private Vector3 _startEuler;
    private Vector2 _pressPos;
    private bool _thrown;

    void Start()
    {
        _startPos = transform.localPosition;
        _startEuler = transform.localEulerAngles;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _pressPos = eventData.position;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Vector2 swipe = eventData.position - _pressPos;
        CaughtPetUIView view = GetComponentInParent<CaughtPetUIView>();
        // One ball in flight at a time, and none while the candy is being fed.
        if (_thrown || swipe.y < MinSwipe || view.FeedDuration)
            return;
        if (GameManger.Instance.ThePlayer.balls <= 0)
        {
            UIManager.Instance.OpenUI(EnumUIType.ShopUI);
            return;
        }
        _thrown = true;
        view.HideDoCaughtUI();
        view.UseBall();
        if (Mathf.Abs(swipe.x) <= swipe.y * MaxSlant)
            view.HitPetSucc();
        else
            view.ShowMiss(eventData.position);
    }

    public void HandleResetCallBack()
    {
        _thrown = false;
        transform.localPosition = _startPos;
        transform.localEulerAngles = _startEuler;
    }
}
