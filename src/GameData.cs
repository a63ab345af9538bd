/*
 * Holds the player record, fetched lazily from StaticData, and applies every change to it: score,
 * experience and grade, prop counts and level. Each change that succeeds saves the archive, and
 * most also refresh GamePanel. A grade-up in AddScore also ends the round through
 * BattleManager.PassBarrier.
 */
using UnityEngine;
public class GameData : Singleton2<GameData>
{
    private PlayerInfo playerInfo;
    //用户信息
    public PlayerInfo PlayerInfo
    {
        get
        {
            if (playerInfo == null)
            {
                playerInfo = Singleton2<StaticData>.Instance.GetPlayerInfo();
            }
            return playerInfo;
        }
    }
    /// <summary>
    /// 添加分数和经验
    /// </summary>
    /// <param name="level">数量</param>
    public void AddScore(int level)
    {

        // With a threshold of 5 from GetScore(Grade), the fifth call resets Exp to 0, raises Grade
        // and shows the victory panel. The threshold is read for the grade before the raise.
        PlayerInfo.Score += level;
        if (PlayerInfo.Score > PlayerInfo.BestScore)
        {
            PlayerInfo.BestScore = PlayerInfo.Score;
        }

        PlayerInfo.Exp++;
        int count = Singleton2<StaticData>.Instance.GetScore(PlayerInfo.Grade);
        if (PlayerInfo.Exp >= count)
        {
            PlayerInfo.Exp = 0;
            PlayerInfo.Grade++;
            MonoSingleton<BattleManager>.Instance.PassBarrier();
        }
        UIManager.Instance.GamePanel.UpdateUI();
        Save();
    }

    /// <summary>
    /// 储存信息
    /// </summary>
    public void Save()
    {
        Singleton2<StaticData>.Instance.SavePlayerInfo();
    }

    public bool UseSmokeBall()
    {
        // Returns false without changing anything when the count is 0, which GamePanel treats as
        // the cue to offer a rewarded ad.
        if (PlayerInfo.SmokeBallCount > 0)
        {
            PlayerInfo.SmokeBallCount--;

            UIManager.Instance.GamePanel.UpdateUI();
            Save();
            return true;
        }
        else
        {
            return false;
        }
    }
    public bool UseHeavyBall()
    {
        if (PlayerInfo.HeavyBallCount > 0)
        {
            PlayerInfo.HeavyBallCount--;
            UIManager.Instance.GamePanel.UpdateUI();
            Save();
            return true;
        }
        else
        {
            return false;
        }
    }

    public void AddSmokeBall()
    {
        PlayerInfo.SmokeBallCount++;
        Save();
        UIManager.Instance.GamePanel.UpdateUI();
    }
    public void AddHeavyBall()
    {
        PlayerInfo.HeavyBallCount++;
        Save();
        UIManager.Instance.GamePanel.UpdateUI();
    }


    public void AddLevel()
    {
        PlayerInfo.Level++;
        Save();
    }

    public void ReopenLevel()
    {
        PlayerInfo.Level = 1;
        Save();
    }


}
