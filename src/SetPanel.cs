/*
 * Settings overlay, shown and hidden through its CanvasGroup's alpha and raycast blocking; its
 * back button resumes the battle through BattleManager.ContinueGame and then hides the panel.
 */
using UnityEngine.UI;
using UnityEngine;
public class SetPanel : MonoBehaviour
{

    private CanvasGroup group;

    public Button backBtn;

    void Start()
    {
        group = transform.GetComponent<CanvasGroup>();

        backBtn.onClick.AddListener(Back);
    }

    public void Back()
    {
        MonoSingleton<BattleManager>.Instance.ContinueGame();
        Close();
    }

    public void Close()
    {
        group.alpha = 0;
        group.blocksRaycasts = false;
    }

    public void Show()
    {
        group.alpha = 1;
        group.blocksRaycasts = true;
    }
}
