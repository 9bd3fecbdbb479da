/*
 * Handles in-game gifting through Play Games requests. A player sends a wish asking for a health
 * potion, energy potion or iron token, and accepted gift requests become items after a claim
 * dialog. A lazily created singleton polls the inbox about once per second while in town, drops
 * requests the player sent to themselves, and exposes the counts for a notification badge. When
 * the app resumes in town, accepted requests are processed one gift at a time. OnProcess* stores
 * the request and count in shared fields, the Claim box calls OnPrompt*, and its OK box calls
 * OnDeliver*, which grants the items, saves, accepts the request and raises a daily quota
 * persisted in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Plugins.AStats;
using zenmetor.Telbeto;
using UnityEngine;

public class AndroidGoogleGiftingManager : MonoBehaviour
{
	/// <summary>
	/// Caps both the claims counted against the daily quota and the number of recipients a wish
	/// request can target.
	/// </summary>
	const int DAILY_QUOTA_MAX = 3;
	const int DAILY_MAX = 1;
	/// <summary>
	/// Seconds between inbox polls while the player is in town.
	/// </summary>
	const float BADGE_TIME = 1f;
	/// <summary>
	/// PlayerPrefs key that holds the number of gifts claimed. It is public, so the same key is
	/// reachable from outside this class.
	/// </summary>
	public static string DailyQuotaConsumed = "DQC";
	
	public enum GoogleGiftType
	{
		HEALTH_POTION = 0,
		ENERGY_POTION,
		IRON_TOKEN,
		MAX_NUM
	};
	
	/// <summary>
	/// Boxed enum values whose ToString gives the member name, such as "HEALTH_POTION". That name
	/// is the same string GiftRequest writes into the payload, so received payloads are matched
	/// against these values.
	/// </summary>
	private Enum enumHP = GoogleGiftType.HEALTH_POTION;
	private Enum enumEP = GoogleGiftType.ENERGY_POTION;
	private Enum enumIT = GoogleGiftType.IRON_TOKEN;
	
	/// <summary>
	/// Set once the first inbox fetch after sign-in has run, so Update does not repeat it.
	/// </summary>
	private bool _firstFrame = false;
	private string _playerID;
	private string _displayName;
	
	private int _dailyQuota = 0;
	
	private UITownHome _townUI = null;
	private bool displayGiftingUI = false;
	private bool hasPromptedGift = false;
	
	/// <summary>
	/// The request currently shown in a claim dialog. The Prompt and Deliver callbacks read it, so
	/// only one gift can be in flight at a time.
	/// </summary>
	private GameRequest _pendingAcceptedGR = null;
	
	private int _numItemsToGift = 0;
	
	// To set up a singleton of this component.
	private static AndroidGoogleGiftingManager _instance;
	
	/// <summary>
	/// Creates a persistent GameObject carrying this component on first access. DontDestroyOnLoad
	/// keeps that object, and the cached instance, alive across scene loads.
	/// </summary>
	public static AndroidGoogleGiftingManager Instance{
		get{
			if(_instance == null)
			{
				GameObject _container = new GameObject("AndroidGoogleGiftingManager",typeof(AndroidGoogleGiftingManager ));
				DontDestroyOnLoad(_container);
				_instance = _container.GetComponent<AndroidGoogleGiftingManager>();
			}
			
			return _instance;
		}
	}
	
	private bool _androidGoogleGiftingInitialized = false;
	public bool Initialized{
		get{ return _androidGoogleGiftingInitialized;}
	}
	
	private List<GameRequest> _listGifts = null;
	
	private List<GameRequest> _listWishes = null;

	private float _timer = 0;
	
	void Awake()
	{
	}
	
	/// <summary>
	/// The timer is primed only on the first call, but the quota is reloaded from PlayerPrefs on
	/// every call.
	/// </summary>
	public void Initialize()
	{
		if( !_androidGoogleGiftingInitialized )
		{
			_timer = BADGE_TIME;
			_androidGoogleGiftingInitialized = true;
		}
		
		_dailyQuota = PlayerPrefs.GetInt(DailyQuotaConsumed, 0);
	}
	
	void OnDestroy()
	{
	}
	
	public void OnApplicationPause( bool pauseStatus )
	{
		// Fetch the requests when the player goes back from background to foreground
		if (pauseStatus == false)
		{
			// Within this class, accepted requests are processed only from here, so gifts are
			// granted after a resume in town and not during other game steps.
			if( GameManager.Instance && GameManager.Instance.CurrentStep == GameManager.EW_GAME_STEPS.GAME_TOWN )
			{
				OnGetGiftingRequests();
			}
		}
	}
	
	/// <summary>
	/// Sends a wish request that asks friends for one item type. If the player is not signed in,
	/// the method logs a failed analytics event, starts sign-in and returns without sending;
	/// nothing is queued for later.
	/// </summary>
	public void GiftRequest(GoogleGiftType GGType){
		if( !PlayGamesManager.IsSignedIn )
		{
			if(Kontagent.Initialized)
				Kontagent.LogEvent("false",new KontagentEvent().St1("GoogleGifting").St2("RequestGift").St3(""+GGType));
			PlayGamesManager.SignIn();
			return;
		}
		
		string requestType = GGType.ToString();
		Debug.LogError("DEV--OnRequestGift " + requestType);
		
		// Fill in the payload with the corresponding enum.
		IDictionary<string, string> payLoad = new Dictionary<string, string>();
		payLoad.Add("GiftRequest",requestType);
		
		// A wish may go to at most DAILY_QUOTA_MAX (3) recipients.
		int maxNumRecipients = DAILY_QUOTA_MAX;
		int underscoreIndex = requestType.LastIndexOf('_');
		// Removes the last underscore and lowercases the name to form the icon name. For example,
		// "HEALTH_POTION" has its last underscore at index 6, giving "healthpotion", and
		// "IRON_TOKEN" gives "irontoken".
		string texture = requestType.Remove(underscoreIndex,1).ToLower();
		Debug.LogError("DEV--iconFilename " + texture);
		PlayGamesManager.SendGiftingRequest(RequestType.WISH_REQUEST, "EW3 Gift Request",texture, payLoad, maxNumRecipients);
		
		//Kontagent
		if(Kontagent.Initialized)
			Kontagent.LogEvent("true",new KontagentEvent().St1("GoogleGifting").St2("RequestGift").St3("" + requestType));
	}
		
	void OnGetGiftingRequests()
	{
		List<GameRequest> acceptedGR = PlayGamesManager.GetAcceptedRequests();
		int badGifts = 0;
		// Reread from PlayerPrefs on each call so the check uses the persisted count rather than a
		// stale field.
		_dailyQuota = PlayerPrefs.GetInt(DailyQuotaConsumed, 0);
		if( _dailyQuota >= DAILY_QUOTA_MAX )
		{
			// At or over the daily limit, every accepted request is consumed without granting
			// anything, and the gifts lost this way are counted for the excess message.
			if (acceptedGR != null)
			{
				for( int i=0; i<acceptedGR.Count; ++i )
				{
					acceptedGR[i].AcceptRequest();
					if( acceptedGR[i].Type == RequestType.GIFT_REQUEST )
						++badGifts;
					
					if(Kontagent.Initialized)
					{
						if( acceptedGR[i].Type == RequestType.GIFT_REQUEST )
						{
							Kontagent.LogEvent("Reject",new KontagentEvent().St1("GoogleGifting").St2("ExcessRequest").St3("Gift"));
						}
						else
							Kontagent.LogEvent("true",new KontagentEvent().St1("GoogleGifting").St2("RequestWish").St3("Wish"));
					}
				}
			}
			
			if( badGifts > 0 )
			{
				UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_GOOGLE_EXCESS_GIFTS"), Localization.instance.Get("IDS_GOOGLE_GIFTS"), MB_TYPE.MB_OK, null, true);
			}
		}
		else
		{
			Debug.LogError("DEV--OnViewGiftingInbox");
			if (acceptedGR != null)
			{
				// Wishes are accepted right away without a dialog, and they do not count against
				// the quota.
				for( int i=0; i< acceptedGR.Count; ++i )
				{
					if( acceptedGR[i].Type == RequestType.WISH_REQUEST ) //wishes
					{	
						acceptedGR[i].AcceptRequest();	
						if(Kontagent.Initialized)
							Kontagent.LogEvent("true",new KontagentEvent().St1("GoogleGifting").St2("RequestWish").St3("Wish"));
					}
				}
					
				// Only the first gift whose payload names a known type is handled, because each
				// branch breaks out of the loop. The remaining accepted gifts are left for a later
				// resume.
				for( int i=0; i<acceptedGR.Count; ++i )
				{
					Debug.Log("DEV-- Type: "+acceptedGR[i].Type+" RequestID: "+acceptedGR[i].RequestId+" SenderDisplayName: "+acceptedGR[i].SenderDisplayName+" SenderPlayerID: "+acceptedGR[i].SenderPlayerId+" Request Creation Timestamp : "+acceptedGR[i].RequestCreationTimestamp+" Request Expiration Timestamp : "+acceptedGR[i].RequestExpirationTimestamp);
					if(acceptedGR[i].Type == RequestType.GIFT_REQUEST) //gifts
					{
						if( acceptedGR[i].PayLoad != null)
						{
							if(acceptedGR[i].PayLoad.ContainsKey("GiftRequest"))
							{
								// ContainsValue checks every payload value, not only the one under
								// "GiftRequest". Each gift grants a single item.
								if( acceptedGR[i].PayLoad.ContainsValue( enumHP.ToString() ) )
								{
									OnProcessHealthPotions(1, acceptedGR[i]);
									break;
								}
								else if( acceptedGR[i].PayLoad.ContainsValue( enumEP.ToString() ) )
								{
									OnProcessEnergyPotions(1, acceptedGR[i]);
									break;
								}
								else if( acceptedGR[i].PayLoad.ContainsValue( enumIT.ToString() ) )
								{
									OnProcessTokens(1, acceptedGR[i]);
									break;
								}
							}
						}
					}						
				}
			}			
		}
	}
			
	/// <summary>
	/// Stores the count and request in the shared fields before the dialog opens. The claim line
	/// shows the quota used so far, for example "1" of "3", and choosing Claim leads to
	/// OnPromptHealthPotion.
	/// </summary>
	void OnProcessHealthPotions(int numHealthPotions, GameRequest acceptedGR)
	{
		_numItemsToGift = numHealthPotions;
		_pendingAcceptedGR = acceptedGR;
		string processFormat = Localization.instance.Get("IDS_GOOGLE_PROCESS_HEALTH_POTION");
		string processText = string.Format(processFormat, _pendingAcceptedGR.SenderDisplayName);
		string claimFormat = Localization.instance.Get("IDS_GOOGLE_CLAIM_AMOUNT");
		string claimText = string.Format(claimFormat, _dailyQuota, DAILY_QUOTA_MAX);
		UIMessageBoxManager.Instance.ShowMessageBox( processText, claimText, "Claim", "Dismiss", MB_TYPE.MB_YESNO, OnPromptHealthPotion, true );
	}
	
	/// <summary>
	/// Claim opens a confirmation box whose OK delivers the items. Dismiss accepts the request, so
	/// the gift is consumed without any item granted and without raising the quota.
	/// </summary>
	void OnPromptHealthPotion(ID_BUTTON buttonID)
	{
		if (ID_BUTTON.ID_YES == buttonID)
		{
			string fromFormat = Localization.instance.Get("IDS_GOOGLE_GRANTED_FROM");
			string fromText = string.Format(fromFormat, _pendingAcceptedGR.SenderDisplayName);
			string grantFormat = Localization.instance.Get("IDS_GOOGLE_GRANT_HEALTH_POTION");
			string grantText = string.Format(grantFormat, _numItemsToGift);
			UIMessageBoxManager.Instance.ShowMessageBox( fromText, grantText, MB_TYPE.MB_OK, OnDeliverHealthPotion, true );
		}
		else
		{
			_pendingAcceptedGR.AcceptRequest();
		}
	}
	
	/// <summary>
	/// The button is ignored because the box has only OK. Items are added first, then the game is
	/// saved, and only then is the request accepted and the quota incremented and persisted.
	/// </summary>
	void OnDeliverHealthPotion(ID_BUTTON buttonID)
	{
		PlayerInventory pInventory = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile ._playerInventory;
		// update the potion qtys
		int numHP = pInventory.GetItemCount("potion_hp");
		int playerLevel = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.CurrentLevel;
		PLevelData playerlevelData = DataManager.Instance.GetCurrentClassLevelData(playerLevel);
		
		// A count of zero or less skips the grant, but the request is still accepted and the quota
		// still rises.
		if(_numItemsToGift > 0)
		{
			ItemData potion_hp = DataManager.Instance.GetItemData("potion_hp");
		    EquipAttList attLists = EquipAttList.CreateInstance<EquipAttList>();
	        PlayerProfile.CreateAttribute(potion_hp, attLists);
			pInventory.AddItemInventory(potion_hp, attLists, _numItemsToGift);
		}
		
		// update the potion qtys
		PlayerInfoManager.Singleton.CheatSaveGameData();
		
		// The request is consumed and the quota raised after the save.
		_pendingAcceptedGR.AcceptRequest();
		
		// Kontagent
		if(Kontagent.Initialized)
			Kontagent.LogEvent("true",new KontagentEvent().St1("GoogleGifting").St2("DeliverGift").St3("potion_hp"));
		
		++_dailyQuota;
		PlayerPrefs.SetInt(DailyQuotaConsumed, _dailyQuota);
	}
	
	/// <summary>
	/// Same flow as the health potion, using the "potion_mp" item and the energy potion texts.
	/// </summary>
	void OnProcessEnergyPotions(int numEnergyPotions, GameRequest acceptedGR)
	{
		_numItemsToGift = numEnergyPotions;
		_pendingAcceptedGR = acceptedGR;
		string processFormat = Localization.instance.Get("IDS_GOOGLE_PROCESS_ENERGY_POTION");
		string processText = string.Format(processFormat, _pendingAcceptedGR.SenderDisplayName);
		string claimFormat = Localization.instance.Get("IDS_GOOGLE_CLAIM_AMOUNT");
		string claimText = string.Format(claimFormat, _dailyQuota, DAILY_QUOTA_MAX);
		UIMessageBoxManager.Instance.ShowMessageBox( processText, claimText, "Claim", "Dismiss", MB_TYPE.MB_YESNO, OnPromptEnergyPotion, true );
	}
	
	/// <summary>
	/// Dismiss consumes the request without a grant, exactly as in the health potion prompt.
	/// </summary>
	void OnPromptEnergyPotion(ID_BUTTON buttonID)
	{
		if (ID_BUTTON.ID_YES == buttonID)
		{
			string fromFormat = Localization.instance.Get("IDS_GOOGLE_GRANTED_FROM");
			string fromText = string.Format(fromFormat, _pendingAcceptedGR.SenderDisplayName);
			string grantFormat = Localization.instance.Get("IDS_GOOGLE_GRANT_ENERGY_POTION");
			string grantText = string.Format(grantFormat, _numItemsToGift);
			UIMessageBoxManager.Instance.ShowMessageBox( fromText, grantText, MB_TYPE.MB_OK, OnDeliverEnergyPotion, true );
		}
		else
		{
			_pendingAcceptedGR.AcceptRequest();
		}
	}
	
	/// <summary>
	/// Grants "potion_mp" and then follows the same save, accept and quota order as
	/// OnDeliverHealthPotion.
	/// </summary>
	void OnDeliverEnergyPotion(ID_BUTTON buttonID)
	{
		PlayerInventory pInventory = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile ._playerInventory;
		// update the potion qtys
		int numMP = pInventory.GetItemCount("potion_mp");
		int playerLevel = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.CurrentLevel;
		PLevelData playerlevelData = DataManager.Instance.GetCurrentClassLevelData(playerLevel);
		
		if(_numItemsToGift > 0)
		{
			ItemData potion_mp = DataManager.Instance.GetItemData("potion_mp");
			EquipAttList attLists = EquipAttList.CreateInstance<EquipAttList>();
	        PlayerProfile.CreateAttribute(potion_mp, attLists);
			pInventory.AddItemInventory(potion_mp, attLists, _numItemsToGift);
		}
		// update the potion qtys
		PlayerInfoManager.Singleton.CheatSaveGameData();
		
		_pendingAcceptedGR.AcceptRequest();
		
		// Kontagent
		if(Kontagent.Initialized)
			Kontagent.LogEvent("true",new KontagentEvent().St1("GoogleGifting").St2("DeliverGift").St3("potion_mp"));
		
		++_dailyQuota;
		PlayerPrefs.SetInt(DailyQuotaConsumed, _dailyQuota);
	}
	
	/// <summary>
	/// Same flow as the potions, using the iron token texts and leading to OnPromptIronToken.
	/// </summary>
	void OnProcessTokens(int numTokens, GameRequest acceptedGR)
	{
		_numItemsToGift = numTokens;
		_pendingAcceptedGR = acceptedGR;
		string processFormat = Localization.instance.Get("IDS_GOOGLE_PROCESS_IRON_TOKEN");
		string processText = string.Format(processFormat, _pendingAcceptedGR.SenderDisplayName);
		string claimFormat = Localization.instance.Get("IDS_GOOGLE_CLAIM_AMOUNT");
		string claimText = string.Format(claimFormat, _dailyQuota, DAILY_QUOTA_MAX);
		UIMessageBoxManager.Instance.ShowMessageBox( processText, claimText, "Claim", "Dismiss", MB_TYPE.MB_YESNO, OnPromptIronToken, true );
	}
	
	/// <summary>
	/// Dismiss consumes the request without a grant, exactly as in the potion prompts.
	/// </summary>
	void OnPromptIronToken(ID_BUTTON buttonID)
	{
		if (ID_BUTTON.ID_YES == buttonID)
		{
			string fromFormat = Localization.instance.Get("IDS_GOOGLE_GRANTED_FROM");
			string fromText = string.Format(fromFormat, _pendingAcceptedGR.SenderDisplayName);
			string grantFormat = Localization.instance.Get("IDS_GOOGLE_GRANT_IRON_TOKEN");
			string grantText = string.Format(grantFormat, _numItemsToGift);
			UIMessageBoxManager.Instance.ShowMessageBox( fromText, grantText, MB_TYPE.MB_OK, OnDeliverIronToken, true );
		}
		else
		{
			_pendingAcceptedGR.AcceptRequest();
		}
	}
	
	/// <summary>
	/// Only "token_wood" receives the gift, but the current amount of every listed token is copied
	/// into tokenAmounts. That map is JSON-encoded and sent as a player attribute under a
	/// role-specific key: role 1 uses warrior, role 2 uses monk, and any other role uses mage.
	/// </summary>
	void OnDeliverIronToken(ID_BUTTON buttonID)
	{
		string[] token_names = EW_CONST.k_token_names;
		Hashtable tokenAmounts = new Hashtable();
		foreach(string token_name in token_names)
		{
			Debug.Log("DEV--Token: "+token_name);
			if(_numItemsToGift > 0 && token_name == "token_wood")
			{
				PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.addGachaToken(token_name, _numItemsToGift);
			}
			tokenAmounts[ token_name ] = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.getGachaTokenAmount(token_name);
		}
		
		List<PlayerAttribute> gbs_token_attributes = new List<PlayerAttribute>();
		string token_key = "mage_token";
		if( PlayerInfoManager.Singleton.AccountProfile._curRole == 1 )
			token_key = "warrior_token";
		else if( PlayerInfoManager.Singleton.AccountProfile._curRole == 2 )
			token_key = "monk_token";
		
		GluonUtils.CreatePlayerAttribute( token_key, Zenmetor.Utils.EW3Json.jsonEncode(tokenAmounts), gbs_token_attributes );
		Gluon.Instance.SetAttributes( GluonManager.Instance.AccountName, gbs_token_attributes, null, 15f );
		
		// update the token qtys
		PlayerInfoManager.Singleton.CheatSaveGameData();
		_pendingAcceptedGR.AcceptRequest();
		
		// Kontagent
		if(Kontagent.Initialized)
			Kontagent.LogEvent("true",new KontagentEvent().St1("GoogleGifting").St2("DeliverGift").St3("Token"));

		++_dailyQuota;
		PlayerPrefs.SetInt(DailyQuotaConsumed, _dailyQuota);
	}
	
	/// <summary>
	/// Only sets a flag. Update opens the inbox on a later frame, once no message box is showing.
	/// </summary>
	void OnDisplayGiftingUI(ID_BUTTON buttonID)
	{
		if(ID_BUTTON.ID_YES == buttonID)
		{
			displayGiftingUI = true;
		}
	}
	
	void Update()
	{
		// Fetches the inbox once after sign-in, but only when both the player ID and the display
		// name are non-empty. The ID is needed to filter out the player's own requests.
		if( PlayGamesManager.IsSignedIn && !_firstFrame && _androidGoogleGiftingInitialized )
		{
			_playerID = PlayGamesManager.GetPlayerID();
			_displayName = PlayGamesManager.GetDisplayName();
			if(_playerID != null && _playerID.Length > 0 && _displayName != null && _displayName.Length > 0)
			{
				GetWishes();
				GetGifts();
				_firstFrame = true;
			}
		}
		
		// The inbox is opened through _townUI, which is filled in by the pending-gift prompt
		// below, so this step depends on that prompt having found the TownHome UI.
		if( !UIMessageBoxManager.Instance.hasBoxOpening() && displayGiftingUI )
		{
			_townUI._aggb.SetButtonActive( true );
			_townUI._aggb._aGoogleGifting.OnGoogleGiftingButtonClick();
			GameObject uiGas = UIManager.Instance.GetUI("UIGoogleGifting");
			UIGoogleGifting googleUI = uiGas.GetComponent<UIGoogleGifting>();
			googleUI.OnViewGiftingInbox();
			displayGiftingUI = false;
		}
		
		// && binds tighter than ||, so in a debug build the G key opens the prompt regardless of
		// the other conditions. Nothing in this class clears hasPromptedGift, so the normal prompt
		// appears at most once per manager lifetime.
		if( !hasPromptedGift && _listGifts != null && _listGifts.Count > 0 && 
			BackKeyManager.Instance && BackKeyManager.Instance.Depth == 0 || (Debug.isDebugBuild && Input.GetKeyUp(KeyCode.G)) )
		{
			if(UIManager.Instance != null && _townUI == null)
			{
				GameObject townUI = UIManager.Instance.GetUI("TownHome");
				if( townUI != null )
				{
					_townUI = townUI.GetComponent<UITownHome>();
				}
			}
			UIMessageBoxManager.Instance.ShowMessageBox( Localization.instance.Get("IDS_GOOGLE_GIFT_PENDING"), Localization.instance.Get("Please Review"), MB_TYPE.MB_YESNO, OnDisplayGiftingUI, true );
			hasPromptedGift = true;
		}
		
		// Polls every BADGE_TIME seconds while in town. Adding rather than resetting keeps the
		// interval from drifting when a frame overshoots.
		if( GameManager.Instance && GameManager.Instance.CurrentStep == GameManager.EW_GAME_STEPS.GAME_TOWN)
		{
			_timer -= Time.deltaTime;
			if(_timer < 0)
			{	
				GetWishes();
				GetGifts();
				_timer += BADGE_TIME;
			}
		}
		else if(_timer >= 0)
		{
			// A small negative value makes the first town frame fetch at once. For example, with
			// the timer at -0.0167 and a frame time of 0.016, the timer reaches -0.0327, the inbox
			// is fetched, and the timer becomes 0.9673.
			_timer = -BADGE_TIME*0.0167f; // Wait at least 1 frame to update.
		}
		
		if( Debug.isDebugBuild )
		{
			if( Input.GetKeyUp(KeyCode.H) ) // Potion TEST
			{
				// Debug shortcut that grants 2 items, using whatever request was last stored in
				// _pendingAcceptedGR.
				OnProcessHealthPotions(2, _pendingAcceptedGR );
				PlayerInfoManager.Singleton.CheatSaveGameData();
			}
			else if( Input.GetKeyUp(KeyCode.E) ) // Ether TEST
			{
				OnProcessEnergyPotions(2, _pendingAcceptedGR );
				PlayerInfoManager.Singleton.CheatSaveGameData();
			}
			else if( Input.GetKeyUp(KeyCode.I) ) // Tokens TEST
			{
				OnProcessTokens(2, _pendingAcceptedGR );
			}
		}
	}
	
	/// <summary>
	/// Replaces the cached wishes and removes those sent by this player. Stepping i back after a
	/// removal keeps the element that shifts into slot i from being skipped; for example, [own,
	/// own, other] leaves [other].
	/// </summary>
	private void GetWishes()
	{
		_listWishes = PlayGamesManager.GetWishesFromInbox();
		// Remove own requests if any
		if(_listWishes != null)
		{
			for(int i=0; i<_listWishes.Count; ++i)
			{
				if(_listWishes[i].SenderPlayerId == _playerID)
				{
					_listWishes.Remove(_listWishes[i]);
					--i;
				}
			}
		}
	}
	
	/// <summary>
	/// Same filtering as GetWishes, applied to gift requests.
	/// </summary>
	private void GetGifts()
	{
		_listGifts = PlayGamesManager.GetGiftsFromInbox();
		// Remove own requests if any
		if(_listGifts!= null)
		{
			for(int i=0; i<_listGifts.Count; ++i)
			{
				if(_listGifts[i].SenderPlayerId == _playerID)
				{
					_listGifts.Remove(_listGifts[i]);
					--i;
				}
			}
		}
	}
	
	/// <summary>
	/// True exactly when NumNotifications would return more than zero.
	/// </summary>
	public bool ShowNotifications()
	{
		if( (_listGifts != null && _listGifts.Count > 0)
			|| (_listWishes != null && _listWishes.Count > 0 ))
			return true;
		else
			return false;
	}
	
	/// <summary>
	/// Totals the filtered gifts and wishes from the last poll. A null list counts as zero.
	/// </summary>
	public int NumNotifications()
	{
		int numNotifications = 0;
		if( _listGifts != null && _listGifts.Count > 0 )
		{	
			numNotifications += _listGifts.Count;
		}
		if( _listWishes != null && _listWishes.Count > 0 )
		{
			numNotifications += _listWishes.Count;
		}
		
		return numNotifications;
	}
}
