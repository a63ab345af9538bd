/*
 * Integer event identifiers grouped by thousands: the 1000s for game and level flow, the 2000s for
 * enemy and player life events, and the 3000s for video ad results.
 */
using UnityEngine;
public static class EventDefine
{
    //游戏开始
    public static readonly int GameStart = 1001;
    //游戏胜利
    public static readonly int GameVictory = 1002;
    //游戏失败
    public static readonly int GameDefeated = 1003;
    //关卡开始
    public static readonly int LevelStart = 1004;
    //BOSS关卡开始
    public static readonly int BossStart = 1005;
    //游戏结束（关闭界面）
    public static readonly int GameEnd = 1006;

    // 敌人死亡
    public static readonly int EnemyDie = 2001;
    // Player死亡
    public static readonly int PlayerDie = 2002;
    // Player 复活
    public static readonly int PlayerResurgence = 2003;
    //取消复活
    public static readonly int CancelResurgence = 2004;

    /// <summary>
    /// Outcome codes for a video ad, success or failure.
    /// </summary>
    public static readonly int VideoAdSuccess = 3001;
    public static readonly int VideoAdFailure = 3002;
}
