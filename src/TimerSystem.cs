/*
 * Per-frame scheduler for delayed and repeating callbacks, timed in milliseconds of game or real
 * time, or in frames. Add methods give each task a free id and put it in a pending list. Each
 * Update moves pending tasks into the active list, runs the due ones and drops those that finish,
 * so a task added from inside a callback waits for the next frame's check. Ids of finished tasks
 * are released for reuse only after both checks. Replace and Delete search the active list first,
 * then the pending one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 计时器系统：系统里需要的定时器功能均需从这里创建
/// 脚本挂载在系统物体上
/// </summary>
public class TimerSystem : MonoSingleton<TimerSystem>
{
    /// <summary>
    /// GetTid searches from one past this value, so the first id handed out is 1.
    /// </summary>
    private int tid = 0;   //taskId,这是一个临时变量;记录最后使用的tid
    /// <summary>
    /// Ids still held by a task; GetTid skips these.
    /// </summary>
    private List<int> tidList = new List<int>();   //保存tid  
    private List<int> tempTidList = new List<int>();//使用完成后存放在这里回收；实例化一个，方法体一直引用堵塞所以使用字段；
                                                    //时间定时任务
    private List<PETimeTask> taskTimeList = new List<PETimeTask>();     //真正的定时任务列表
    private List<PETimeTask> tempTaskTimeList = new List<PETimeTask>(); //临时的定时任务列表，有是防止在for列表的时候修改列表，会有坑
                                                                        //帧定时任务
    private List<PEFrameTask> taskFrameList = new List<PEFrameTask>();    //真正的定时任务列表
    private List<PEFrameTask> tempTaskFrameList = new List<PEFrameTask>();//临时的定时任务列表，有是防止在for列表的时候修改列表，会有坑

    /// <summary>
    /// Time tasks are checked before frame tasks. Ids are released only after both checks, so an id
    /// freed this frame cannot go to a task created during them.
    /// </summary>
    void Update()
    {
        CheckTimeTask();
        CheckFrameTask();
        if (tempTidList.Count > 0)
        {
            RecycleTid();
        }
    }

    #region 内部方法
    //检查计时任务的实现
    private void CheckTimeTask()
    {
        // Pending tasks join the active list before the check, so a task added by a callback below
        // is held until the next frame.
        for (int i = 0; i < tempTaskTimeList.Count; i++)
        {
            taskTimeList.Add(tempTaskTimeList[i]);
        }
        tempTaskTimeList.Clear();

        for (int i = 0; i < taskTimeList.Count; i++)
        {
            tempTimeTask = taskTimeList[i];
            // Clocks are scaled to milliseconds. A 1.5 s task added at Time.time 10 has destTime
            // 11500 and runs on the first frame where Time.time is at least 11.5. Time.time does
            // not advance while timeScale is 0, but realtimeSinceStartup does.
            if ((tempTimeTask.isRealtime ? Time.realtimeSinceStartup : Time.time) * 1000 >= tempTimeTask.destTime)
            {
                // A task that stays has already been moved to its next due time by CallCallBack.
                // It runs at most once per frame even if several intervals have passed.
                if (tempTimeTask.CallCallBack())
                {
                    tempTidList.Add(tempTimeTask.id);
                    // The task leaves slot i (unless its callback already deleted it) and the next
                    // task shifts into that slot, so i is stepped back to avoid skipping it.
                    taskTimeList.Remove(tempTimeTask);
                    //list长度变了 下面的任务会向前移动一位 需要减回来
                    i--;
                }
            }
        }
    }
    //检查计帧任务的实现
    private void CheckFrameTask()
    {
        for (int i = 0; i < tempTaskFrameList.Count; i++)
        {
            taskFrameList.Add(tempTaskFrameList[i]);
        }
        tempTaskFrameList.Clear();

        for (int i = 0; i < taskFrameList.Count; i++)
        {
            tempFrameTask = taskFrameList[i];
            // A task added on frame 100 with delay 2 runs on the first check at or after frame
            // 102.
            if (Time.frameCount >= tempFrameTask.destFrame)
            {
                //执行回调，如果返回true，则表示任务可以回收
                if (tempFrameTask.CallCallBack())
                {
                    tempTidList.Add(tempFrameTask.id);
                    taskFrameList.Remove(tempFrameTask);
                    //list长度变了 下面的任务会向前移动一位 需要减回来
                    i--;
                }
            }
        }
    }
    #endregion

    #region 间隔计时任务
    /// <summary>
    /// 添加一个计时任务
    /// </summary>
    /// <param name="callback">回调方法</param>
    /// <param name="delay">延迟</param>
    /// <param name="count">执行次数</param>
    /// <param name="isRealtime">是否使用真实时间</param>
    /// <param name="timeUnit">间隔时间单位,转换一毫秒,延时单位几乎全是秒,定时器默认使用毫秒单位</param>
    /// <returns>返回的为tid 该任务的id</returns>
    private float destTime;
    /// <summary>
    /// Converts delay to milliseconds, sets the absolute due time on the chosen clock and files the
    /// task as pending. The same converted delay becomes the repeat interval, so delay 1.5 in
    /// seconds with count 0 repeats every 1500 ms until deleted.
    /// </summary>
    public int AddTimeTask(Action callback, float delay, int count = 1, bool isRealtime = false, PETimeUnity timeUnit = PETimeUnity.Second)
    {
        delay = TimeUnitConvert(delay, timeUnit);
        if (isRealtime)
        {
            destTime = Time.realtimeSinceStartup * 1000 + delay;
        }
        else
        {
            destTime = Time.time * 1000 + delay;
        }
        // Adding the id to tidList right away reserves it before the task becomes active.
        int tid = GetTid();
        PETimeTask task = new PETimeTask(tid, callback, delay, destTime, count, isRealtime);
        tidList.Add(tid);
        tempTaskTimeList.Add(task);
        return tid;
    }
    /// <summary>
    /// 修改任务
    /// </summary>
    /// <param name="tid">任务id</param>
    /// <param name="callback"></param>
    /// <param name="delay"></param>
    /// <param name="count"></param>
    /// <param name="isRealtime"></param>
    /// <param name="timeUnit"></param>
    /// <returns>返回是否修改成功 ture：修改成功  false:修改失败（可能找不到这个ID）</returns>
    public bool ReplaceTimeTask(int tid, Action callback, float delay, int count = 1, bool isRealtime = false, PETimeUnity timeUnit = PETimeUnity.Second)
    {
        // Builds a fresh task under the same id, which restarts its countdown from now, and swaps
        // it in wherever the id is found. tidList is left unchanged because the id stays in use.
        delay = TimeUnitConvert(delay, timeUnit);
        destTime = (isRealtime ? Time.realtimeSinceStartup : Time.time) * 1000 + delay;
        PETimeTask task = new PETimeTask(tid, callback, delay, destTime, count, isRealtime);
        bool isChange = false;
        for (int i = 0; i < taskTimeList.Count; i++)
        {
            if (taskTimeList[i].id == tid)
            {
                taskTimeList[i] = task;
                isChange = true;
                break;
            }
        }
        // A task added this frame is still pending, so the pending list is searched when the
        // active one misses.
        if (!isChange)
        {
            for (int i = 0; i < tempTaskTimeList.Count; i++)
            {
                if (tempTaskTimeList[i].id == tid)
                {
                    tempTaskTimeList[i] = task;
                    isChange = true;
                    break;
                }
            }
        }
        if (!isChange)
        {
            Debug.Log("替换计时任务" + tid + "失败，找不到这个ID的计时任务");
        }
        return isChange;
    }
    /// <summary>
    /// 删除任务
    /// </summary>
    /// <param name="tid">任务id</param>
    /// <returns></returns>
    public bool DeleteTimeTask(int tid)
    {
        // Returns false, without logging, when the id is in neither list, as it is for a task that
        // has already finished.
        bool isDelete = IsContainsAndDel(tid, taskTimeList);
        if (!isDelete)
        {
            isDelete = IsContainsAndDel(tid, tempTaskTimeList);
        }
        return isDelete;
    }

    /// <summary>
    /// Removes the task with this id and frees the id in tidList at once, so GetTid can reuse it
    /// straight away.
    /// </summary>
    private bool IsContainsAndDel(int tid, List<PETimeTask> list)
    {
        bool isDelete = false;
        for (int i = 0; i < list.Count; i++)
        {
            if (tid == list[i].id)
            {
                list.RemoveAt(i);
                for (int j = 0; j < tidList.Count; j++)
                {
                    if (tid == tidList[j])
                    {
                        tidList.RemoveAt(j);
                        break;
                    }
                }
                isDelete = true;
                break;
            }
        }
        return isDelete;
    }
    #endregion
    #region 按帧计时任务
    /// <summary>
    /// 添加一个计帧任务
    /// </summary>
    /// <param name="callback">回调方法</param>
    /// <param name="delay">延迟</param>
    /// <param name="count">执行次数</param>
    /// <param name="timeUnit">间隔时间单位,转换一毫秒,延时单位几乎全是秒,定时器默认使用毫秒单位</param>
    /// <returns>返回的为tid 该任务的id</returns>
    public int AddFrameTask(Action callback, int delay, int count = 1, PETimeUnity timeUnit = PETimeUnity.Second)
    {

        // delay counts frames: the task is due at the current frame plus delay and repeats every
        // delay frames.
        int tid = GetTid();
        PEFrameTask task = new PEFrameTask(tid, callback, delay, Time.frameCount + delay, count);
        tidList.Add(tid);
        tempTaskFrameList.Add(task);
        return tid;
    }
    /// <summary>
    /// 修改任务
    /// </summary>
    /// <param name="tid">任务id</param>
    /// <param name="callback"></param>
    /// <param name="delay"></param>
    /// <param name="count"></param>
    /// <param name="timeUnit"></param>
    /// <returns>返回是否修改成功 ture：修改成功  false:修改失败（可能找不到这个ID）</returns>
    public bool ReplaceFrameTask(int tid, Action callback, int delay, int count = 1, PETimeUnity timeUnit = PETimeUnity.Second)
    {
        // Restarts the countdown from the current frame under the same id, searching active then
        // pending tasks as ReplaceTimeTask does.
        PEFrameTask task = new PEFrameTask(tid, callback, delay, Time.frameCount + delay, count);
        bool isChange = false;
        for (int i = 0; i < taskFrameList.Count; i++)
        {
            if (taskFrameList[i].id == tid)
            {
                taskFrameList[i] = task;
                isChange = true;
                break;
            }
        }
        if (!isChange)
        {
            for (int i = 0; i < tempTaskFrameList.Count; i++)
            {
                if (tempTaskFrameList[i].id == tid)
                {
                    tempTaskFrameList[i] = task;
                    isChange = true;
                    break;
                }
            }
        }
        if (!isChange)
        {
            Debug.Log("替换计时任务" + tid + "失败，找不到这个ID的计时任务");
        }
        return isChange;
    }
    /// <summary>
    /// 删除任务
    /// </summary>
    /// <param name="tid">任务id</param>
    /// <returns></returns>
    public bool DeleteFrameTask(int tid)
    {
        // Unlike DeleteTimeTask, a miss is logged.
        bool isDelete = IsContainsAndDel(tid, taskFrameList);
        if (!isDelete)
        {
            isDelete = IsContainsAndDel(tid, tempTaskFrameList);
        }
        if (!isDelete)
        {
            Debug.Log("删除计帧任务" + tid + "失败，找不到这个ID的计帧任务");
        }
        return isDelete;
    }
    //tid查找任务并删除
    private bool IsContainsAndDel(int tid, List<PEFrameTask> list)
    {
        // Same removal as the time-task overload, chosen by the list's element type.
        bool isDelete = false;
        for (int i = 0; i < list.Count; i++)
        {
            if (tid == list[i].id)
            {
                list.RemoveAt(i);
                for (int j = 0; j < tidList.Count; j++)
                {
                    if (tid == tidList[j])
                    {
                        tidList.RemoveAt(j);
                        break;
                    }
                }
                isDelete = true;
                break;
            }
        }
        return isDelete;
    }
    #endregion

    /// <summary>
    /// 时间单位转换
    /// </summary>
    /// <param name="delay"></param>
    /// <param name="timeUnit"></param>
    /// <returns></returns>
    private float TimeUnitConvert(float delay, PETimeUnity timeUnit)
    {
        // Converts to milliseconds: seconds ×1000, minutes ×60000, hours ×3600000, days ×86400000.
        // 2 minutes gives 120000. A unit not listed returns delay unchanged.
        if (timeUnit == PETimeUnity.MillisSecond)
        {
            return delay;
        }
        else
        {
            switch (timeUnit)
            {
                case PETimeUnity.Second:
                    delay *= 1000;
                    break;
                case PETimeUnity.Minute:
                    delay *= 1000 * 60;
                    break;
                case PETimeUnity.Hour:
                    delay *= 1000 * 60 * 60;
                    break;
                case PETimeUnity.Day:
                    delay *= 1000 * 60 * 60 * 24;
                    break;
            }
        }
        return delay;
    }
    #region tid回收系统  int值类型使用完了回收利用
    //获取下一个可用tid
    private static readonly string tidLock = "lock";
    /// <summary>
    /// Starts one past the last id handed out and steps forward, wrapping to 0 at int.MaxValue,
    /// until it finds an id not in tidList. With 2 and 3 in use and tid at 1, it tries 2, then 3,
    /// and returns 4. The result stays in tid, so the next search starts after it.
    /// </summary>
    private int GetTid()
    {
        lock (tidLock)
        {
            //tid只要对比完 tid可用就退出循环，返回出去使用
            tid++;
            bool isUse = false;
            while (true)
            {
                if (tid == int.MaxValue)
                {
                    tid = 0;
                }
                isUse = false;
                for (int i = 0; i < tidList.Count; i++)
                {
                    if (tid == tidList[i])
                    {
                        isUse = true;
                        break;
                    }
                }
                if (!isUse)
                {
                    break;
                }
                tid++;
            }
        }
        return tid;
    }

    /// <summary>
    /// Frees the ids of tasks that finished this frame so GetTid can hand them out again.
    /// </summary>
    private void RecycleTid()
    {
        for (int i = 0; i < tempTidList.Count; i++)
        {
            if (tidList.Contains(tempTidList[i]))
            {
                tidList.Remove(tempTidList[i]);
            }
        }
        tempTidList.Clear();
    }
    #endregion

    /// <summary>
    /// Scratch references to the task being checked in CheckTimeTask and CheckFrameTask, held as
    /// fields.
    /// </summary>
    private PETimeTask tempTimeTask;
    private PEFrameTask tempFrameTask;
}
