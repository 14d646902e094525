/*
 * Gives lazy, shared access to one component of type T. It first looks for an existing one in the
 * loaded scene, and otherwise creates a GameObject carrying a new T that survives scene loads.
 * After quit it returns null so no new object is spawned during teardown.
 */
using UnityEngine;

public class CSingleton<T> : MonoBehaviour
    where T: MonoBehaviour
{
    private static T _instance;

    private static object _lock = new object();

    public static T Instance
    {
        get
        {
            if (applicationIsQuitting)
            {
                   return null ;
            }

            lock (_lock)
            {
                if (_instance == null)
                {

                    _instance = (T)FindObjectOfType(typeof(T));


                    // With several candidates, the first one found is kept and nothing is created.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        return _instance;
                    }


                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "(singleton) " + typeof(T).ToString();

                        DontDestroyOnLoad(singleton);

                    }
                }

                return _instance;
            }
        }
    }

    /// <summary>
    /// Static per closed type T, so any T's OnApplicationQuit disables that type's lookup.
    /// </summary>
    private static bool applicationIsQuitting = false;
    public void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }
}
