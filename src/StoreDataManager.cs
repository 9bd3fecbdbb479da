using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Serves the store data of Resources/StoreData.json: one store list for each language.
/// </summary>
public class StoreDataManager : MonoBehaviour
{
	public static StoreDataManager Instance { get; private set; }

	private readonly List<StoreDataForLanuage> _languages = new List<StoreDataForLanuage>();

	/// <summary>The month card's app-store product.</summary>
	public MonthCardIAP _monthCardIAP;

	/// <summary>The store data is loaded.</summary>
	public bool IsReady { get; private set; }

	void Awake()
	{
		Instance = this;
		_monthCardIAP = Resources.Load<MonthCardIAP>("MonthCardIAP");
		var asset = Resources.Load("StoreData") as TextAsset;
		var list = asset == null ? null : Zenmetor.Utils.EW3Json.jsonDecode(asset.text) as ArrayList;
		if (list == null)
		{
			return;
		}
		foreach (Hashtable entry in list)
		{
			var language = new StoreDataForLanuage();
			language.LoadFrom(entry);
			_languages.Add(language);
		}
		IsReady = true;
	}

	/// <summary>The store list of the current language, else the first one.</summary>
	public StoreDataList GetStoreDataListByCurrentLanguage()
	{
		foreach (StoreDataForLanuage language in _languages)
		{
			if (language._language == Localization.instance.currentLanguage)
			{
				return language._storeDataList;
			}
		}
		return _languages.Count > 0 ? _languages[0]._storeDataList : ScriptableObject.CreateInstance<StoreDataList>();
	}

	/// <summary>The store row of that id in the current language's list, or null.</summary>
	public StoreData GetStoreData(string storeId)
	{
		return GetStoreDataListByCurrentLanguage()._dataList.Find(data => data._id == storeId);
	}

	private StoreDiscountDataList _discountDataList;

	/// <summary>
	/// The discount in force now on a screen's purchases of that kind (e.g. "evolution_all"), from
	/// Resources/StoreDiscountDataList; null when none holds (or there is no such file).
	/// </summary>
	public StoreDiscountData GetValidDiscountDataByUIType(string uiType)
	{
		if (_discountDataList == null)
		{
			_discountDataList = Resources.Load<StoreDiscountDataList>("StoreDiscountDataList") ?? ScriptableObject.CreateInstance<StoreDiscountDataList>();
		}
		return _discountDataList._dataList.Find(data => data.ui_type == uiType && data.Valid);
	}

	/// <summary>The US dollar price of an in-app purchase, 0 for an unknown one.</summary>
	public double GetIapPriceById(string iapId)
	{
		return GetStoreDataListByCurrentLanguage().GetIAPKontagentPrice(iapId);
	}
}
