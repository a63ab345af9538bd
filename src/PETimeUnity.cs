/// <summary>
/// Unit of a TimerSystem delay.
/// </summary>
public enum PETimeUnity
{
    MillisSecond,
    Second,
    Minute,
    Hour,
    Day
}
