// Stand-in for Unity's Time, Debug, Application, SystemInfo, Screen and Input (touch screen, mouse, GPS,
// compass, gyroscope): holders of values that the frame loop and the device driver (EngineStub.Driver) set.
using System;

namespace UnityEngine
{
    /// <summary>Simulated: each frame adds EngineStub.Loop.Step (times timeScale).</summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = EngineStub.Loop.Step;
        public static float fixedDeltaTime { get; set; } = EngineStub.Loop.Step;
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineStub.Log.Write(Convert.ToString(message)); }
        public static void LogWarning(object message) { EngineStub.Log.Write("Warning: " + message); }
        public static void LogError(object message) { EngineStub.Log.Write("Error: " + message); }
    }

    public enum SystemLanguage { Chinese, English, Unknown }
    public enum RuntimePlatform { Android, IPhonePlayer }

    public static class Application
    {
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>
        /// Always Android in this stub, whereas Unity reports the platform the player is actually
        /// running on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
    }

    public static class SystemInfo
    {
        /// <summary>A setting of the phone (tests may set it).</summary>
        public static string deviceUniqueIdentifier { get; set; } = "device-1";
        public static string operatingSystem { get; set; } = "Android OS 8.0.0 / API-26";
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height are fixed at a 1080 by 1920 portrait screen here, whereas Unity gives
        /// the current size of the device's screen or window.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int tapCount;
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude, longitude, altitude;
    }

    /// <summary>GPS: after Start() the status is Initializing until the first fix (the driver's
    /// "location LAT LON", which sets lastData), then Running.</summary>
    public class LocationService
    {
        internal bool hasFix;
        /// <summary>
        /// Always true in this stub, whereas in Unity it follows whether the user has allowed
        /// location services on the device.
        /// </summary>
        public bool isEnabledByUser { get { return true; } }
        public LocationServiceStatus status { get; internal set; }
        public LocationInfo lastData { get; internal set; }
        public void Start() { status = hasFix ? LocationServiceStatus.Running : LocationServiceStatus.Initializing; }
        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    public class Compass
    {
        public bool enabled { get; set; }
        public float trueHeading { get; internal set; }
        public float magneticHeading { get; internal set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; internal set; } = Quaternion.identity;
    }

    public static class Input
    {
        internal static Touch[] touchList = new Touch[0];
        internal static bool held;
        internal static int downFrame = -1, upFrame = -1;

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return touchList.Length; } }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
        public static Touch GetTouch(int index) { return touchList[index]; }
        /// <summary>
        /// Only button 0 is ever reported here, as held, pressed or released, whereas Unity also
        /// reports buttons 1 and 2 (right and middle).
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && downFrame == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && upFrame == Time.frameCount; }

        public static LocationService location { get; } = new LocationService();
        public static Compass compass { get; } = new Compass();
        public static Gyroscope gyro { get; } = new Gyroscope();

        /// <summary>The pointer only; the phone's sensors keep their values.</summary>
        internal static void Reset()
        {
            touchList = new Touch[0];
            held = false;
            downFrame = upFrame = -1;
            mousePosition = Vector3.zero;
        }
    }
}
