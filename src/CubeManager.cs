/*
 * Keeps the list of ball components registered through Create or AddCube. Create spawns a "Ball"
 * from ObjectPool and adds it; adding a duplicate or removing an unknown ball only logs.
 */
using System.Collections.Generic;
using UnityEngine;

public class CubeManager : Singleton2<CubeManager>
{
    private List<Cube> cubeList = new List<Cube>();

    public Cube Create()
    {
        GameObject obj = ObjectPool.Instance.Spawn("Ball");
        Cube cube = obj.GetComponent<Cube>();
        AddCube(cube);
        return cube;
    }

    public List<Cube> GetCubeList()
    {
        // Returns the live list, not a copy, which is why CleanLeakBall copies it before
        // recycling.
        return cubeList;
    }

    public void AddCube(Cube cube)
    {
        if (!cubeList.Contains(cube))
        {
            cubeList.Add(cube);
        }
        else
        {
            Debug.Log("重复添加");
        }
    }

    public void RemoveCube(Cube cube)
    {
        if (cubeList.Contains(cube))
        {
            cubeList.Remove(cube);
        }
        else
        {
            Debug.Log("删除失败");
        }
    }

    /// <summary>
    /// 得到场景中小于等于某级别的小球
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public List<Cube> GetCubeInLevelList(int level)
    {
        // Builds a new list, so recycling its entries does not disturb the loop. A level of 3
        // selects levels 1 to 3.
        List<Cube> list = new List<Cube>();
        for (int i = 0; i < cubeList.Count; i++)
        {
            if (cubeList[i].levelNum <= level)
            {
                list.Add(cubeList[i]);
            }
        }
        return list;
    }

    /// <summary>
    /// 清除场景中所有的球
    /// </summary>
    public void CleanAllCube()
    {
        // Only empties the list; the objects themselves are returned to the pool by
        // BattleManager.CleanAllBall.
        cubeList.Clear();
    }

}
