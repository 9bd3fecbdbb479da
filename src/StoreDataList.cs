/*
 * Store entries are converted to and from nested Hashtable and ArrayList trees and JSON text.
 * StoreDataList writes each StoreData entry into its own Hashtable under "_dataList", and LoadFrom
 * rebuilds the list from that same shape. StoreDataForLanuage wraps one such list with a language
 * string, nesting the list's table under "_storeDataList". The JSON methods encode or decode that
 * tree, and GetIAPKontagentPrice searches the loaded entries for an IAP product's USD price.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Cost
{
    public Int32 _softCurrency;
    public Int32 _hardCurrency;
}

[Serializable]
public class ItemPack
{
    public String _itemID;
    public Int32 _count;
}

[Serializable]
public class StoreDataForLanuage
{
    public string _language;
    /// <summary>
    /// Created with the object, so LoadFrom fills this instance in place rather than replacing it.
    /// </summary>
    public StoreDataList _storeDataList = ScriptableObject.CreateInstance<StoreDataList>();

    public void SaveTo(Hashtable saveObject)
    {
        saveObject[ "_language" ] = _language ;

        Hashtable storeDataList = new Hashtable() ;
        _storeDataList.SaveTo(storeDataList) ;
        saveObject[ "_storeDataList" ]  = storeDataList ; 
    }

    public void LoadFrom(Hashtable saveObject)
    {
        _language = (string)saveObject[ "_language" ] ;
        // The nested table must hold a "_dataList" ArrayList of entry tables, as written by
        // SaveTo.
        _storeDataList.LoadFrom((Hashtable)saveObject[ "_storeDataList" ]) ;

    }
}

public class StoreDataList : ScriptableObject
{
    public List<StoreData> _dataList = new List<StoreData>();

    public void SaveTo(Hashtable saveObject)
    {
        ArrayList _storeDataList = new ArrayList();
        foreach (StoreData entry in _dataList)
        {
            Hashtable _storeData = new Hashtable();
            entry.SaveTo(_storeData);
            _storeDataList.Add(_storeData);
        }
        saveObject["_dataList"] = _storeDataList;
    }

    public void LoadFrom(Hashtable saveObject)
    {
        ArrayList _storeDataList = (ArrayList)saveObject["_dataList"];

        // Cleared first so a reload replaces the entries instead of appending duplicates.
        _dataList.Clear();

        foreach (object _entry in _storeDataList)
        {
            Hashtable _storeData = (Hashtable)_entry;
            StoreData d = new StoreData();
            d.LoadFrom(_storeData);
            _dataList.Add(d);
        }
    }

    public string SaveToJson()
    {
        Hashtable tabel = new Hashtable();

        this.SaveTo(tabel);
        return Zenmetor.Utils.EW3Json.jsonEncode(tabel);
    }

    public void LoadFromJson(string jsonstring)
    {
        // A null or empty string is turned into an empty JSON object before decoding.
        if (jsonstring == null || jsonstring == string.Empty)
        {
            jsonstring = "{}";
        }

        // Any exception from decoding, casting or loading is swallowed, so bad input leaves the
        // list cleared or only partly filled, with no error reported.
        try
        {
            Hashtable objc = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(jsonstring);
            this.LoadFrom(objc);
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Returns the price of the first IAP entry whose id matches; 0 when nothing matches, which
    /// callers cannot tell apart from a real zero price.
    /// </summary>
    public int GetIAPKontagentPrice(string productId)
    {
        foreach (StoreData storeData in _dataList)
        {
            if (storeData.IsIAP && storeData._iapInfo._iapId == productId)
            {
                return storeData._iapInfo._USD_price;
            }
        }

        return 0;
    }
}
