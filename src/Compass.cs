using UnityEngine;
using XHFrameWork;

/// <summary>
/// The device compass: CurrentHeading in degrees from true north.
/// </summary>
public class Compass : DDOLSingleton<Compass>
{
    void Awake()
    {
        Input.compass.enabled = true;
    }

    public float CurrentHeading { get { return Input.compass.trueHeading; } }
}
