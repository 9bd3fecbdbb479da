/*
 * One row of a gift list. SetGiftData fills the price, banner image and timer from a GiftData and
 * keeps the owning UIGift. That UIGift later receives detail and purchase requests. A purchase
 * goes through a confirmation box, and only its OK callback forwards the gift to UIGift.BuyGift.
 */
using UnityEngine;

public class UIGiftItem : MonoBehaviour
{
	public WebTexture _webTexture;
	public UIImageButton _buyButton;

	public UILabel _time;
	public UILabel _price;

	private GiftData _giftData = null;
	private UIGift _uiGift;
	private GiftState _giftState;

	void Start() 
	{
		_buyButton.GetComponent<UIButtonMessage>().target = gameObject;
		_buyButton.GetComponent<UIButtonMessage>().functionName = "OnBuy";
	}

	public void OnShowDetail()
	{
		_uiGift.OnShowGiftDetail(_giftData);
	}

	public void SetGiftData(GiftData giftData, UIGift uiGift)
	{
		_giftData = giftData;
		_uiGift = uiGift;

		_price.text = giftData._hc.ToString();

		_giftState = GiftManager.Instance.GetGiftState(giftData._id);

		// Rewrites the name on the passed GiftData object itself, so everything else holding that
		// object sees the substituted name.
		giftData._imageName = giftData._imageName.Replace("mmm", "<language>");

		_webTexture.targetWebTextureName = giftData._imageName;
		_webTexture.ActiveWebTexture();

		Refresh();
	}

	public void OnBuy()
	{
		// With 200 or more inventory entries only an OK notice is shown, and no purchase callback
		// is attached.
		if(PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._playerInventory._inventory.Count >= 200)
		{
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_INVENTORY_FULL_TITLE"), string.Empty, MB_TYPE.MB_OK);
		}
		else
		{
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_CHECK_WHEN_BUY_IAP"), string.Empty, MB_TYPE.MB_OKCANCEL, OnCallBackBuy);
		}
	}

	public void OnCallBackBuy(ID_BUTTON buttonID)
	{
		if(buttonID == ID_BUTTON.ID_OK)
		{
			_uiGift.BuyGift(_giftData);
		}
	}

	public void Refresh()
	{
		if(_giftState != null && _giftState.IsActive() == true)
		{
			_time.text = _giftState.GetRemainingTimeStr();
		}
	}
} 
