using System;
using System.Collections;

/// <summary>The in-app purchase a store row sells: its store id and its price in US dollars.</summary>
[Serializable]
public class IAPInfo
{
	public string _iapId;
	public int _USD_price;
}

/// <summary>One row of the store.</summary>
[Serializable]
public class StoreData
{
	public string _id;
	public StoreItemType _storeType;
	public IAPInfo _iapInfo;

	/// <summary>Sold for real money through the app store.</summary>
	public bool IsIAP
	{
		get { return _iapInfo != null && !string.IsNullOrEmpty(_iapInfo._iapId); }
	}

	public void SaveTo(Hashtable saveObject)
	{
		saveObject["_id"] = _id;
		saveObject["_storeType"] = _storeType.ToString();
		if (IsIAP)
		{
			Hashtable iap = new Hashtable();
			iap["_iapId"] = _iapInfo._iapId;
			iap["_USD_price"] = _iapInfo._USD_price;
			saveObject["_iapInfo"] = iap;
		}
	}

	public void LoadFrom(Hashtable saveObject)
	{
		_id = (string)saveObject["_id"];
		_storeType = (StoreItemType)Enum.Parse(typeof(StoreItemType), (string)saveObject["_storeType"]);
		Hashtable iap = saveObject["_iapInfo"] as Hashtable;
		_iapInfo = iap == null ? null : new IAPInfo { _iapId = (string)iap["_iapId"], _USD_price = Convert.ToInt32(iap["_USD_price"]) };
	}
}
