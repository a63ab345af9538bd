/*
 * Quit-confirmation panel, shown and hidden through its CanvasGroup's alpha and raycast blocking.
 * Open pauses the battle and shows it, No resumes and hides it, and Yes quits the application.
 */
using UnityEngine.UI;
using UnityEngine;
public class ExitPanel : MonoBehaviour
{

    private CanvasGroup group;

    public Button yes;
    public Button no;

    void Start()
    {
        // group is fetched in Start, so Show and Close must not run before it.
        group = transform.GetComponent<CanvasGroup>();

        yes.onClick.AddListener(Yes);
        no.onClick.AddListener(No);
    }

    public void Yes()
    {
        Application.Quit();
    }

    public void No()
    {
        BattleManager.Instance.ContinueGame();
        Close();
    }

    public void Open()
    {
        AdControl.Instance.ShowIntAd("exit_game");
        MonoSingleton<BattleManager>.Instance.PauseGame();
        Show();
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
