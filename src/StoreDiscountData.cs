/*
 * Discount records with string start and end times. Valid tests the time from
 * TimeUtils.GetPSTDateTime against that window, RemainTimeStr formats the time left until the end,
 * and OnUpdateLiveOpesData fills fields from a Hashtable.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StoreDiscountData {

    public string id;
    public string ui_type;
    public string start_time;
    public string end_time;
    public float discount;

    public bool Valid
    {
        get
        {
            return TimeUtils.IsBetweenTime(TimeUtils.GetPSTDateTime(),
                                          start_time, end_time);
        }
    }

    public String RemainTimeStr
    {
        get
        {
            // end_time is parsed with "," as the separator, so it must be stored in that
            // comma-split form.
            DateTime endTime = TimeUtils.ConvertFromStringWithSplit(end_time, ",");
            return TimeUtils.GetSurplusTimeString(endTime);
        }
    }

    public static void OnUpdateLiveOpesData(StoreDiscountData obj, Hashtable tabel)
    {
        Utils.LoadFromTable(obj, tabel, false);
    }
}

public class StoreDiscountDataList : ScriptableObject
{
    public List<StoreDiscountData> _dataList = new List<StoreDiscountData>();
}
