/*
 * Tracks a start/end time window and, when UpdateTimer is polled, runs CallbackUpdate while inside
 * the window and CallbackEnd once after leaving it.
 */
using System;
using UnityEngine;

public class SimpleTimer
{
    public DateTime StartTime = DateTime.MinValue;
    public DateTime EndTime = DateTime.MinValue;

    private bool callbackEndInvoked = false;
    private void Log(string msg) {
        if (this == RaidBossEventManager.Instance.eventInfo.eventTimer) {
            Debug.Log(msg);
        }
    }
    public Action CallbackUpdate;
    public Action CallbackEnd;

    public bool IsValid {
        get {
            return TimeUtils.IsBetweenTime(StartTime, EndTime);
        }
    }

    public string TimeLeft {
        get {
            return IsValid ? TimeUtils.GetSurplusTimeString1(EndTime) : string.Empty;
        }
    }

    public string TimeLeft2 {
        get {
            return IsValid ? TimeUtils.GetSurPlusTimeString2(EndTime) : string.Empty;
        }
    }

    public void Init()
    {
        // A timer already outside its window at Init counts as ended, so UpdateTimer will not run
        // CallbackEnd for it until Init is called again.
        callbackEndInvoked = !IsValid;
    }

    public void UpdateTimer()
    {
        if (IsValid)
        {
            if (CallbackUpdate != null)
                CallbackUpdate();
        }
        else
        {
            if (!callbackEndInvoked)
            {
                // The flag is set before the callback runs, so later polls outside the window do
                // nothing.
                callbackEndInvoked = true;
                if (CallbackEnd != null)
                    CallbackEnd();
            }
        }
    }
}
