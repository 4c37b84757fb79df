using UnityEngine;

/// <summary>
/// The task map's camera: while it is active, map taps and swipes are ignored.
/// </summary>
public class TaskCameraMovement : MonoBehaviour
{
    public static Camera mcamera;

    void Awake()
    {
        mcamera = GetComponent<Camera>();
    }
}
