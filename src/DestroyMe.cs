/*
 * Returns its pooled object to ObjectPool a set time after each enable, 0.2 s by default.
 */
using UnityEngine;

public class DestroyMe : MonoBehaviour
{
    public float time = 0.2f;

    void OnEnable()
    {
        Invoke("Recycle", time);
    }

    public void Recycle()
    {
        MonoSingleton<ObjectPool>.Instance.Unspawn(gameObject);
    }
}
