using UnityEngine;

/// <summary>
/// One instance per type, found in the scene even before its Awake ran, or created on a new object where the
/// scene has none.
/// </summary>
public class MSingleton<T> : MonoBehaviour where T : MSingleton<T>
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            // A destroyed instance compares equal to null, so it is looked up again.
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();

                if (_instance == null)
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }

            return _instance;
        }
    }

    public virtual void Awake()
    {
        if (_instance == null)
            _instance = (T)this;
    }
}
