using System;
using System.Collections;

/// <summary>What an app-store row sells: its product id, US dollar price and the currency it gives.</summary>
[Serializable]
public class IAPInfo
{
	public string _iapId;
	public int _USD_price;
	public int _hc;
	public int _sc;
	/// <summary>Hard currency given on top, shown as the bonus.</summary>
	public int _extraHc;
}

/// <summary>What a store row sells for currency: the item, how many, and its prices.</summary>
[Serializable]
public class StoreNormalInfo
{
	public string _itemID;
	public int _count;
	public int _softCurrency;
	public int _hardCurrency;
	public int _discountSoftCurrency;
	public int _dissountHardCurrency;
}

/// <summary>One row of the store: what it sells, for which currency, when and to which levels it shows.</summary>
[Serializable]
public class StoreData
{
	public string _id;
	public StoreItemType _storeType;
	public string _displayNameIds;
	public string _storeIconName;
	public int _order;
	public bool _isVisibleOnStore = true;
	public bool _isNew;
	public bool _isRecommend;
	/// <summary>The levels and the time window ("0" for always) in which the row shows.</summary>
	public int _visibleLevelMin;
	public int _visibleLevelMax = 999;
	public string _visibleStartTime = "0";
	public string _visibleEndTime = "0";
	/// <summary>The sale: its fraction off (0.2 for 20%) and its window, empty when there is none.</summary>
	public float _discount;
	public string _discountStartTime = string.Empty;
	public string _discountEndTime = string.Empty;
	public StoreNormalInfo _normalInfo = new StoreNormalInfo();
	public IAPInfo _iapInfo;

	/// <summary>Sold for real money through the app store.</summary>
	public bool IsIAP
	{
		get { return _iapInfo != null && !string.IsNullOrEmpty(_iapInfo._iapId); }
	}

	/// <summary>Sells currency rather than an item.</summary>
	public bool IsCurrency
	{
		get { return _storeType == StoreItemType.HC || _storeType == StoreItemType.TOKEN; }
	}

	public bool IsMonthCard
	{
		get { return IsIAP && StoreDataManager.Instance._monthCardIAP != null && _iapInfo._iapId == StoreDataManager.Instance._monthCardIAP.iap_id; }
	}

	/// <summary>In its sale window now.</summary>
	public bool IsOnSale()
	{
		if (_discountStartTime.Length == 0 || _discountEndTime.Length == 0)
		{
			return false;
		}
		return TimeUtils.IsBetweenTime(TimeUtils.GetPSTDateTime(), _discountStartTime, _discountEndTime);
	}

	/// <summary>What an app-store row gives: soft currency, hard currency and the extra hard currency.</summary>
	public void GetIAPSellInfo(out int sc, out int hc, out int extra)
	{
		sc = _iapInfo._sc;
		hc = _iapInfo._hc;
		extra = _iapInfo._extraHc;
	}

	public void SaveTo(Hashtable saveObject)
	{
		saveObject["_id"] = _id;
		saveObject["_storeType"] = _storeType.ToString();
		saveObject["_displayNameIds"] = _displayNameIds;
		saveObject["_storeIconName"] = _storeIconName;
		saveObject["_order"] = _order;
		saveObject["_isVisibleOnStore"] = _isVisibleOnStore;
		saveObject["_isNew"] = _isNew;
		saveObject["_isRecommend"] = _isRecommend;
		saveObject["_visibleLevelMin"] = _visibleLevelMin;
		saveObject["_visibleLevelMax"] = _visibleLevelMax;
		saveObject["_visibleStartTime"] = _visibleStartTime;
		saveObject["_visibleEndTime"] = _visibleEndTime;
		saveObject["_discount"] = _discount;
		saveObject["_discountStartTime"] = _discountStartTime;
		saveObject["_discountEndTime"] = _discountEndTime;
		Hashtable normal = new Hashtable();
		normal["_itemID"] = _normalInfo._itemID;
		normal["_count"] = _normalInfo._count;
		normal["_softCurrency"] = _normalInfo._softCurrency;
		normal["_hardCurrency"] = _normalInfo._hardCurrency;
		normal["_discountSoftCurrency"] = _normalInfo._discountSoftCurrency;
		normal["_dissountHardCurrency"] = _normalInfo._dissountHardCurrency;
		saveObject["_normalInfo"] = normal;
		if (IsIAP)
		{
			Hashtable iap = new Hashtable();
			iap["_iapId"] = _iapInfo._iapId;
			iap["_USD_price"] = _iapInfo._USD_price;
			iap["_hc"] = _iapInfo._hc;
			iap["_sc"] = _iapInfo._sc;
			iap["_extraHc"] = _iapInfo._extraHc;
			saveObject["_iapInfo"] = iap;
		}
	}

	public void LoadFrom(Hashtable saveObject)
	{
		_id = (string)saveObject["_id"];
		_storeType = (StoreItemType)Enum.Parse(typeof(StoreItemType), (string)saveObject["_storeType"]);
		_displayNameIds = saveObject["_displayNameIds"] as string;
		_storeIconName = saveObject["_storeIconName"] as string;
		_order = ToInt(saveObject["_order"], 0);
		_isVisibleOnStore = saveObject["_isVisibleOnStore"] == null || (bool)saveObject["_isVisibleOnStore"];
		_isNew = saveObject["_isNew"] != null && (bool)saveObject["_isNew"];
		_isRecommend = saveObject["_isRecommend"] != null && (bool)saveObject["_isRecommend"];
		_visibleLevelMin = ToInt(saveObject["_visibleLevelMin"], 0);
		_visibleLevelMax = ToInt(saveObject["_visibleLevelMax"], 999);
		_visibleStartTime = saveObject["_visibleStartTime"] as string ?? "0";
		_visibleEndTime = saveObject["_visibleEndTime"] as string ?? "0";
		_discount = saveObject["_discount"] == null ? 0f : Convert.ToSingle(saveObject["_discount"]);
		_discountStartTime = saveObject["_discountStartTime"] as string ?? string.Empty;
		_discountEndTime = saveObject["_discountEndTime"] as string ?? string.Empty;
		Hashtable normal = saveObject["_normalInfo"] as Hashtable ?? new Hashtable();
		_normalInfo._itemID = normal["_itemID"] as string;
		_normalInfo._count = ToInt(normal["_count"], 0);
		_normalInfo._softCurrency = ToInt(normal["_softCurrency"], 0);
		_normalInfo._hardCurrency = ToInt(normal["_hardCurrency"], 0);
		_normalInfo._discountSoftCurrency = ToInt(normal["_discountSoftCurrency"], 0);
		_normalInfo._dissountHardCurrency = ToInt(normal["_dissountHardCurrency"], 0);
		Hashtable iap = saveObject["_iapInfo"] as Hashtable;
		_iapInfo = iap == null ? null : new IAPInfo
		{
			_iapId = (string)iap["_iapId"],
			_USD_price = ToInt(iap["_USD_price"], 0),
			_hc = ToInt(iap["_hc"], 0),
			_sc = ToInt(iap["_sc"], 0),
			_extraHc = ToInt(iap["_extraHc"], 0),
		};
	}

	private static int ToInt(object value, int missing)
	{
		return value == null ? missing : Convert.ToInt32(value);
	}
}
