/*
 * Base for pooled components, which must implement the spawn and unspawn hooks.
 */
using UnityEngine;

public abstract class ReusbleObject : MonoBehaviour, IReusable
{
    public abstract void OnSpawn();

    public abstract void OnUnspawn();
}
