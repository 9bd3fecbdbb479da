using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The soul store's stock, kept by the server (messageType "soulstore"): its slots, the hc the next
/// refresh costs, paid refreshes and purchases. The screens hear _onAccessOK when the stock has come,
/// _onAccessFail when it could not be had, and _onBuySuccess when a slot was bought.
/// </summary>
public class SoulStoreManager : MonoBehaviour
{
	public delegate void FUNCTION_VOID();

	public static SoulStoreManager Instance { get; private set; }

	public FUNCTION_VOID _onAccessOK;
	public FUNCTION_VOID _onAccessFail;
	public FUNCTION_VOID _onBuySuccess;

	/// <summary>The slots in the server's order; Buy names them from 1.</summary>
	public List<SoulStoreItem> _soulStoreItemList = new List<SoulStoreItem>();
	/// <summary>The hc the next refresh costs.</summary>
	public int _refreshHC;

	private bool _refresh;
	private int _buyIndex;
	private int _buyDiscount;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>Asks for the stock; with refresh, for a new stock, paid with _refreshHC hc.</summary>
	public void DownloadSoulStoreAttributes(bool refresh)
	{
		_refresh = refresh;
		ConnectManager.Instance.RegisterHandler(DoDownload, refresh);
	}

	private void DoDownload()
	{
		Hashtable request = new Hashtable();
		request["messageType"] = "soulstore";
		request["op_type"] = "list";
		request["refresh"] = _refresh;
		Utils.CustomGameServerMessage(Zenmetor.Utils.EW3Json.jsonEncode(request), GameManager.Instance.CGSID, OnDownload);
	}

	private void OnDownload(zenmetor.Telbeto.CustomGameServerMessageMessage cgsmm)
	{
		Hashtable reply = Reply(cgsmm, DoDownload);
		if (reply == null)
		{
			if (_onAccessFail != null)
			{
				_onAccessFail();
			}
			return;
		}
		if (_onAccessOK != null)
		{
			_onAccessOK();
		}
	}

	/// <summary>Buys the slot (from 1); discount is 1 when its discount price is the one paid, else 0.</summary>
	public void Buy(int index, int discount)
	{
		_buyIndex = index;
		_buyDiscount = discount;
		ConnectManager.Instance.RegisterHandler(DoBuy, true);
	}

	private void DoBuy()
	{
		Hashtable request = new Hashtable();
		request["messageType"] = "soulstore";
		request["op_type"] = "buy";
		request["index"] = _buyIndex;
		request["discount"] = _buyDiscount;
		Utils.CustomGameServerMessage(Zenmetor.Utils.EW3Json.jsonEncode(request), GameManager.Instance.CGSID, OnBuy);
	}

	private void OnBuy(zenmetor.Telbeto.CustomGameServerMessageMessage cgsmm)
	{
		if (Reply(cgsmm, DoBuy) != null && _onBuySuccess != null)
		{
			_onBuySuccess();
		}
	}

	/// <summary>
	/// The reply of a successful request, taken in: the slots, the refresh price, the new balances
	/// and the items bought ("items_granted", into the profile's inventory). Null when it failed: a
	/// game error is shown, and a request with no usable reply is sent again.
	/// </summary>
	private Hashtable Reply(zenmetor.Telbeto.CustomGameServerMessageMessage cgsmm, ConnectManager.sourceAPIDelegate send)
	{
		if (!cgsmm.succeeded)
		{
			string errorCode = Utils.GetCGSErrorCode(cgsmm.response.payload);
			bool gameError = !string.IsNullOrEmpty(errorCode);
			ConnectManager.Instance.SendACK(send, gameError, gameError ? errorCode : "99999", cgsmm.response.errorType.ToString(), cgsmm.response.description);
			if (gameError)
			{
				UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode);
			}
			return null;
		}
		ConnectManager.Instance.SendACK(send, true, string.Empty, string.Empty, string.Empty);
		Hashtable reply = Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload.ToString()) as Hashtable;
		if (reply == null)
		{
			return null;
		}
		_soulStoreItemList.Clear();
		foreach (Hashtable slot in (ArrayList)reply["items"])
		{
			SoulStoreItem item = new SoulStoreItem();
			item.LoadFrom(slot);
			_soulStoreItemList.Add(item);
		}
		_refreshHC = Convert.ToInt32(reply["refresh_hc"]);

		// The balances and the items granted; the slot list is not a reward.
		Hashtable reward = new Hashtable();
		reward["hc_current"] = reply["hc_current"];
		reward["sc_current"] = reply["sc_current"];
		reward["soul_current"] = reply["soul_current"];
		reward["items"] = reply["items_granted"];
		GameManager.Instance.ParseCommonReward(reward, true, "soulstore");
		return reply;
	}
}
