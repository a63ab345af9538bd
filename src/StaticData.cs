/*
 * Loads and saves the player archive as JSON in the persistent data folder, and reads the
 * per-grade table from Resources. InitInfo loads the archive, replaces it with defaults when it is
 * missing, unreadable or from another FileVersion, then fills the table that GetScore reads.
 * GetPlayerInfo returns one cached object that callers change in place, and SavePlayerInfo writes
 * whatever state it holds at that moment.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LitJson;


public class StaticData: Singleton2<StaticData>
{
    public readonly string ArchiveFilePath = Application.persistentDataPath + "/persistentInfo.json";
    private readonly string ConfigPath = "Config/";

    /// <summary>
    /// Archives with any other FileVersion are discarded and reset, including those lacking the
    /// field, which parse as 0.
    /// </summary>
    private readonly float FileVersion = 0.5f;
    private Dictionary<int, LevelInfo> levelInfoDic = new Dictionary<int, LevelInfo>();
    private PlayerInfo playerInfo;

    /// <summary>
    /// 初始化信息
    /// </summary>
    public void InitInfo()
    {
        // Returns at once when the record is already cached; in that case neither the archive
        // check nor the table load runs.
        if (playerInfo != null)
        {
            return;
        }
        InitArchive();
        LoadInfo();
    }
    /// <summary>
    /// 初始化存档
    /// </summary>
    public void InitArchive()
    {
        GetPlayerInfo();
        if (playerInfo != null)
        {
            if (playerInfo.FileVersion == FileVersion)
            {
                return;
            }
            else
            {
                Debug.Log("存档版本不一样，重新存档");
            }
        }
        playerInfo = new PlayerInfo()
        {
            FileVersion = FileVersion,
            Gold = 100,
            Exp = 0,
            Grade = 1,
            Level = 1,
            Score = 0,
            BestScore = 0,
            SmokeBallCount = 1,
            HeavyBallCount = 1
        };

        SavePlayerInfo();
    }

    //加载资源
    public void LoadInfo()
    {
        // typeof(LevelInfo).ToString() gives "LevelInfo", so the table is read from
        // Config/LevelInfo under Resources. A repeated ID makes Dictionary.Add throw.
        LevelInfo[] list = LoadInfo<LevelInfo>(ConfigPath, typeof(LevelInfo).ToString());
        for (int i = 0; i < list.Length; i++)
        {
            levelInfoDic.Add(list[i].ID, list[i]);
        }
    }

    /// <summary>
    /// 加载游戏数据表
    /// </summary>
    /// <typeparam name="T">数据结构类型名</typeparam>
    /// <param name="path">资源路径</param>
    /// <param name="name">资源名</param>
    /// <returns></returns>
    public T[] LoadInfo<T>(string path, string name)
    {
        TextAsset text = Resources.Load(path + name) as TextAsset;
        if (text != null)
        {
            return JsonMapper.ToObject<T[]>(text.text);
        }
        return null;
    }
    /// <summary>
    /// 获取玩家信息
    /// </summary>
    /// <returns></returns>
    public PlayerInfo GetPlayerInfo()
    {
        if (playerInfo == null)
        {
            playerInfo = LoadPlayerInfo(ArchiveFilePath);
        }
        return playerInfo;
    }

    //写入数据
    public void SavePlayerInfo()
    {
        SavePlayerInfo(ArchiveFilePath, playerInfo);
    }


    public void SavePlayerInfo(string filePath, PlayerInfo info)
    {

        string playerInfo = JsonMapper.ToJson(info);

        // CreateText truncates any existing file, so each save replaces the whole archive with one
        // JSON line.
        StreamWriter sw = new FileInfo(filePath).CreateText();

        sw.WriteLine(playerInfo);

        sw.Close();
        sw.Dispose();
    }


    //读取存档数据
    public PlayerInfo LoadPlayerInfo(string filePath)
    {
        PlayerInfo info = null;
        // A missing file returns null, which InitArchive treats as a new player.
        if (!File.Exists(filePath))
        {
            return null;
        }


        StreamReader sr = new StreamReader(filePath);
        if (sr == null)
        {
            return null;
        }

        string json = sr.ReadToEnd();
        sr.Close();
        sr.Dispose();
        // An empty or unreadable file leaves info null, which also leads to a reset.
        if (json.Length > 0)
        {
            try
            {
                info = JsonMapper.ToObject<PlayerInfo>(json);
            }
            catch (JsonException)
            {
            }
        }

        return info;
    }

    /// <summary>
    /// 得到单个小球的分数
    /// </summary>
    /// <param name="Id">小球ID</param>
    /// <returns></returns>
    public int GetScore(int Id)
    {
        int score = 0;
        // IDs absent from the table fall back to the entry keyed Count − 1; with IDs 1 to 10 that
        // is ID 9.
        if (levelInfoDic.ContainsKey(Id))
        {
            score = levelInfoDic[Id].Score;
        }
        else
        {
            score = levelInfoDic[levelInfoDic.Count - 1].Score;
        }
        return score;
    }
}
