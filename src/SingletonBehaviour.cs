/*
 * Instance calls FindObjectOfType whenever nothing is cached; OnDestroy on any instance of the
 * subclass clears that per-type cache.
 */
using UnityEngine;

public abstract class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T ms_instance;

    public static T Instance
    {
        get
        {
            if (ms_instance == null)
            {
                ms_instance = FindObjectOfType<T>();
            }

            return ms_instance;
        }
    }

    protected virtual void OnDestroy()
    {
        ms_instance = null;
    }
}
