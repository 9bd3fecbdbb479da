/*
 * Each enable rebuilds the grid with a cell for each gift whose state is active. The cells report
 * a tap back through OnShowGiftDetail and BuyGift. BuyGift sends a store request, and
 * OnBuyGiftResponse either applies the rewards or shows an error.
 */
using UnityEngine;
using System.Collections;
using zenmetor.Telbeto;

/// <summary>
/// The gift pack screen: one UIGiftItem for each pack on sale, its detail, and buying a pack with hard
/// currency from the server.
/// </summary>
public class UIGift : MonoBehaviour
{
	public UIGrid _grid;
	public UIGiftItem _giftItemPrefab;
	public UILabel _detail;

	void OnEnable()
	{
		// The old cells are cleared first, so opening the screen again does not add a second set.
		foreach (Transform child in _grid.transform)
		{
			NGUITools.Destroy(child.gameObject);
		}
		foreach (GiftData gift in DataManager.Instance._giftDataList._dataList)
		{
			if (!GiftManager.Instance.GetGiftState(gift._id).IsActive())
			{
				continue;
			}
			UIGiftItem item = NGUITools.AddChild(_grid.gameObject, _giftItemPrefab.gameObject).GetComponent<UIGiftItem>();
			item.name = gift._id;
			item.SetGiftData(gift, this);
		}
		// The grid is laid out again after the cells are added.
		_grid.Reposition();
	}

	public void OnShowGiftDetail(GiftData gift)
	{
		_detail.text = Localization.instance.Get(gift._id) + ": " + gift._hc;
	}

	public void BuyGift(GiftData gift)
	{
		Hashtable request = new Hashtable();
		request["messageType"] = "store";
		request["op_type"] = "buy_gift";
		request["id"] = gift._id;
		// The request returns at once; the result comes later through OnBuyGiftResponse.
		Utils.CustomGameServerMessage(Zenmetor.Utils.EW3Json.jsonEncode(request), GameManager.Instance.CGSID, OnBuyGiftResponse);
	}

	private void OnBuyGiftResponse(CustomGameServerMessageMessage cgsmm)
	{
		if (cgsmm.succeeded)
		{
			GameManager.Instance.ParseCommonReward(Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload) as Hashtable, true, "gift");
			return;
		}
		string errorCode = Utils.GetCGSErrorCode(cgsmm.response.payload);
		// A failure with no error code in the payload is shown as a connection error.
		if (string.IsNullOrEmpty(errorCode))
		{
			GluonCGSManager.Instance.popupConnectError();
		}
		else
		{
			UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode);
		}
	}

	void OnClickBack()
	{
		UIManager.Instance.CloseUI("UIGift");
		UIManager.Instance.OpenUI("TownHome");
	}
}
