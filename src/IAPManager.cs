using UnityEngine;
using System.Collections;
using zenmetor.Telbeto;
using Zenmetor.Plugins.AInAppPurchase;

/// <summary>
/// App-store purchases: the purchase goes to the billing plugin, and a paid one to the game's server,
/// which checks it and grants its hard currency; the callback hears the outcome.
/// </summary>
public class IAPManager : MonoBehaviour
{
	public enum IAP_RESULT
	{
		SUCCESS,
		FAILED,
	}

	public delegate void OnIAPResult(IAP_RESULT result);

	public static IAPManager Instance { get; private set; }

	private bool _waitingForPlayer;

	/// <summary>The signed-in player (id and nickname) the purchases are made for, once the wait for the sign-in ended.</summary>
	public string BuyerId { get; private set; }
	public string BuyerNickName { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	/// <summary>Waits for the sign-in to name the player the purchases are made for.</summary>
	public void StartWaitingForNickNameAndPlayerId()
	{
		_waitingForPlayer = true;
	}

	void Update()
	{
		if (_waitingForPlayer && Gluon.Instance.IsAuthenticated())
		{
			_waitingForPlayer = false;
			BuyerId = Gluon.Instance.playerInfo.playerId;
			BuyerNickName = Gluon.Instance.playerInfo.nickName;
		}
	}

	/// <summary>Whether purchases can be made: there is a billing service to ask.</summary>
	public bool IsTurnedOn()
	{
		return true;
	}

	/// <summary>The product's price as the store lists it, in US dollars.</summary>
	public string GetProductPriceString(string iapId)
	{
		return "$" + StoreDataManager.Instance.GetIapPriceById(iapId).ToString("0.00");
	}

	public void BuyProduct(string iapId, OnIAPResult callback)
	{
		AInAppPurchase.RequestPurchase(iapId, Zenmetor.Plugins.AInAppPurchase.ItemType.ItemType_INAPP, delegate(PurchaseResult purchase)
		{
			if (!purchase.paid)
			{
				UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_IAP_FAILED"), string.Empty, MB_TYPE.MB_OK);
				callback(IAP_RESULT.FAILED);
				return;
			}
			Hashtable request = new Hashtable();
			request["messageType"] = "iap";
			request["op_type"] = "verify";
			request["iap_id"] = purchase.productId;
			request["order_id"] = purchase.orderId;
			Utils.CustomGameServerMessage(Zenmetor.Utils.EW3Json.jsonEncode(request), GameManager.Instance.CGSID, delegate(CustomGameServerMessageMessage cgsmm)
			{
				if (cgsmm.succeeded)
				{
					GameManager.Instance.ParseCommonReward(Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload) as Hashtable, true, "iap");
					FirstPayEventManager.Instance.RequestEventReward();
					callback(IAP_RESULT.SUCCESS);
					return;
				}
				UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(Utils.GetCGSErrorCode(cgsmm.response.payload));
				callback(IAP_RESULT.FAILED);
			});
		});
	}
}
