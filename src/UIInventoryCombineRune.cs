/*
 * Drives the rune combine dialog: it shows the selected rune beside the rune a combine would
 * produce, lets the player pay in hard or soft currency, and sends a rune_upgrade message to the
 * game server. A pay click stores the inventory position and cost type in fields and plays the
 * combine effect for one second. It then hands DoSendUpgradeRuneRequest to ConnectManager, so the
 * send reads those fields instead of arguments. The response is acknowledged, its payload is kept
 * in reslutHT, and the success or failed panel is shown. The payload only reaches rewards and the
 * inventory list when the player closes the dialog or moves on to the gacha screen.
 * ShowCombineRune must run first, since the panels and handlers read the _curInventoryItem it
 * sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIInventoryCombineRune : MonoBehaviour
{
	public GameObject _combineRunePanel;
	public GameObject _combineRuneSuccessPanel;
	public GameObject _combineRuneFailedPanel;
	public GameObject _combineRuneBG;

	public UILabel _leftAtt;
	public UILabel _leftCount;
	public UISprite _leftBG;
	public UITexture _leftIcon;
	public UILabel _rightAtt;
	public UILabel _rightCount;
	public UISprite _rightBG;
	public UITexture _rightIcon;

	public UIImageButton _hcButton;
	public UILabel _hcNeeded;
	public UILabel _hcTips;
	public UIImageButton _scButton;
	public UILabel _scNeeded;
	public UILabel _scTips;

	public GameObject _combineEffect;

	public UILabel _successRuneName;
	public UITexture _successRuneIcon;
	public UISprite _successRuneBG;
	public UILabel _successRuneAtt;
	public UIImageButton _successConfirmButton;
	
	public UILabel _failedTips;
	public UITexture _failedTokenIcon;
	public UIImageButton _failedConfirmButton;
	public UIImageButton _failedMakeOfferingButton;

	UIInventory _uiInventory;
	UIInventoryItem _curInventoryItem;
	bool _isUpgrading = false;
	GameObject _hcNotEnough;

	/// <summary>
	/// Server payload of the last finished combine, held until HandleResult applies it; null when
	/// nothing is pending.
	/// </summary>
	Hashtable reslutHT;

	//for delay
	int _send_inventoryPos;
	string _send_costType;


	public UIInventory UIInventory { get { return _uiInventory; } set { _uiInventory = value; } }

	/// <summary>
	/// Stores the item whose rune is combined, shows only the main combine panel over the
	/// background, then fills it.
	/// </summary>
	public void ShowCombineRune(UIInventoryItem inventoryItem) 
	{
		_curInventoryItem = inventoryItem;
		_combineRuneBG.SetActive(true);
		_combineRunePanel.SetActive(true);
		_combineRuneSuccessPanel.SetActive(false);
		_combineRuneFailedPanel.SetActive(false);
		
		InitCombineRunePanel();
	}
	
	/// <summary>
	/// Rewires both pay buttons to this object's handlers and enables them again, because a
	/// previous attempt leaves them disabled. The left side shows the owned rune and how many are
	/// consumed; the right side shows the rune given on success and its count.
	/// </summary>
	void InitCombineRunePanel() 
	{
		_hcButton.GetComponent<UIButtonMessage>().target = this.gameObject;
		_hcButton.GetComponent<UIButtonMessage>().functionName = "OnClickCombineHCButton";
		_scButton.GetComponent<UIButtonMessage>().target = this.gameObject;
		_scButton.GetComponent<UIButtonMessage>().functionName = "OnClickCombineSCButton";
		
		_isUpgrading = false;
		
		_hcButton.isEnabled = true;
		_scButton.isEnabled = true;
	
		RuneData inventoryRuneData = _curInventoryItem.ObservedItem.ItemRuneData;
		
		_leftAtt.text = ItemInventory.GetRuneAttributeString(inventoryRuneData);
		_leftCount.text = "x" + inventoryRuneData._upgradeCount;
		_leftIcon.mainTexture = UIUtils.LoadTexture(_curInventoryItem.ObservedItem.ItemData);

		// Copies the sprite of the first active background among the item's first five; if none is
		// active, _leftBG keeps the sprite it already had.
		for(int i=0; i<5; ++i){
			UISprite background = _curInventoryItem._backgrounds[i];
			if(background.gameObject.activeSelf){
				_leftBG.spriteName = background.spriteName;
				break;
			}
		}
		
		ItemData combinedItemData = DataManager.Instance.GetItemData(inventoryRuneData._successItemId);
		RuneData combinedRuneData = DataManager.Instance.GetRuneData(inventoryRuneData._successItemId);
		_rightAtt.text = ItemInventory.GetRuneAttributeString(combinedRuneData);
		_rightCount.text = "x" + inventoryRuneData._successItemCount;
		_rightIcon.mainTexture = UIUtils.LoadTexture(combinedItemData);
		// The result's rare level indexes the item's background sprites directly, so it must lie
		// inside _backgrounds.
		_rightBG.spriteName = _curInventoryItem._backgrounds[combinedItemData._rareLevel].spriteName;

		UpdateCoinsLabel();
		
		// Maps the soft-currency success rate to a localization key. For example, a rate of 0.5
		// fails the 1 and 0.7 tests, passes 0.4 and gives IDS_COMBINE_CHANCE_MODERATE. Only
		// _scTips is set from it.
		string str = "IDS_COMBINE_CHANCE_";
		if(inventoryRuneData._scSuccessRate >= 1f) str+= "GUARANTEED";
		else if(inventoryRuneData._scSuccessRate >= 0.7f) str+= "HIGH";
		else if(inventoryRuneData._scSuccessRate >= 0.4f) str+= "MODERATE";
		else if(inventoryRuneData._scSuccessRate >= 0.2f) str+= "LOW";
		else str+= "VERY_LOW";
		
		_scTips.text = Localization.instance.Get(str);
		
		
		// Stops any effect still running from an earlier combine so the dialog opens still.
		UIInsertRune.EffectStop(_combineEffect);
	}
	
	void OnClickClose()
	{
		// Applies a pending result before hiding, so rewards and the inventory list are updated as
		// the dialog closes.
		HandleResult();

		_combineRuneBG.SetActive(false);
		_combineRunePanel.SetActive(false);
		_combineRuneSuccessPanel.SetActive(false);
		_combineRuneFailedPanel.SetActive(false);
		this.UIInventory.CloseCombineRunePanel();
			
	}
	
	void OnClickCombineHCButton()
	{
		RuneData inventoryRuneData = _curInventoryItem.ObservedItem.ItemRuneData;
		// Hard currency always goes through a confirm box. With too little, a buy prompt is shown
		// and registered with the back-key stack, so the back key closes it through
		// OnCloseHCNotEnough.
		bool hc_enough = (PlayerInfoManager.Singleton._accountProfile.HardCurrency >= inventoryRuneData._costHc);
		if(hc_enough)
		{
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_CHECK_WHEN_BUY_IAP"), string.Empty, MB_TYPE.MB_OKCANCEL, OnClickCombineHCYes, true);
		}
		else 
		{
			_hcNotEnough = UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_HC_NOT_ENOUGH"), string.Empty, MB_TYPE.MB_OKCANCEL, this.HCMessageBoxCallBack, true);
			if(BackKeyManager.Instance)
			{
				BackKeyManager.Instance.Push(this, _hcNotEnough, OnCloseHCNotEnough, System.Reflection.MethodBase.GetCurrentMethod().Name, new System.Diagnostics.StackFrame(0, true).GetFileLineNumber());
			}	
		}
	}
	/// <summary>
	/// Back-key path: closes the message box on top of the back-key stack, then pops its entry.
	/// </summary>
	void OnCloseHCNotEnough()
	{
		if(BackKeyManager.Instance)
		{
			BackKeyManager.SBackKeyInfo backKeyInfo = BackKeyManager.Instance.Top();
			UIMessageBoxManager.Instance.CloseMessageBox(backKeyInfo._go);
			BackKeyManager.Instance.Pop();
		}
	}
	public void OnClickCombineHCYes(ID_BUTTON buttonID)
	{
		// Only OK starts the combine; the buttons are disabled first so a second click cannot
		// start another request.
		if(buttonID == ID_BUTTON.ID_OK)
		{
			_hcButton.isEnabled = false;
			_scButton.isEnabled = false;
			PreSendUpgradeRuneRequest(_curInventoryItem.ObservedItem._inventoryPos, "hc");
		}
	}
	
	void OnClickCombineSCButton()
	{
		RuneData inventoryRuneData = _curInventoryItem.ObservedItem.ItemRuneData;
		bool sc_enough = (PlayerInfoManager.Singleton._accountProfile.SoftCurrency >= inventoryRuneData._costSc);
		
		if(sc_enough)
		{
			_scButton.isEnabled = false;
			_hcButton.isEnabled = false;
			PreSendUpgradeRuneRequest(_curInventoryItem.ObservedItem._inventoryPos, "sc");
		}
		else
		{
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_SC_NOT_ENOUGH_TIP"), string.Empty, MB_TYPE.MB_OKCANCEL, this.SCMessageBoxCallBack, true);
		}

		// The attempt is tracked with the soft-currency cost whether or not the player had enough.
		KontagentManager.Instance.TrackRuneUpgradeAttempt(_curInventoryItem.ObservedItem.ItemData, inventoryRuneData._costSc);
	}
	/// <summary>
	/// OK opens the inventory's hard-currency purchase with BuyCallback, and cancel shows the
	/// insufficient-HC placement. In both cases the entry pushed in OnClickCombineHCButton is
	/// popped.
	/// </summary>
	void HCMessageBoxCallBack(ID_BUTTON buttonID)
	{
		if(buttonID == ID_BUTTON.ID_OK)
		{
			this.UIInventory.OnHcButton(BuyCallback);
		}
		else { PluginManager.Instance.ShowPlayHaven_InsufficientHC(); }
		if(BackKeyManager.Instance)
		{
			BackKeyManager.Instance.Pop();
		}
	}
	void SCMessageBoxCallBack(ID_BUTTON buttonID)
	{
		if(buttonID == ID_BUTTON.ID_OK)
		{
			this.UIInventory.OnScButton(BuyCallback);
		}
	}
	
	/// <summary>
	/// Refreshes the cost labels after a purchase; they show the rune's costs, not the player's
	/// balance.
	/// </summary>
	void BuyCallback()
	{
		UpdateCoinsLabel();
	}
	
	void UpdateCoinsLabel()
	{
		RuneData inventoryRuneData = _curInventoryItem.ObservedItem.ItemRuneData;
		
		_hcNeeded.text = inventoryRuneData._costHc.ToString();
		_scNeeded.text = inventoryRuneData._costSc.ToString();
	}
	
	/// <summary>
	/// Plays the sound and effect for one second before the request is registered, so the animation
	/// starts ahead of the network call; the effect keeps running until StopAnimation.
	/// </summary>
	IEnumerator StartCombine()
	{
		SoundManager.Instance.PlaySoundEffect("Evolving");
		UIInsertRune.EffectPlay(_combineEffect);
		yield return new WaitForSeconds(1f);
		
		ConnectManager.Instance.RegisterHandler(new ConnectManager.sourceAPIDelegate(DoSendUpgradeRuneRequest), true);		
	}
	
	void StopAnimation(bool success)
	{
		
		UIInsertRune.EffectStop(_combineEffect);
		SoundManager.Instance.StopSoundEffect("Evolving");
		
		// The finish sound plays only on success; failures and server errors get the other sound.
		if(success) SoundManager.Instance.PlaySoundEffect("Evolve_finish");
		else SoundManager.Instance.PlaySoundEffect("gate appear");
	}
	
	public void ShowSuccessPanel()
	{
		_combineRuneBG.SetActive(true);
		_combineRunePanel.SetActive(false);
		// Scale is zeroed before activation so the panel grows from nothing over half a second
		// instead of flashing at full size.
		_combineRuneSuccessPanel.transform.localScale = Vector3.zero;
		_combineRuneSuccessPanel.SetActive(true);
		_combineRuneFailedPanel.SetActive(false);
		
		InitSuccessPanel();
		
		TweenScale.Begin(_combineRuneSuccessPanel, 0.5f, Vector3.one).method = UITweener.Method.EaseOut;
	}
	
	void InitSuccessPanel()
	{
		_successConfirmButton.GetComponent<UIButtonMessage>().target = this.gameObject;
		_successConfirmButton.GetComponent<UIButtonMessage>().functionName = "OnClickComfirmButton";
		
		RuneData inventoryRuneData = _curInventoryItem.ObservedItem.ItemRuneData;
		
		ItemData combinedItemData = DataManager.Instance.GetItemData(inventoryRuneData._successItemId);
		RuneData combinedRuneData = DataManager.Instance.GetRuneData(inventoryRuneData._successItemId);

		_successRuneName.text = Localization.instance.Get(combinedItemData._nameIds);
		UIUtils.LoadRuneTexture(_successRuneIcon,combinedItemData);
		_successRuneBG.spriteName = _curInventoryItem._backgrounds[combinedItemData._rareLevel].spriteName;
		
		_successRuneAtt.text = ItemInventory.GetRuneAttributeString(combinedRuneData);
	}
	
	void OnClickComfirmButton()
	{
		OnClickClose();
	}
	
	public void ShowFaildedPanel(Hashtable newToken)
	{
		_combineRuneFailedPanel.transform.localScale = Vector3.zero;
		_combineRuneBG.SetActive(true);
		_combineRunePanel.SetActive(false);
		_combineRuneSuccessPanel.SetActive(false);
		_combineRuneFailedPanel.SetActive(true);
		
		InitFailedPanel(newToken);
		
		TweenScale.Begin(_combineRuneFailedPanel, 0.5f, Vector3.one).method = UITweener.Method.EaseOut;
	}
	
	void InitFailedPanel(Hashtable newToken)
	{
		_failedConfirmButton.GetComponent<UIButtonMessage>().target = this.gameObject;
		_failedConfirmButton.GetComponent<UIButtonMessage>().functionName = "OnClickComfirmButton";
		
		_failedMakeOfferingButton.GetComponent<UIButtonMessage>().target = this.gameObject;
		_failedMakeOfferingButton.GetComponent<UIButtonMessage>().functionName = "OnClickMakeOfferingButton";	

		// The failed panel always shows the token_rune item icon and a token count taken from the
		// rune's _failItemCount.
		string token_item = "token_rune";
		
		_failedTokenIcon.gameObject.SetActive(true);
		_failedTokenIcon.mainTexture = UIUtils.LoadTexture(DataManager.Instance.GetItemData(token_item));
		_failedTips.text = string.Format(Localization.instance.Get("IDS_COMBINE_FAIL_TOKEN"), _curInventoryItem.ObservedItem.ItemRuneData._failItemCount.ToString());
	}
	
	/// <summary>
	/// Applies the pending result, closes this dialog and the inventory, then opens the gacha
	/// screen with the rune tab checked and the gear tab unchecked.
	/// </summary>
	void OnClickMakeOfferingButton()
	{
		HandleResult();

		_combineRuneBG.SetActive(false);
		_combineRunePanel.SetActive(false);
		_combineRuneSuccessPanel.SetActive(false);
		_combineRuneFailedPanel.SetActive(false);
		this.UIInventory.OnClose();
		
		UIManager.Instance.OpenUI("Gacha");
		
		UIGacha uiGacha = UIManager.Instance.GetUI("Gacha").GetComponent<UIGacha>();
		uiGacha._tabGear.isChecked = false;
		uiGacha._tabRune.isChecked = true;
	}

	void PrepareHandleResult(Hashtable pl)
	{
		reslutHT = pl;
	}

	/// <summary>
	/// Clearing reslutHT after parsing keeps a second close from granting the same reward twice;
	/// with nothing pending it does nothing.
	/// </summary>
	void HandleResult()
	{
		if (reslutHT != null)
		{
			GameManager.Instance.ParseCommonReward(reslutHT);
			reslutHT = null;
			this.UIInventory.UpdateScrollList(false);
			this.UIInventory.RefreshScrollList();
		}
	}
	
	/// <summary>
	/// The fields carry the arguments across the one-second coroutine to DoSendUpgradeRuneRequest,
	/// which takes no parameters.
	/// </summary>
	public void PreSendUpgradeRuneRequest(int inventoryPos, string costType)
	{
		_isUpgrading = true;
		_send_inventoryPos = inventoryPos;
		_send_costType = costType;
		StartCoroutine(StartCombine());
	}

	public void DoSendUpgradeRuneRequest()
	{
		SendUpgradeRuneRequest(_send_inventoryPos, _send_costType);
	}

	public void SendUpgradeRuneRequest(int inventoryPos, string costType)
	{
		// Message body for the custom game server, JSON-encoded below. For example, position 12
		// paid in soft currency gives messageType rune_socket, op_type rune_upgrade, inventoryPos
		// 12, costType sc.
		Hashtable data = new Hashtable();
		data.Add("messageType", "rune_socket");
		data.Add("op_type", "rune_upgrade");
		data.Add("inventoryPos", inventoryPos);
		data.Add("costType", costType);
		
		string contentParam = Zenmetor.Utils.EW3Json.jsonEncode(data);
		
		Utils.CustomGameServerMessage(contentParam, GameManager.Instance.CGSID, OnUpgradeRuneResponse);
	}
	
	void OnUpgradeRuneResponse(zenmetor.Telbeto.CustomGameServerMessageMessage cgsmm)
	{
		if (cgsmm.response.status == zenmetor.Telbeto.CustomGameServerMessageMessage.Response.Status.OK)
		{
			_isUpgrading = false;
			// Acknowledges the same delegate that StartCombine registered.
			ConnectManager.Instance.SendACK(new ConnectManager.sourceAPIDelegate(DoSendUpgradeRuneRequest), true, string.Empty, string.Empty, string.Empty);

			Hashtable payload = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload.ToString());
			PrepareHandleResult((Hashtable)payload);
			GameManager.Instance.HandleTournamentVp((Hashtable)payload, true);

			// is_success is compared as a string: "1" shows the success panel and "0" the failed
			// panel. Any other value stops the effect with the failure sound, shows neither panel
			// and leaves both pay buttons disabled.
			StopAnimation((payload["is_success"].ToString() == "1"));

			if (payload["is_success"].ToString() == "1")
			{
				ShowSuccessPanel();
				
				RuneData inventoryRuneData = _curInventoryItem.ObservedItem.ItemRuneData;
				int costValue = 0;
				// Success is tracked with the cost of the currency actually chosen; hard currency
				// is also tracked as a sink.
				bool isUseHardCurrency = (_send_costType == "hc");
				if(isUseHardCurrency)
				{
					costValue = inventoryRuneData._costHc;
					KontagentManager.Instance.TrackECO("HC_SINK", "RuneUpgrade", _curInventoryItem.ObservedItem.ItemData._kontagentId, costValue, null);
				}
				else
				{
					costValue = inventoryRuneData._costSc;
				}
				
				KontagentManager.Instance.TrackRuneUpgradeSuccess(_curInventoryItem.ObservedItem.ItemData, isUseHardCurrency, costValue);
			}
			else if (payload["is_success"].ToString() == "0")
			{
				// token is cast straight to a Hashtable, so a failure payload must carry that key
				// as an object.
				ShowFaildedPanel((Hashtable)payload["token"]);
				
				RuneData inventoryRuneData = _curInventoryItem.ObservedItem.ItemRuneData;
				KontagentManager.Instance.TrackRuneUpgradeFail(_curInventoryItem.ObservedItem.ItemData, inventoryRuneData._costSc, inventoryRuneData._failItemCount);
			}
		}
		else
		{
			string CGS_errorCode = Utils.GetCGSErrorCode(cgsmm.response.payload);
			// With no CGS error code the ACK is sent as not handled under code "99999". With a
			// code it is acknowledged, the effect stops, both buttons work again, an error box is
			// shown and the inventory attributes are downloaded again.
			if(string.IsNullOrEmpty(CGS_errorCode)){
				ConnectManager.Instance.SendACK(new ConnectManager.sourceAPIDelegate(DoSendUpgradeRuneRequest), false, "99999", cgsmm.response.errorType.ToString(), cgsmm.response.description);
			}
			else {
				_isUpgrading = false;
				StopAnimation(false);
				_hcButton.isEnabled = true;
				_scButton.isEnabled = true;
				ConnectManager.Instance.SendACK(new ConnectManager.sourceAPIDelegate(DoSendUpgradeRuneRequest), true, CGS_errorCode, cgsmm.response.errorType.ToString(), cgsmm.response.description);
				UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(CGS_errorCode, null);
				GluonManager.Instance.DownloadInventoryAttributes();
			}
		}
	}
}
