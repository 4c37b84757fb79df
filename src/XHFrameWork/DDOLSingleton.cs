using UnityEngine;

namespace XHFrameWork
{
    /// <summary>
    /// One shared component on its own DontDestroyOnLoad object, made on first use.
    /// </summary>
    public class DDOLSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                // A destroyed instance compares equal to null, so a new one is made.
                if (_instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<T>();
                }
                return _instance;
            }
        }
    }
}
