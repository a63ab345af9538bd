/*
 * End-of-round panel for both outcomes. Show picks the victory or failure art and fires the
 * matching ad call; 2 seconds later, End swaps the art for the choices. After a win a full-screen
 * tap resumes play. After a loss the player can watch a rewarded ad to clear low balls and
 * continue, or give up and restart.
 */
using UnityEngine.UI;
using UnityEngine;

public class OverPanel : MonoBehaviour
{
    private CanvasGroup group;
    public Transform failure;
    public Transform victory;
    public Transform hint;

    public Button adBtn;
    public Button giveUp;
    public Button bg;

    private bool isVictory;

    void Start()
    {
        group = transform.GetComponent<CanvasGroup>();

        bg.onClick.AddListener(Click);
        adBtn.onClick.AddListener(PlayAD);
        giveUp.onClick.AddListener(GiveUp);
    }

    /// <summary>
    /// 显示面板
    /// </summary>
    /// <param name="isVictory">是否胜利</param>
    public void Show(bool isVictory)
    {
        this.isVictory = isVictory;
        // Everything clickable is hidden first, so nothing can be pressed during the 2-second
        // display; End is invoked by name.
        bg.enabled = false;
        adBtn.gameObject.SetActive(false);
        giveUp.gameObject.SetActive(false);
        hint.gameObject.SetActive(false);

        if (isVictory)
        {
            victory.gameObject.SetActive(true);
            failure.gameObject.SetActive(false);
            AdControl.Instance.ShowIntAd("level_win");
        }
        else
        {
            victory.gameObject.SetActive(false);
            failure.gameObject.SetActive(true);
            AdControl.Instance.ShowIntAd("level_fail");
        }
        Show();
        Invoke("End", 2);
    }

    /// <summary>
    /// 播放广告
    /// </summary>
    public void PlayAD()
    {        
        AdControl.Instance.ShowRwAd(
            "level_fail_video",
            () =>
            {
                // Only the success callback acts; closing the ad without success leaves the
                // choices on screen.
                PlaySucceed();
            },
            () =>
            {
            },
            () =>
            {
            }
            );
    }

    /// <summary>
    /// 广告播放成功
    /// </summary>
    public void PlaySucceed()
    {
        // CleanGlobule already clears the pause flag and spawns a ball, so this ContinueGame
        // leaves the state unchanged.
        MonoSingleton<BattleManager>.Instance.CleanGlobule();
        MonoSingleton<BattleManager>.Instance.ContinueGame();
        Close();
    }
    /// <summary>
    /// 放弃
    /// </summary>
    public void GiveUp()
    {
        MonoSingleton<BattleManager>.Instance.Again();
        Close();
    }

    /// <summary>
    /// 界面显示的计时器
    /// </summary>
    public void End()
    {
        victory.gameObject.SetActive(false);
        failure.gameObject.SetActive(false);
        if (isVictory)
        {
            hint.gameObject.SetActive(true);
            bg.enabled = true;
        }
        else
        {
            adBtn.gameObject.SetActive(true);
            giveUp.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// 点击屏幕失败界面
    /// </summary>
    public void Click()
    {
        // Only reachable after a win, since bg is enabled only in End's victory branch.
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
