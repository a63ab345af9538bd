/*
 * Gives global access to the UI panels. Awake registers the scene instance; if Instance is read
 * before any Awake, a bare UIManager is created whose panel fields are unassigned.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{
    private static UIManager m_instance;

    public StartPanel StartPanel;
    public GamePanel GamePanel;
    public SetPanel SetPanel;
    public OverPanel OverPanel;
    public ExitPanel ExitPanel;


    public static UIManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject obj = new GameObject();
                m_instance = obj.AddComponent<UIManager>();
                obj.name = "UIManager";
            }
            return m_instance;
        }
    }

    void Awake()
    {
        m_instance = this;
    }
}
