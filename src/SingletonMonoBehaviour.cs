/*
 * Base for a component with one instance in the scene. Awake registers the object, logging an
 * error if another is already registered, and OnDestroy clears the registration only if it is this
 * object. GetInstance returns the cached instance or searches the scene, throwing if none exists.
 * HasInstance does the same search but returns false instead of throwing.
 */
using System;
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : UnityEngine.Object
{
    protected static T instance = null;

    protected virtual void Awake()
    {
        if (instance != null && instance != this)
        {
            Debug.LogError("There are two instances of " + typeof(T).FullName + "!");
        }
        
        // The later object wins, so a duplicate replaces the earlier registration.
        instance = this as T;
    }

    private void OnDestroy()
    {
        if(instance == this)
        {
            instance = null;
        }
    }

    public static T Instance
    {
        get
        {
            return GetInstance();
        }
    }

    public static T GetInstance()
    {
        if (instance != null)
        {
            return instance;
        }

        // Search for the instance in the scene and initialize singleton if it doesn't exist yet
        instance = (T)FindObjectOfType(typeof(T));
        
        if (instance == null)
        {
            throw new InvalidOperationException("There is no " + typeof(T).FullName + "!");
        }

        return instance;
    }

    public static bool HasInstance()
    {
        if (instance != null)
        {
            return true;
        }

        instance = (T)FindObjectOfType(typeof(T));

        return (instance != null);
    }
}
