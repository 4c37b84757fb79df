/*
 * Reads the screen's current width in pixels on each access.
 */
using UnityEngine;

public class Global
{
    public static int ScreenWidth
    {
        get { return Screen.width; }
    }
}
