/*
 * Plain records mapped to and from JSON by LitJson; the field names are the keys in the archive
 * and the level table.
 */
using UnityEngine;
public class LevelInfo
{
    public int ID;
    public int Score;
}
public class PlayerInfo
{
    public float FileVersion;
    public int Gold;
    public int Exp;
    public int Grade;
    public int Level;
    public int Score;
    public int BestScore;
    public int SmokeBallCount;
    public int HeavyBallCount;
}
