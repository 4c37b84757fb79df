using UnityEngine;

/// <summary>
/// The treasure box's gyro camera: it turns as the device does; TargetPosToScreen is where the dig
/// target shows on the screen.
/// </summary>
public class GyroscopeSys : MonoBehaviour
{
    public Transform Target;

    void OnEnable()
    {
        Input.gyro.enabled = true;
    }

    void Update()
    {
        transform.rotation = Input.gyro.attitude;
    }

    public Vector3 TargetPosToScreen { get { return GetComponent<Camera>().WorldToScreenPoint(Target.position); } }
}
