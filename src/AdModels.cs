/*
 * Holds two flags, loaded and shown, each exposed through a matching read-write property.
 */
using UnityEngine;

public class AdModels : MonoBehaviour
{

    private bool m_IsLoad;
    private bool m_IsShow;

    public bool IsLoad { get => m_IsLoad; set => m_IsLoad = value; }
    public bool IsShow { get => m_IsShow; set => m_IsShow = value; }
}
