/*
 * Main in-game HUD. It shows score, best score, grade progress, gold and the two prop counts from
 * the player record, and wires its buttons to pausing, restarting and the two props. GameData
 * calls UpdateUI after each change. Opening the settings or restart-confirm panel pauses the
 * battle; Back resumes it, and confirming restarts through BattleManager.Again.
 */
using UnityEngine;
using UnityEngine.UI;
public class GamePanel : MonoBehaviour
{
    public Button setBtn;
    public Button startAgainBtn;

    public Button leftProp;
    public Button rightProp;

    public Text score;
    public Text bestScore;

    public Image progressBar;
    public Text leftLevel;
    public Text rightLevel;

    public Text gold;

    public Button confirm;

    public Text leftPropText;
    public Text rightPropText;

    public Image leftPropAd;
    public Image rightPropAd;

    public Transform ReopenPanel;
    public Button backBtn;

    private CanvasGroup group;
    // Use this for initialization
    public void Start()
    {
        // UpdateUI runs before group is fetched; it does not use group, but Close and Show must
        // not be called before Start.
        UpdateUI();
        group = transform.GetComponent<CanvasGroup>();

        setBtn.onClick.AddListener(OpenSet);
        startAgainBtn.onClick.AddListener(OpenReopenPanel);

        leftProp.onClick.AddListener(UseSmokeBall);
        rightProp.onClick.AddListener(UseHeavyBall);
        confirm.onClick.AddListener(Again);
        backBtn.onClick.AddListener(Back);
    }
    public void Back()
    {
        ReopenPanel.gameObject.SetActive(false);
        MonoSingleton<BattleManager>.Instance.ContinueGame();
    }
    /// <summary>
    /// 打开设置面板
    /// </summary>
    public void OpenSet()
    {
        UIManager.Instance.SetPanel.Show();
        MonoSingleton<BattleManager>.Instance.PauseGame();
    }

    public void OpenReopenPanel()
    {
        ReopenPanel.gameObject.SetActive(true);
        MonoSingleton<BattleManager>.Instance.PauseGame();
    }
    /// <summary>
    /// 重新开始
    /// </summary>
    public void Again()
    {
        Debug.Log("重来");
        // Hides the confirm panel before restarting. BattleManager.Again also unpauses, so no
        // ContinueGame call is needed here.
        AdControl.Instance.ShowIntAd("restart_game");
        ReopenPanel.gameObject.SetActive(false);

        MonoSingleton<BattleManager>.Instance.Again();
    }

    /// <summary>
    /// 界面刷新
    /// </summary>
    public void UpdateUI()
    {
        PlayerInfo playerInfo = Singleton2<GameData>.Instance.PlayerInfo;
        score.text = playerInfo.Score.ToString();
        bestScore.text = playerInfo.BestScore.ToString();
        leftLevel.text = playerInfo.Grade.ToString();
        rightLevel.text = (playerInfo.Grade + 1).ToString();

        // The bar shows Exp over the current grade's threshold, e.g. 3 of 10 fills 0.3. The right
        // label shows the grade that follows.
        int max = Singleton2<StaticData>.Instance.GetScore(playerInfo.Grade);
        progressBar.fillAmount = (float)playerInfo.Exp / max;

        gold.text = playerInfo.Gold.ToString();

        leftPropText.text = "X" + playerInfo.SmokeBallCount.ToString();
        rightPropText.text = "X" + playerInfo.HeavyBallCount.ToString();


        // A count of 0 or less swaps the number for the ad badge, matching the ad path taken by
        // UseSmokeBall and UseHeavyBall.
        if (playerInfo.SmokeBallCount <= 0)
        {
            leftPropText.gameObject.SetActive(false);
            leftPropAd.gameObject.SetActive(true);
        }
        else
        {
            leftPropText.gameObject.SetActive(true);
            leftPropAd.gameObject.SetActive(false);
        }

        if (playerInfo.HeavyBallCount <= 0)
        {
            rightPropText.gameObject.SetActive(false);
            rightPropAd.gameObject.SetActive(true);
        }
        else
        {
            rightPropText.gameObject.SetActive(true);
            rightPropAd.gameObject.SetActive(false);
        }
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

    public void UseSmokeBall()
    {
        // With a prop in stock it is spent and the held ball is swapped for the special ball. With
        // none, a rewarded ad is offered whose success callback only adds one prop, so the player
        // must press again to use it.
        if (!Singleton2<GameData>.Instance.UseSmokeBall())
        {

            AdControl.Instance.ShowRwAd(
                "dj_video",
                () =>
                {
                    Singleton2<GameData>.Instance.AddSmokeBall();
                },
                () =>
                {
                    Debug.Log("广告关闭");
                },
                () =>
                {
                    Debug.Log("广告播放成功回调");
                }
                );
        }
        else
        {
            MonoSingleton<BattleManager>.Instance.CutBall(true);
        }
    }

    public void UseHeavyBall()
    {
        // Same flow as UseSmokeBall, using the heavy-ball count and CutBall(false).
        if (!Singleton2<GameData>.Instance.UseHeavyBall())
        {
            AdControl.Instance.ShowRwAd(
               "dj_video",
               () =>
               {
                   Singleton2<GameData>.Instance.AddHeavyBall();
               },
               () =>
               {
               },
               () =>
               {
               }
               );
        }
        else
        {
            MonoSingleton<BattleManager>.Instance.CutBall(false);
        }
    }
}
