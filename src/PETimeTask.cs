/*
 * Task records for TimerSystem: one is due at a frame number, the other at a time in milliseconds.
 * CallCallBack runs the callback, logs any exception instead of rethrowing it, and reports whether
 * the task is finished. A null callback or a count of 1 finishes it. Any other nonzero count is
 * lowered by one, a count of 0 never finishes, and a task that stays moves its due point forward
 * by one interval.
 */
using System;
using UnityEngine;

public class PEFrameTask
{
    public int id;
    public int destFrame;
    /// <summary>
    /// Interval in frames, added to destFrame after each run that does not finish the task.
    /// </summary>
    public int dest;
    public Action callBack;
    public int count;

    public PEFrameTask(int id, Action callBack, int dest, int destFrame, int count)
    {
        this.id = id;
        this.callBack = callBack;
        this.dest = dest;
        this.destFrame = destFrame;
        this.count = count;
    }
    //调用回调; return true:该任务完成可以回收了  return false:该任务不需要回收
    public bool CallCallBack()
    {
        if (callBack == null)
        {
            Debug.Log("定时任务的回调为空");
            return true;
        }
        try
        {
            callBack();
        }
        catch (Exception e)
        {
            Debug.Log("调用定时任务回调出错...:" + e.ToString());
        }
        // A count of 3 gives three runs: 3 becomes 2, 2 becomes 1, and the run at 1 returns true.
        if (count == 1)
        {
            return true;
        }
        if (count != 0)
        {
            count--;
        }
        destFrame += dest;
        return false;
    }
}
public class PETimeTask
{
    public int id;
    public float destTime;
    /// <summary>
    /// Interval in milliseconds. destTime is an absolute millisecond timestamp on Time.time or on
    /// realtimeSinceStartup, as chosen by isRealtime.
    /// </summary>
    public float dest;
    public Action callBack;
    public int count;
    public bool isRealtime;

    public PETimeTask(int id, Action callBack, float dest, float destTime, int count, bool isRealtime)
    {
        this.id = id;
        this.callBack = callBack;
        this.dest = dest;
        this.destTime = destTime;
        this.count = count;
        this.isRealtime = isRealtime;
    }
    //调用回调; return true:该任务完成可以回收了  return false:该任务不需要回收
    public bool CallCallBack()
    {
        if (callBack == null)
        {
            Debug.Log("定时任务的回调为空");
            return true;
        }
        try
        {
            callBack();
        }
        catch (Exception e)
        {
            Debug.Log("调用定时任务回调出错...:" + e.ToString());
        }
        if (count == 1)
        {
            return true;
        }
        if (count != 0)
        {
            count--;
        }
        destTime += dest;
        return false;
    }
}
