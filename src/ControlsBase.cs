/*
 * Gives any class with a public parameterless constructor one lazily built shared instance. The
 * first Instance read creates it and later reads return it; after Depose clears it, the next read
 * builds a fresh one.
 */
using System;
using UnityEngine;

public class ControlsBase<T>
    where T : new()
{
    protected static T _instance = default(T);
    static UnityEngine.Object _objLock = new UnityEngine.Object();

    protected ControlsBase()
    {
    }

    public static void Depose()
    {
        _instance = default(T);
    }

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                lock (_objLock)
                {
                    if (_instance == null)
                    {
                        _instance = new T();
                    }
                }

            }

            return _instance;
        }
    }

}
