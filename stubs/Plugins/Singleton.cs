// Stand-in for Stan's Assets' SA.Common.Pattern.Singleton<T>: the one instance of a manager
// component, found in the scene or else made on a new GameObject that survives scene loads.
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(T)) as T;
                    if (_instance == null)
                    {
                        GameObject go = new GameObject();
                        go.name = typeof(T).Name;
                        _instance = go.AddComponent(typeof(T)) as T;
                        DontDestroyOnLoad(go);
                    }
                }
                return _instance;
            }
        }
    }
}
