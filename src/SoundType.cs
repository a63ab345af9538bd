/// <summary>
/// The value is the index into BattleManager.clip: 0 ball_drop, 2 ball_boom.
/// </summary>
public enum SoundType
{
    Crash = 0,
    Merge = 2
}
