/*
 * Base for scene components that share a single instance that is kept across scene loads. Awake
 * makes the object's root persistent, keeps the first instance and destroys any later duplicate.
 * Instance returns that instance; failing that, it finds one in the scene, and failing that, it
 * creates a hidden, unsaved GameObject carrying the component.
 */
using UnityEngine;


public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{

    private static T m_Instance;

    protected virtual void Awake()
    {
        DontDestroyChildOnLoad(gameObject);
        if (m_Instance == null)
        {
            m_Instance = this as T;
        }
        else if (m_Instance != this)
        {
            Destroy(gameObject);
        }
    }

    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(T)) as T;
                if (m_Instance == null)
                {
                    m_Instance = new GameObject { hideFlags = HideFlags.HideAndDontSave }.AddComponent(typeof(T)) as T;
                }
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// 场景切换时，不销毁。加载场景也要带着这个
    /// </summary>
    /// <param name="child"></param>
    public static void DontDestroyChildOnLoad(GameObject child)
    {
        Transform parent = child.transform;
        // Climbs to the root object, because DontDestroyOnLoad acts on root objects, so the whole
        // hierarchy is kept.
        while (parent.parent != null)
        {
            parent = parent.parent;
        }
        DontDestroyOnLoad(parent.gameObject);
    }
}
