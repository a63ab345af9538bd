/*
 * For plain classes deriving from this, one instance created once in a static field.
 */
using UnityEngine;

public abstract class Singleton2<T> where T : Singleton2<T>, new()
{
    public static readonly T Instance = new T();
}
