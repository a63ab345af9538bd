// Stand-in of Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and event system
// (UnityEngine.EventSystems). Click and the pointer flag are host-facing.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public float fillAmount = 1;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();

        // Host-facing, as a pointer click: nothing unless the button is active, enabled and every
        // CanvasGroup above it blocks raycasts.
        public bool Click()
        {
            if (!gameObject.activeInHierarchy || !enabled)
            {
                return false;
            }
            for (Transform t = transform; !(t is null); t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (!(group is null) && !group.blocksRaycasts)
                {
                    return false;
                }
            }
            onClick.Invoke();
            return true;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;

        // Host-facing: whether the pointer lies over the UI.
        public bool pointerOverUI;

        void OnEnable()
        {
            current = this;
        }

        public bool IsPointerOverGameObject()
        {
            return pointerOverUI;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return pointerOverUI;
        }
    }
}
