/*
 * Runs the town home HUD. Awake starts server-state checks for daily bonus, tiered spender, raid
 * boss, first-pay and gacha, and adds Android gifting and Play Games buttons under the
 * "Anchor(left)" node. Start wires button targets and requests raid boss data. OnInitialize
 * registers the first-pay and gacha handlers, which OnDisable removes, then runs a popup chain in
 * a fixed priority: first-pay and gacha tips gate the tower, mage and gift popups, and any shown
 * popup blocks the final gacha hint. Update polls mail, guild, leaderboard, month card, PvP lock
 * and friend state each frame, and most navigation closes "TownHome" before opening another UI by
 * name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using UnityEngine;

using zenmetor;
using zenmetor.Telbeto;
using AJavaTools;
using Zenmetor.Plugins.ASocial;

/// <summary>
/// Most public fields are scene references assigned in the inspector; the public static flags can
/// be set by any code and are consumed here to trigger one-time actions.
/// </summary>
public class UITownHome : MonoBehaviour
{
	/// <summary>
	/// Read in OnInitialize: when true and the current role is not 0, the unlock-mage message box
	/// is shown and the flag is cleared, so it pops once per setting.
	/// </summary>
	public static bool _flagToShowUnlcokMage = false; 
	
	public GameObject _giftButton;
	public GameObject _monthCardButton;
	public UILabel _giftTime;
	
	// tutorial
	public GameObject _tutorialPanel;
	public GameObject _tutorialColliderMask;
	public UILabel  _tutorialTip;
	/// <summary>
	/// Indexed by DoStartTutorialTown according to the tutorial id; each arrow's parent carries the
	/// collider that ChangeArrowAndCollider moves in Z.
	/// </summary>
	public GameObject[] _arrow = new GameObject[6];
	
	/// <summary>
	/// Root of the tools bar. Code compares its local x against -300 to decide whether to disable
	/// tool colliders and play the toggle animation, and ChangeToolsButtonsState enables or
	/// disables every collider under it.
	/// </summary>
	public Transform _offsetTransform;
	
	public UISprite _guildButtonIcon;
	public UISprite _leaderboardButtonIcon;
	/// <summary>
	/// UpdateGuildAndLeaderboardState tints the guild and leaderboard icons with one of these two
	/// colors, depending on the server availability flags.
	/// </summary>
	public Color _buttonServerDisableColor;
	public Color _buttonServerEnableColor;
	public static bool _hasChangeNickname = false;
	
	public GameObject _moveBtn; 
	public UIImageButton _contextIcon;
	/// <summary>
	/// Captured in Start from the icon's initial local position. SetContextIcon offsets from it
	/// when the tournament bar is showing, so it must be captured before the first SetContextIcon
	/// call.
	/// </summary>
	private Vector3 _contextIconPos;
	
	private string _contextIconName;
	/// <summary>
	/// Empty while the context icon is hidden; otherwise it holds the sprite name last applied to
	/// the child named "Icon".
	/// </summary>
	public string ContextIconName {get { return _contextIconName; }}
	
	public UISprite _extendIcon;
	
	public UILabel _mailNumber;
	public GameObject _mailNumberBG;
	public GameObject _mailFullBG;
	
	public UILabel _playerNickname;
		
	public UILabel labelNewQuestCount;
	public GameObject questNumberBG;
	public GameObject questCompletedBG;
	public GameObject _skillNewBg;
	public UILabel _skillNewNumber;
	public GameObject _inventoryNewBg;
	public UILabel _inventoryNewNumber;
	public GameObject _tokenNewBg;
	public UILabel _tokenNewNumber;
	public GameObject _totalNewIcon;
	/// <summary>
	/// Hidden all at once in OnInitialize and OnCloseTips; OpenTips shows a single one by index,
	/// and index 0 is used for the new-tower tip.
	/// </summary>
	public GameObject[] _townTips;
	
	public GameObject _survivalModeLockIcon;
	public GameObject _pvpModeLockIcon;
	
	//--- daily bonus 
	public GameObject _dailyBonusTipObj;
	public GameObject _dailyBonusBtnObj;
	public GameObject _dailyArrowObj;
	
	//--- tierspender happy coins
	public GameObject _tierSpenderHcTipObj;
	public GameObject _tierSpenderHcBtnObj;
	/// <summary>
	/// OnInitialize calls CheckShowChangeEff on it after RefreshTierSpenderHcUI.
	/// </summary>
	public UITierSpenderHcHud _tierSpenderHcHud;

	//--- RUNE
	private static bool isShowedRuneTutorial = false;
	/// <summary>
	/// PlayerPrefs key whose presence alone matters: Start loads isShowedRuneTutorial from HasKey,
	/// and OnInventoryButton writes it once with value 0.
	/// </summary>
	private static string RuneTutorialKey = "rtk";
	
	/// <summary>
	/// Mirrors the active state that RefreshDailyBonusTipUI gives the daily bonus tip object.
	/// </summary>
	public bool _dailyBonusRender = false;
	
	// Android Group Gifting Btn
	public AndroidGroupGiftingButton _aggb;
	
	// Friends tip icon
	public GameObject _friendTipIcon;
	
	//Raid Boss
	public GameObject _raidBossBtnObj;
	/// <summary>
	/// Cooldown node and label; OnEventStateUpdated and OnBossInfoUpdated show the node only while
	/// the event's CD timer is valid, and the CD_END and EVENT_END handlers hide it.
	/// </summary>
	public GameObject _node_raidBossCD;
	public UILabel _raidBossCdTime;
    public GameObject _raidBossFXObj;
    public GameObject _raidBossLockObj;
	
	//top battle block
	public GameObject node_block;
	public UILabel lbl_blockText;
	
	/// <summary>
	/// These two flags collect the two server replies needed after returning from a raid boss.
	/// CheckAutoSelectBoss acts only when both are true and then clears them, so the replies may
	/// arrive in either order.
	/// </summary>
	private bool eventInfoUpdated;
	private bool bossInfoUpdated;
	
	/// <summary>
	/// Waiting box shown by OnOpenSurvivalMode while the tower map is entered; OnEnteredMap closes
	/// it and sets this back to null.
	/// </summary>
	private GameObject _towerMessageBox;
	
	/// <summary>
	/// Static so that code without a reference to this instance can request a PvP lock re-check;
	/// Update consumes it on the next frame.
	/// </summary>
	public static bool _refreshPvPLockIcon;
	
	/// <summary>
	/// Re-reads the singleton on every access. DeregisterEvent checks it for null before use; the
	/// other raid boss methods do not.
	/// </summary>
	private RaidBossEventManager RaidBossMgr{get{return RaidBossEventManager.Instance;}}
	
	// Event backup
	[Serializable]
	public class EventTipPositon
	{
		/// <summary>
		/// Supplies the local position that CheckFirstPayEvtState and CheckGachaEvtState copy onto
		/// their tip object.
		/// </summary>
		public Transform _tipTf;
		
		// 0=No, 1=FirstPayEvt, 2=GachaEvt
		private int _useBy = 0;
		/// <summary>
		/// Written by the two event check methods and reset to 0 for every slot by
		/// FreeAllTipPostion when the panel is disabled.
		/// </summary>
		public int UseBy {
			get { return _useBy; }
			set { _useBy = value; }
		}
	}
	/// <summary>
	/// List order sets the priority in GetFreeTipPostion: a slot already owned by the same event
	/// wins, otherwise the first free one.
	/// </summary>
	public List<EventTipPositon> _tipPosList = new List<EventTipPositon>();

	/// <summary>
	/// Both start true, so on the first Update a color is written only if the server reports false;
	/// while the server state matches the cached value the color is left alone, and an initially
	/// enabled server keeps the inspector color.
	/// </summary>
	private bool isGuildEnable = true;
	private bool isLeaderboardEnable = true;

	/// <summary>
	/// The first-pay and gacha tip objects are hidden before their state requests go out; in this
	/// class they become visible again only through CheckFirstPayEvtState or CheckGachaEvtState.
	/// </summary>
	void Awake()
	{
		// handle daily bonus here
		CheckDailyBonusState();
		TieredSpenderHcManager.Instance.CheckTieredSpenderHcState();
		
		// Register RaidBoss event
		RegisterEvent();
		// Hides the raid boss FX and shows the lock while the required level is not unlocked;
		// later raid boss callbacks may turn the FX on again.
		CheckRaidBossUnlock();
		
		// First pay tier
		_firstPayTipObj.SetActive(false);
		
		FirstPayEventManager.Instance.RequestEventState();
		
		// gacha evt
		_gachaEvtTipObj.SetActive(false);
		GachaEventManager.Instance.RequestEventState();
		
		GameManager.Instance.InitTownUI();
		
		// Check initial data
        AchievementManager.Instance.CheckInitialData();
		
		// Add Android Button Group Gifting
		GameObject prefabAndroidGroupGifting = (GameObject)Resources.Load("Android/Prefabs/ButtonGroupGifting");
		GameObject androidGroupGifting = (GameObject)Instantiate(prefabAndroidGroupGifting);
		_aggb = androidGroupGifting.GetComponent<AndroidGroupGiftingButton>();
        // One scan of this object's active transforms, its own included. It drives both the anchor
        // lookup and the button-scale pass, and is reused below for the Play Games button.
        Transform[] alllTrans = GetComponentsInChildren<Transform>();
		for (int i=0; i<alllTrans.Length; i++)
		{
			// This loop does not stop at a match, unlike the Play Games loop below, so if several
			// anchors share the name the button ends up under the last one.
			if (alllTrans[i].gameObject.name == "Anchor(left)")
			{
				Vector3 pos = androidGroupGifting.transform.localPosition;
				pos.x = 49.84375f;
				pos.y = -112.27018f;
				// Scale is read before reparenting because assigning transform.parent keeps the
				// world transform and so changes localScale; restoring it keeps the prefab's own
				// scale, while x and y are set in the anchor's local space and z keeps the prefab
				// value.
				Vector3 scale = androidGroupGifting.transform.localScale;
				androidGroupGifting.transform.parent = alllTrans[i];
				androidGroupGifting.transform.localPosition = pos;
				androidGroupGifting.transform.localScale = scale;
			}
			else if (alllTrans[i].gameObject.name == "Button(Quest)" || 
						alllTrans[i].gameObject.name == "Button(Mail)" || 
						alllTrans[i].gameObject.name == "Button(DailyBonus)" ||
						alllTrans[i].gameObject.name == "btn_raidboss" )
			{
                // Adds press feedback to four named buttons: scale 1.2 while pressed, 1 on hover,
                // with zero tween duration.
                UIButtonScale buttonScale = alllTrans[i].gameObject.AddComponent<UIButtonScale>();
                buttonScale.hover = Vector3.one;
                buttonScale.pressed = new Vector3(1.2f, 1.2f, 1.2f);
                buttonScale.duration = 0;
			}
		}
		
		
		// Add GPGS Logo
		if (AJavaTools.Properties.IsBuildGoogle() && PlayGameServices.IsPlayServicesSupportedOnDevice())
		{
			GameObject prefabAndroidGPGS = (GameObject)Resources.Load("Android/Prefabs/ButtonGPGS3");
			GameObject androidGPGS = (GameObject)Instantiate(prefabAndroidGPGS);
			for (int i=0; i<alllTrans.Length; i++)
			{
				if (alllTrans[i].gameObject.name == "Anchor(left)")
				{
					Vector3 pos = androidGPGS.transform.localPosition;
					pos.x = 49.84375f;
					pos.y = -196.60954f;
					Vector3 scale = androidGPGS.transform.localScale;
					androidGPGS.transform.parent = alllTrans[i];
					androidGPGS.transform.localPosition = pos;
					androidGPGS.transform.localScale = scale;
					break;
				}
			}
		}
	}
	
	// Register Raid Boss event
	private void RegisterEvent()
	{
		// Each handler is tied to one raid boss event type. They are added in Awake and removed
		// only in OnDestroy, so unlike the first-pay and gacha handlers they keep firing while the
		// panel is merely disabled.
		RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.EVENTSTATE_UPDATED, OnEventStateUpdated);
		RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.EVENTINFO_UPDATED, OnEventInfoUpdated);
		RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.BOSSINFO_UPDATED, OnBossInfoUpdated);
		RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.CDTIMELEFT_UPDATED, UpdateCDTimeLeft);
		RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.CD_END, OnCDEnd);
		RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.EVENT_END, OnEventEnd);
		RaidBossMgr.RegisterEvent(RAIDBOSS_EVENTTYPE.BREAK_END, OnBreakEnd);
	}
	
	/// <summary>
	/// Must pass the same event type and method pairs as RegisterEvent for the removal to match.
	/// </summary>
	private void DeregisterEvent()
	{
		if(RaidBossMgr != null)
		{
			RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.EVENTSTATE_UPDATED, OnEventStateUpdated);
			RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.EVENTINFO_UPDATED, OnEventInfoUpdated);
			RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.BOSSINFO_UPDATED, OnBossInfoUpdated);
			RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.CDTIMELEFT_UPDATED, UpdateCDTimeLeft);
			RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.CD_END, OnCDEnd);
			RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.EVENT_END, OnEventEnd);
			RaidBossMgr.DeregisterEvent(RAIDBOSS_EVENTTYPE.BREAK_END, OnBreakEnd);
		}
	}
	
	/// <summary>
	/// Clears the cooldown text and shows the cooldown node only while the CD timer is valid;
	/// UpdateCDTimeLeft callbacks refill the text.
	/// </summary>
	private void OnEventStateUpdated()
	{
		_raidBossFXObj.SetActive(RaidBossMgr.townUIHasCurActiveEvent);

		_raidBossCdTime.text = string.Empty;
		_node_raidBossCD.SetActive(RaidBossMgr.eventInfo.CDTimer.IsValid);
	}
	
	/// <summary>
	/// Runs the return-from-raid-boss navigation once per set of flags. It needs ReturnFromRaidBoss
	/// plus both info flags, clears all three before acting, and switches screens only if TownHome
	/// is still open: UISelectBoss for an active event, UIRaidBossMain otherwise.
	/// </summary>
	private void CheckAutoSelectBoss()
	{
		if(RaidBossMgr.ReturnFromRaidBoss && eventInfoUpdated && bossInfoUpdated)
		{
			RaidBossMgr.ReturnFromRaidBoss = false;
			
			eventInfoUpdated = false;
			bossInfoUpdated = false;
			
			if(UIManager.Instance.IsUIOpened("TownHome"))
			{
				UIManager.Instance.CloseUI("TownHome");
				if(RaidBossMgr.eventInfo.IsActive)
				{
					UIManager.Instance.OpenUI("UISelectBoss");
				}
				else
				{
					UIManager.Instance.OpenUI("UIRaidBossMain");
				}
			}
		}
	}
	
	/// <summary>
	/// Two paths. After a return from a raid boss it only records the reply and tries the
	/// auto-select. Otherwise, as after the town button's RequestEventInfo, it marks
	/// EnterMainFromTownUI and opens UIRaidBossMain, then closes TownHome if that was open.
	/// </summary>
	private void OnEventInfoUpdated()
	{
		if(RaidBossMgr.ReturnFromRaidBoss)
		{
			eventInfoUpdated = true;
			
			CheckAutoSelectBoss();
		}
		else
		{
			if(RaidBossMgr.ReturnFromRaidBoss){RaidBossMgr.ReturnFromRaidBoss = false;}
			
			RaidBossMgr.EnterMainFromTownUI = true;
			
			if(UIManager.Instance.IsUIOpened("TownHome"))
			{
				UIManager.Instance.OpenUI("UIRaidBossMain");
				UIManager.Instance.CloseUI("TownHome");
			}
			

		}
		// In both paths the HUD FX follows whether the event is active.
		_raidBossFXObj.SetActive(RaidBossMgr.eventInfo.IsActive);
	}
	
	/// <summary>
	/// Boss info counts toward the auto-select only while returning from a raid boss; the cooldown
	/// display is refreshed in either case.
	/// </summary>
	private void OnBossInfoUpdated()
	{		
		if(RaidBossMgr.ReturnFromRaidBoss)
		{
			bossInfoUpdated = true;
			
			CheckAutoSelectBoss();
		}
		
		_raidBossCdTime.text = string.Empty;
		_node_raidBossCD.SetActive(RaidBossMgr.eventInfo.CDTimer.IsValid);
	}
	
	/// <summary>
	/// Copies the timer's formatted time-left string each time the manager reports a change.
	/// </summary>
	private void UpdateCDTimeLeft()
	{
		_raidBossCdTime.text = RaidBossMgr.eventInfo.CDTimer.TimeLeft;
	}
	
	/// <summary>
	/// Event end clears the cooldown text, the cooldown node and the FX together.
	/// </summary>
	private void OnEventEnd()
	{
		_raidBossCdTime.text = string.Empty;
		_node_raidBossCD.SetActive(false);
		_raidBossFXObj.SetActive(false);
	}
	
	/// <summary>
	/// The end of a break only restores the FX; cooldown display is left to the other handlers.
	/// </summary>
	private void OnBreakEnd()
	{
		_raidBossFXObj.SetActive(true);
	}
	
	/// <summary>
	/// Clears only the cooldown display; the FX state is untouched.
	/// </summary>
	private void OnCDEnd()
	{
		_raidBossCdTime.text = string.Empty;
		_node_raidBossCD.SetActive(false);
	}
	
	/// <summary>
	/// When unlocked it only requests event info, and the screen change happens later in
	/// OnEventInfoUpdated. When locked, the level check takes priority over bundle readiness; if
	/// both pass while UIUnlocked is still false, no message is shown.
	/// </summary>
	void OnBtnClickedRaidBoss()
	{
		if(RaidBossMgr.UIUnlocked)
		{
			RaidBossMgr.RequestEventInfo();
		}
		else
		{
			string title = Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL");
			
			if(!RaidBossMgr.LevelUnlocked)
			{
				// The config value is a level name. It is converted to a string and looked up so
				// that the message can show the level's localized name through _levelNameIDS.
				object levelValue = DataManager.Instance.CurGlobalConfig.getConfig("unclock_raid_boss_battle_level");
				
				string levelName = Convert.ToString(levelValue);
				
				LevelData ld = LevelManager.Singleton.LevelsConfig.GetLevelData(levelName);
				
				string content = string.Format(Localization.instance.Get("IDS_RAIDBOSS_UNLOCK_TIP_LEVEL"), 
												Localization.instance.Get(ld._levelNameIDS));
				
				UIMessageBoxManager.Instance.ShowMessageBox(content, title, MB_TYPE.MB_OK);
			}
			else if(!RaidBossMgr.BundleGroupReady)
			{
				string content = Localization.instance.Get("IDS_RAIDBOSS_UNLOCK_TIP_BUNDLE");
				
				UIMessageBoxManager.Instance.ShowMessageBox(content, title, MB_TYPE.MB_OK);
			}
		}
	}
	
	/// <summary>
	/// Called from Awake: the FX starts off, and the lock follows LevelUnlocked only.
	/// </summary>
	private void CheckRaidBossUnlock()
	{
		_raidBossFXObj.SetActive(false);
		_raidBossLockObj.SetActive(!RaidBossMgr.LevelUnlocked);
	}
	
	// Use this for initialization
	void Start () 
	{
		// Position is captured before SetContextIcon(null, ...) hides the icon, giving the base
		// that later calls offset from.
		_contextIconPos = _contextIcon.transform.localPosition;
		SetContextIcon(null,string.Empty);
		
		// Quest badges are cleared first. If QuestManager has not synced, UpdateQuestButton is
		// passed to CheckToActivateQuests as its callback; otherwise it runs at once.
		ResetQuestButton();
		
		if (!QuestManager.instance.HasSyncedWithServer)
		{
			QuestManager.instance.CheckToActivateQuests(UpdateQuestButton);
		}
		else
		{
			UpdateQuestButton();
		}
		
		// UIButtonMessage sends the named message to this GameObject, so OnGift and OnMonthCard
		// must keep these exact names.
		_giftButton.GetComponent<UIButtonMessage>().target = this.gameObject;
		_giftButton.GetComponent<UIButtonMessage>().functionName = "OnGift";
		
		_monthCardButton.GetComponent<UIButtonMessage>().target = this.gameObject;
		_monthCardButton.GetComponent<UIButtonMessage>().functionName = "OnMonthCard";
		
		// Shared static panel state; OnExtendToolsFinished flips it after each toolbar animation.
		TownHUDGestureProcessor._hidePanel = true;

		// The static flag is reloaded from PlayerPrefs on every Start, so the rune tutorial state
		// survives restarts.
		isShowedRuneTutorial = PlayerPrefs.HasKey(RuneTutorialKey);
		
		SetFriendTipIcon(false);
		// The friend tip starts hidden; Update later shows it when Friends.UINeedUpdateTownHome is
		// set and the invite code info is switched on with remaining uses.
		GluonManager.Instance.Friends.SendGetInviteCodeInfo();
		
		InitTierSpenderHcHud();
		
		// IsRaidBoss is consumed here. On a return from a raid boss both event and boss info are
		// requested, and the two replies drive CheckAutoSelectBoss; otherwise only the event state
		// is requested, to set the HUD FX.
		if(RaidBossMgr.IsRaidBoss){
			RaidBossMgr.IsRaidBoss = false;
			
			if(RaidBossMgr.ReturnFromRaidBoss){
				RaidBossMgr.RequestEventInfo();
				RaidBossMgr.RequestBossInfo();
			}
		}
		else
		{
			// Raid Boss hud FX
			RaidBossEventManager.Instance.RequestEventState();
		}
	}
	
	/// <summary>
	/// Clears the tutorial manager's back-reference and in-tutorial flag so it no longer points at
	/// this destroyed panel, then removes the raid boss handlers.
	/// </summary>
	void OnDestroy()
	{
		if(TutorialTownManager.Instance != null)
		{
			TutorialTownManager.Instance._uITownHome = null;
			TutorialTownManager.Instance._inTutorialFlag = false;
		}
		
		// Deregister RaidBoss event
		DeregisterEvent();
	}
	
	void OnMonthCard()
	{
		UIManager.Instance.OpenUI("UIMonthCard");
	}
	void OnGift()
	{
		UIManager.Instance.OpenUI("UIGift");
		KontagentManager.Instance.TrackNAV("ENTERED_STARTERPACK", "Button");		
	}
	
	void OnOpenTournament()
	{
		UITopPanel.OpenTournament(TournamentTypes.Normal);
		KontagentManager.Instance.TrackNAV("ENTERED_TOURNAMENT_SCREEN", "Button");
	}
	
	/// <summary>
	/// Returns true when it redirected to the "First" screen because the nickname was never
	/// changed. Both branches clear _fromTutorialLevel, so a CheckFacebook call made after this one
	/// sees false.
	/// </summary>
	bool CheckNickname()
	{
		if(PlayerInfoManager.Singleton.AccountProfile._haveChangeNickname == false)
		{
			UIProfileHandler._isFirstChangeName = true;
			UIManager.Instance.CloseUI("TownHome");
			UIManager.Instance.OpenUI("First");
			LevelManager.Singleton._fromTutorialLevel = false;
			SoundManager.Instance.PlaySoundEffect("item_high_drop");
			return true;
		}
		else
		{
			UIProfileHandler._isFirstChangeName = false;
			LevelManager.Singleton._fromTutorialLevel = false;
			return false;
		}
	}
	
	/// <summary>
	/// Redirects to the Facebook screen only right after the tutorial level and only when not
	/// logged in. The flag is cleared either way, so the redirect can happen at most once per
	/// tutorial return.
	/// </summary>
	bool CheckFacebook()
	{
		if (LevelManager.Singleton._fromTutorialLevel && !Gluon.Instance.IsLoggedInToFacebook())
		{
			UIManager.Instance.CloseUI("TownHome");
			UIManager.Instance.OpenUI("Facebook");
			LevelManager.Singleton._fromTutorialLevel = false;
			SoundManager.Instance.PlaySoundEffect("item_high_drop");
			return true;
		}
		else
		{
			LevelManager.Singleton._fromTutorialLevel = false;
			return false;
		}
	}
	
	/// <summary>
	/// Static, so the event list pops at most once per app run however often the panel initializes;
	/// CheckEventList clears it before showing the list.
	/// </summary>
	static bool isShowEventList = true;
	bool CheckEventList()
	{
		if (isShowEventList)
		{
			isShowEventList = false;
			UIMessageBoxManager.Instance.ShowEventList();
			return true;
		}
		
		return false;
	}

	
	/// <summary>
	/// Each badge shows its count only when positive. For example, skills 0, items 2 and tokens 0
	/// show only the inventory badge with "2", plus the total icon.
	/// </summary>
	public void SetNewBgAndNewNumber()
	{
		int skillNewNumber = UISkillsHandler.GetNewSkillCount();
		if (skillNewNumber > 0)		
		{
			_skillNewBg.SetActive(true);
			_skillNewNumber.gameObject.SetActive(true);
			_skillNewNumber.text = skillNewNumber.ToString();
		}
		else
		{
			_skillNewBg.SetActive(false);
			_skillNewNumber.gameObject.SetActive(false);
		}


		int equNewNumber =PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.HasNewItems();
		if (equNewNumber > 0)		
		{
			_inventoryNewBg.SetActive(true);
			_inventoryNewNumber.gameObject.SetActive(true);
			_inventoryNewNumber.text = equNewNumber.ToString();
		}
		else
		{
			_inventoryNewBg.SetActive(false);
			_inventoryNewNumber.gameObject.SetActive(false);
		}

		int tokenNewNumber = 0;
		// The token count is the sum of the gacha token amounts for every name in
		// EW_CONST.k_token_names.
		for (int i = 0; i < EW_CONST.k_token_names.Length; i++)
			tokenNewNumber += PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.getGachaTokenAmount(EW_CONST.k_token_names[i]);
		
		if (tokenNewNumber > 0)		
		{
			_tokenNewBg.SetActive(true);
			_tokenNewNumber.gameObject.SetActive(true);
			_tokenNewNumber.text = tokenNewNumber.ToString();
		}
		else
		{
			_tokenNewBg.SetActive(false);
			_tokenNewNumber.gameObject.SetActive(false);
		}

		
		// The total icon is on if any of the three counts is positive.
		if (skillNewNumber>0||equNewNumber>0||tokenNewNumber>0)
		{
			_totalNewIcon.SetActive(true);
		}
		else
		{
			_totalNewIcon.SetActive(false);
		}
	}
	
	/// <summary>
	/// CheckIfTriggerGift runs first so that GetActiveGift sees any newly triggered gift. The gift
	/// button shows whenever a gift is active.
	/// </summary>
	public bool CheckIfStartGiftStore()
	{	
		GiftManager.Instance.CheckIfTriggerGift();
        
		List<GiftData> choosenGiftList = new List<GiftData>();
		GiftManager.Instance.GetActiveGift(choosenGiftList);
		
		_giftButton.SetActive(choosenGiftList.Count > 0 ? true : false);
			
		// The promotion popup needs both an active gift and _newGiftFlag; a true return tells
		// OnInitialize that a popup was shown.
		if (choosenGiftList.Count > 0 && GiftManager.Instance._newGiftFlag == true)
		{
			UIMessageBoxManager.Instance.ShowTargetPromotionGift(string.Empty, string.Empty, OnClickCallbackGift);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Only the OK button opens UIGift through OnGift; any other button just dismisses.
	/// </summary>
	void OnClickCallbackGift(ID_BUTTON buttonID)
	{
		if (buttonID == ID_BUTTON.ID_OK)
		{
			OnGift();
		}
	}
	
	
	public void UpdateGiftTime()
	{
	}
	
	/// <summary>
	/// Called every frame from Update, but an icon color is written only when the server flag
	/// differs from the cached one.
	/// </summary>
	public void UpdateGuildAndLeaderboardState()
	{
		if (LiveOpsManager.instance.IsGuildServerEnable != isGuildEnable)
		{
			isGuildEnable = LiveOpsManager.instance.IsGuildServerEnable;
			_guildButtonIcon.color = isGuildEnable ? _buttonServerEnableColor : _buttonServerDisableColor;
		}
		
		if (LiveOpsManager.instance.IsLeaderboardEnable != isLeaderboardEnable)
		{
	        isLeaderboardEnable = LiveOpsManager.instance.IsLeaderboardEnable;
	        _leaderboardButtonIcon.color = isLeaderboardEnable ? _buttonServerEnableColor : _buttonServerDisableColor;
		}
	}
	
	/// <summary>
	/// Visible only while today's card is unclaimed and UIMonthCard._claimMonthCard is true; it is
	/// re-evaluated every frame from Update.
	/// </summary>
	public void UpdateMonthCardButton()
	{
		bool show = PlayerInfoManager.Singleton.AccountProfile._haveClaimMonthCardToday == false && UIMonthCard._claimMonthCard == true;
		_monthCardButton.SetActive(show);
	}
	
	/// <summary>
	/// Per-show setup. It registers the first-pay and gacha handlers, which OnDisable removes
	/// again, resets tips, game mode and tutorial UI, and refreshes the badges. The popup chain
	/// runs only when all tutorials are finished.
	/// </summary>
	void OnInitialize()
	{
		// first pay
		RegisterFirstPayEvent();
		
		// gacha
		RegisterGachaNotificationEvent();
		
		foreach (GameObject tip in _townTips)
		{
			tip.SetActive(false);
		}

		// for tutorial purpose
		TutorialTownManager.Instance.FinishTutorialEvent(string.Empty, TutorialEventType.EnterTown);
		// for tournament 
		TournamentData td = TournamentManager.Instance.GetCurrentTournament(TournamentTypes.Normal);
		// Opened only with a current tournament, finished tutorials and no bar already open;
		// OnDisable closes it again.
		if (td != null && TutorialTownManager.Instance.IfAllTutorialHaveFinish() && !UIManager.Instance.IsUIOpened("UITournamentBar"))
		{
			UIManager.Instance.OpenUI("UITournamentBar");
		}
		
		// Town chat bar 
		UIManager.Instance.OpenUI("UITownChat");
		
		// for pvp, if come back from pvp mode, must reset
		GameManager.Instance.CurrGameMode = GameManager.EW_GAME_MODE.SINGLE;
		
		// hide move by default
		_moveBtn.SetActive(false);
		
		_playerNickname.text = Gluon.Instance.playerInfo.nickName;
		
		PlayerInfoManager.Singleton.LocalPlayerInfo.UpdateTableInfo();
		// Quest
		UpdateQuestButton();
		
		// Reset on every town entry, together with the game mode above.
		EndlessLevel._isEndlessLevel = false;
		
		// Arrows and mask are cleared before the tutorial manager is given this instance and its
		// active tutorial is reset.
		HideTutorialUI();
		TutorialTownManager.Instance.InitTownCompoment(this);
		TutorialTownManager.Instance.ResetActiveTutorial();

		UIButtonMessage._allowMulti = false;
		
		UpdateMonthCardButton();
		
		// For gift handle
		_giftButton.SetActive(false);
		
		SetNewBgAndNewNumber();
		
		TutorialTownManager.Instance.CheckIfStartTutorial();
		
		RefreshDailyBonusTipUI();
		
		if (TutorialTownManager.Instance.IfAllTutorialHaveFinish())
		{
			// raid boss
			if(RaidBossMgr.ReturnFromRaidBoss){return;}
			
			bool ifShowTips = false; 
			bool ifShowFirstPayTip = false;
			bool ifShowGachaTip = false;
			// Filled through the ref argument when a new tower is found.
			int unlockedTowerLevel = -1;
			
			// !!!NOTE: event list should be the first one to be popup!!!
			ifShowTips = CheckEventList();
			
			// first tier
			CheckFirstPayEvtState();
			// The first-pay popup wins over gacha. When it opens, CheckGachaEvtState is not
			// called, so the gacha tip keeps the hidden state from Awake unless a gacha state
			// callback arrives.
			ifShowFirstPayTip = CheckFirstPayTipPopup();
			
			// gacha
			if(!ifShowFirstPayTip)
			{
				CheckGachaEvtState();
				ifShowGachaTip = CheckGachaEventTipPopup();
			}
			
			// The tower, mage and gift popups do not block each other, so several can open in one
			// pass.
			if (!ifShowFirstPayTip && !ifShowGachaTip)
			{
				// new tower unlocked tip
				if (TowerManager.Instance.IsAnyNewTowerUnlockByLevelName(ref unlockedTowerLevel))
				{
					OpenTips(0);
					TowerManager.Instance.SetTowerUnlockTipShowed(unlockedTowerLevel);
					string towerName = "tower_" + unlockedTowerLevel.ToString();
					KontagentManager.Instance.TrackTower("TOWER_UNLOCKED", towerName, null, 0, 0);
					ifShowTips = true;
				}

				// new character unlocked tip
				if (PlayerInfoManager.Singleton.AccountProfile._curRole != 0 && _flagToShowUnlcokMage == true)
				{
					// "You have unlocked mage! You can create a new character in [Profile] panel now."
					UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_UNLOCK_MAGE_NOTIFICATION"), 
																Localization.instance.Get("IDS_CONGRATULATION"), 
																MB_TYPE.MB_OK);
					_flagToShowUnlcokMage = false;
					ifShowTips = true;
				}
				
				// pop up gift
				if (CheckIfStartGiftStore())
				{
					ifShowTips = true;
				}
	
				// The gacha hint appears only when nothing else popped in this pass, and
				// SaveGachaHit2 records that it was shown.
				if (!ifShowTips)
				{
					if (LevelManager.Singleton.ChecNeedPopupkGachaHit2())
					{
						// Below -300, tool colliders are disabled and the toggle animation plays
						// before the hint opens.
						if (_offsetTransform.localPosition.x < -300.0f)
						{
							StartMoveTools();
							MyUIButtonPlayAnimation playAnimation = gameObject.GetComponentInChildren<MyUIButtonPlayAnimation>();
							if (playAnimation != null)
							{
								playAnimation.Play(true);
							}
						}
						
						UIManager.Instance.OpenUI("GachaTip");
						
						LevelManager.Singleton.SaveGachaHit2();
					}
				}
			}
		}
		
		RefreshTierSpenderHcUI();
		_tierSpenderHcHud.CheckShowChangeEff();

		// Every HUDBattleTopBar under this panel refreshes its VP display.
		HUDBattleTopBar[] hudBattleTopBars = GetComponentsInChildren<HUDBattleTopBar>();
		foreach(HUDBattleTopBar v in hudBattleTopBars)
		{
			if (v != null)
				v.UpdateVpDisplay();
		}
		
		UIManager.Instance.OpenUI("UIBundleDownload");
		
		// Update survival tower button status
		int towerLevel = 0;
		bool towerLocked = TowerManager.Instance.IsTowerUnlocked(towerLevel);
		
		if (towerLocked)
			LevelManager.Singleton.CheckDownloadByWorld("Survival");
		
		_survivalModeLockIcon.SetActive(!towerLocked);
		
		// PVP mode lock
		CheckPvPLockIcon();
	}
	
	/// <summary>
	/// Mirrors OnInitialize. It removes the first-pay and gacha handlers, frees every tip slot so
	/// the next show assigns positions afresh, and closes the tournament bar and chat opened there.
	/// </summary>
	void OnDisable()
	{
		// First pay tier
		UnRegisterFirstPayEvent();
		
		// Gacha
		UnRegisterGahcaNotificationEvent();
		
		FreeAllTipPostion();
		
		UIManager.Instance.CloseUI("UITournamentBar");
		UIManager.Instance.CloseUI("UITownChat");
	}

	/// <summary>
	/// CurrentSubStep is tested as a bit set. When the GAME_TOWN_WORLDMAP bit is present after a
	/// scene load, the whole value is reset to GAME_DEFAULT and the world map opens.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		if ((GameManager.Instance.CurrentSubStep & GameManager.EW_GAME_SUBSTEPS.GAME_TOWN_WORLDMAP) != 0)
		{
			GameManager.Instance.CurrentSubStep = GameManager.EW_GAME_SUBSTEPS.GAME_DEFAULT;
			OnStartBattle();	
		}
	}
	
	void OnStartBattle()
	{
		GoToWorldMap();
	}
	
	/// <summary>
	/// CheckLogin runs before the screen switch, and the KontagentManager.TrackNAV call comes after
	/// the optional rune tutorial.
	/// </summary>
	void OnInventoryButton()
	{
		GluonManager.Instance.CheckLogin();
		UIManager.Instance.CloseUI("TownHome");
		UIManager.Instance.OpenUI("Inventory");
		
		//rune tutorial
		if (TutorialTownManager.Instance.IfAllTutorialHaveFinish() && 
			!isShowedRuneTutorial &&
			PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._playerInventory.HasAnyItem(ItemType.Rune) == true)
		{
			// The static flag and the PlayerPrefs key are both set before the tutorial shows, so
			// it appears only once per install even across restarts.
			isShowedRuneTutorial = true;
			PlayerPrefs.SetInt(RuneTutorialKey, 0);
			UIMessageBoxManager.Instance.ShowRuneTutorial();
		}
		
		KontagentManager.Instance.TrackNAV("ENTERED_INVENTORY", "Button");
	}
	
	void OnStoreButton()
	{
		GluonManager.Instance.CheckLogin();
		UIManager.Instance.CloseUI("TownHome");
		UIManager.Instance.OpenUI("Store");		
		KontagentManager.Instance.TrackNAV("ENTERED_SHOP", "Button");		
	}
	
	/// <summary>
	/// Does not open the gacha UI itself. It tags the request as coming from the menu bar and asks
	/// for the event config; OnGetGachaEvtConfigData opens the UI when the reply arrives, which
	/// needs the handler registered in OnInitialize.
	/// </summary>
	void OnClickGacha()
	{
		// Send event to server for requesting event info
		GachaEventManager.Instance.GetConfigDataSource = GachaEventManager.GACHA_REQUEST_SOURCE.TOWN_UI_MENU_BAR;
		GachaEventManager.Instance.RequestEventConfig();
	}
	
	/// <summary>
	/// In this class it is called only from OnGetGachaEvtConfigData, once the config reply has
	/// arrived.
	/// </summary>
	void OpenGachaUI()
	{
		// End request. Ready to open UIGacha

		UIManager.Instance.CloseUI("TownHome");
		UIManager.Instance.OpenUI("Gacha");
        KontagentManager.Instance.TrackNAV("ENTERED_OFFERINGS_SCREEN", "Portal");
	}

	void OnQuestButtonClick()
	{
		UIManager.Instance.CloseUI("TownHome");
		UIManager.Instance.OpenUI("Quest");
        KontagentManager.Instance.TrackNAV("ENTERED_QUEST_SCREEN", "Portal");
	}
	
	void OnClickOpenSocial()
	{
		GluonManager.Instance.Friends.TryToOpenFriendsUI(true);
		KontagentManager.Instance.TrackNAV("ENTERED_FRIEND_SCREEN", "Portal");
	}
	
	/// <summary>
	/// When tower 0 is unlocked and the Survival world is ready, a waiting box is shown and
	/// EnterTowerMap starts; when not ready, the download progress view is shown instead.
	/// </summary>
	public void OnOpenSurvivalMode()
	{		
		int towerLevel = 0;
		if (TowerManager.Instance.IsTowerUnlocked(towerLevel))
		{
			//Check if the level is ready, if not start to download it and display related UI
			if (LevelManager.Singleton.CheckDownloadByWorld("Survival"))
			{
				string reconnectMessage = Localization.instance.Get("IDS_GLUON_MSGBOX_RECONNECT_WAIT");
				_towerMessageBox = UIMessageBoxManager.Instance.ShowMessageBox(reconnectMessage, reconnectMessage, MB_TYPE.MB_WAITING);
				
				// The callback is set before EnterTowerMap so that the reply is routed to
				// OnEnteredMap.
				TowerManager.Instance.OnEnterTowerCGS = OnEnteredMap;
				TowerManager.Instance.EnterTowerMap();		
			}
			else
			{
				EW3DownloadManagerView.Instance.ShowDownloadProgress(true);
			}
		}
		else
		{
			// "You must reach Citadel Level 3-1 to unlock Endless Mode!"
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_ENDLESS_MODE_UNLOCK_DESC"));
		}
	}
	
	/// <summary>
	/// The waiting box is closed on both outcomes; on failure the player stays in town.
	/// </summary>
	void OnEnteredMap(bool succeeded)
	{
		if(_towerMessageBox != null)
		{
			UIMessageBoxManager.Instance.CloseMessageBox(_towerMessageBox);
			_towerMessageBox = null;
		}

		if(succeeded)
		{
			UIManager.Instance.CloseUI("TownHome");
			UIManager.Instance.OpenUI("UISurvivalMode");
            KontagentManager.Instance.TrackNAV("ENTERED_TOWER", "Portal");
		}
	}

	void OnClickOpenGuild()
	{
		GuildManager.Instance.tryToOpenGuildUI(true);
	}
	
// Context
	public void SetContextIcon(string spriteName, string functionName)
	{
		// A null or empty sprite name hides the icon and clears the stored name.
		if (string.IsNullOrEmpty(spriteName))
		{
			_contextIconName = string.Empty;
			_contextIcon.gameObject.SetActive(false);
		}
		else
		{
			_contextIcon.gameObject.SetActive(true);
			UISprite[] icons = _contextIcon.gameObject.GetComponentsInChildren<UISprite>();
			UISprite icon = null;
			foreach (UISprite i in icons)
			{
				if (i.gameObject.name == "Icon")
				{
					icon = i;
					break;
				}
			}
			if (icon != null)
			{
				_contextIconName = spriteName;
				icon.spriteName = spriteName;
				// The icon is scaled to the atlas sprite's outer size in pixels; for example, a
				// 64x48 sprite gets scale (64, 48, 1).
				Rect rect = icon.GetAtlasSprite().outer;
				icon.cachedTransform.localScale = new Vector3(rect.width, rect.height, 1);
				
				// set function
				UIButtonMessage buttonMessage = _contextIcon.transform.parent.GetComponentInChildren<UIButtonMessage>();
				if (functionName != null)
				{
					buttonMessage.functionName = functionName;
				}
			}
			
			// With the tournament bar shown after the tutorials, the icon is raised by half the
			// bar height plus 50; a bar height of 80 lifts it by 90.
			if (UITournamentBar._isShow && TutorialTownManager.Instance.IfAllTutorialHaveFinish())
			{
				_contextIcon.transform.localPosition = new Vector3(_contextIconPos.x, _contextIconPos.y + UITournamentBar._barHeight/2 + 50.0f, _contextIconPos.z);
			}
			else
			{
				_contextIcon.transform.localPosition = _contextIconPos;
			}
		}
	}
	
	/// <summary>
	/// Flips the shared _hidePanel flag, rotates the extend arrow 180 degrees about Y when hidden
	/// and 0 when shown, and re-enables the tool colliders that StartMoveTools disabled.
	/// </summary>
	public void OnExtendToolsFinished()
	{
		TownHUDGestureProcessor._hidePanel = !TownHUDGestureProcessor._hidePanel;
		_extendIcon.transform.localRotation = Quaternion.Euler(Vector3.up * (TownHUDGestureProcessor._hidePanel ? 180 : 0));
		ChangeToolsButtonsState(true);
	}
	
	void OnOpenMailbox()
	{
		UIManager.Instance.CloseUI("TownHome");
		UIManager.Instance.OpenUI("Mailbox");		
	}
	
	/// <summary>
	/// Uses the availability cached by the last Update, not a fresh server query.
	/// </summary>
	void OnOpenLeaderboard()
	{
		if (isLeaderboardEnable == true) {
			UIManager.Instance.CloseUI("TownHome");
			UIManager.Instance.OpenUI("ScoreBoard");
		} else {
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.Localize("IDS_SERVER_DOWN_LEADERBOARD"));		
		}
	}
	
	void OnOpenSkills()
	{
		UIManager.Instance.CloseUI("TownHome");
		UIManager.Instance.OpenUI("Skills");
        KontagentManager.Instance.TrackNAV("ENTERED_SKILL_SCREEN", "Portal");
	}
	
	
	/// <summary>
	/// Per-frame polling. The PvP lock is re-checked on its two-minute timer or at once when the
	/// static flag is set, and the friend tip is applied only when the friends module flags a
	/// change, after which the flag is cleared.
	/// </summary>
	void Update () 
	{
		UpdateMailState();
		UpdateGiftTime();
		UpdateGuildAndLeaderboardState();
		
		UpdateMonthCardButton();
		
		UpdatePvpLockIcon();
		if (_refreshPvPLockIcon)
		{
			_refreshPvPLockIcon = false;
			CheckPvPLockIcon();
		}
		
		// Friend tip icon
		if (GluonManager.Instance.Friends.UINeedUpdateTownHome)
		{
			SetFriendTipIcon(GluonManager.Instance.Friends._inviteCodeInfo.SwtichOn && GluonManager.Instance.Friends._inviteCodeInfo.RemainTimes > 0);
			GluonManager.Instance.Friends.UINeedUpdateTownHome = false;
		}
		
		// Pressing the 1 or 2 key opens the raid boss main or boss select screen directly.
		if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			UIManager.Instance.OpenUI("UIRaidBossMain");
		}
		else if(Input.GetKeyDown(KeyCode.Alpha2))
		{
			UIManager.Instance.OpenUI("UISelectBoss");
		}
	}
	
	/// <summary>
	/// Starts at 0, so the first poll happens once real time passes 120 seconds; a check at 130 s
	/// sets it to 130, and the next one comes after 250 s.
	/// </summary>
	private float _lastUpdateTime = 0.0f;
	/// <summary>
	/// Polls only while the lock icon is active, so once PvP is unlocked this timer stops
	/// re-checking.
	/// </summary>
	public void UpdatePvpLockIcon()
	{
		if (_pvpModeLockIcon.activeSelf && Time.realtimeSinceStartup - _lastUpdateTime > 120.0f)				// 2 min
		{
			_lastUpdateTime = Time.realtimeSinceStartup;
			CheckPvPLockIcon();
		}
	}
	
	/// <summary>
	/// Three exclusive states: full shows the full background and a localized "full" text, zero new
	/// mails clears the badge, and otherwise the count shows. With no mailbox yet, nothing changes.
	/// </summary>
	void UpdateMailState()
	{
		Mailbox mailbox = GluonManager.Instance.Mailbox;
		
		if (mailbox != null)
		{
			if (mailbox.Full)
			{
				_mailFullBG.SetActive(true);
				_mailNumberBG.SetActive(false);
				_mailNumber.text = Localization.instance.Get("IDS_FULL");
			}
			else if (mailbox.NewMailCount == 0)
			{
				_mailNumberBG.SetActive(false);
				_mailFullBG.SetActive(false);
				_mailNumber.text = string.Empty;
			}
			else
			{
				_mailFullBG.SetActive(false);
				_mailNumberBG.SetActive(true);
				_mailNumber.text = mailbox.NewMailCount.ToString();
			}
		}
	}
	
	void ResetQuestButton()
	{
		questCompletedBG.SetActive(false);
		
		labelNewQuestCount.gameObject.SetActive(false);
		questNumberBG.SetActive(false);
	}
	
	/// <summary>
	/// Completed quests take priority. With 2 completed and 3 new, only the completed background
	/// shows; with 0 completed and 3 new, the badge reads "3".
	/// </summary>
	public void UpdateQuestButton()
	{
		int questCount = QuestManager.instance.GetCompletedQuestCount();
		
		if (questCount > 0)
		{
			questCompletedBG.SetActive(true);
			
			labelNewQuestCount.gameObject.SetActive(false);
			questNumberBG.SetActive(false);
		}
		else
		{
			questCompletedBG.SetActive(false);
			
			questCount = QuestManager.instance.GetNewQuestCount();
			
			labelNewQuestCount.gameObject.SetActive(questCount > 0);
			questNumberBG.SetActive(questCount > 0);
			
			if (questCount > 0)
			{
				labelNewQuestCount.text = questCount.ToString();
			}
		}
	}
	
	// MENU BUTTON
	public void Hide()
	{
		// Pushes the panel 10 units along +Z, and Show subtracts the same amount, so calls must be
		// paired or the offsets accumulate.
		transform.localPosition += Vector3.forward * 10;
	}
	
	public void Show()
	{
		transform.localPosition -= Vector3.forward * 10;
	}

	// MENU STATE
	private void GoToWorldMap()
	{
		WorldMapController.Instance.CreateWorldMap(0); //0 For Campaign Mode
		UIManager.Instance.CloseUI("TownHome");
		UIManager.Instance.OpenUI("WorldMapHome");
	}
		
	// Tutorial town
	public void HideTutorialUI()
	{
		// Turns off the tutorial panel, every arrow together with its collider, and the input
		// mask.
		_tutorialPanel.SetActive(false);
		for(int i =0; i < _arrow.Length; ++i)
			ChangeArrowAndCollider(i, false);
		_tutorialColliderMask.SetActive(false);
	}
	
	public void DoStartTutorialTown(string tutorialId)
	{
		// The collider mask blocks input while the step is not _isOpen. The tip text shows only
		// when the tip ids are non-empty; otherwise the panel is left as it was.
		TutorialTown tt = TutorialTownManager.Instance.GetTutorialTown(tutorialId);
		
		// Collider
		_tutorialColliderMask.SetActive(!tt._isOpen);
		
		// tip
		if (tt._tipIds != null && tt._tipIds.Length > 0)
		{
			_tutorialPanel.SetActive(true);
			_tutorialTip.text = Localization.instance.Get(tt._tipIds);
		}
		
		// Tool-related tutorial steps play the toolbar animation when the bar's x is above -300.
		if (tutorialId == TutorialTownManager._town_equip_10 ||
			tutorialId == TutorialTownManager._town_buy_20 ||
			tutorialId == TutorialTownManager._town_map_30 ||
			tutorialId == TutorialTownManager._town_skill_50 ||
			tutorialId == TutorialTownManager._town_fusion_60 ||
			tutorialId == TutorialTownManager._town_evolution_70 ||
			tutorialId == TutorialTownManager._town_gacha_80)
		{
			if (_offsetTransform.localPosition.x > -300.0f)
			{
				// open tools bar
				
				MyUIButtonPlayAnimation playAnimation = gameObject.GetComponentInChildren<MyUIButtonPlayAnimation>();
				if (playAnimation != null)
				{
					playAnimation.Play(true);
				}
			}
			// Playhaven
			if (tutorialId == TutorialTownManager._town_equip_10 && PlayerInfoManager.Singleton.AccountProfile._first_tutorial_start_PH)
			{
			    // The tutorial_start placement is shown once; the profile flag is cleared and game
			    // data saved so it does not repeat.
			    PluginManager.Instance.ShowPlayHaven("tutorial_start");
			    PlayerInfoManager.Singleton.AccountProfile._first_tutorial_start_PH = false;
			    PlayerInfoManager.Singleton.SaveGameData();
			}
		}
		else if (tutorialId == TutorialTownManager._town_starter_51 ||
			tutorialId == TutorialTownManager._town_nickName_90)
		{
			// The starter and nickname steps act when x is below -300: tool colliders are disabled
			// and the same animation plays.
			if (_offsetTransform.localPosition.x < -300.0f)
			{
				// to avoid show _tutorialPanel when tools close.
				StartMoveTools();
				
				MyUIButtonPlayAnimation playAnimation = gameObject.GetComponentInChildren<MyUIButtonPlayAnimation>();
				if (playAnimation != null)
				{
					playAnimation.Play(true);
				}
			}
		}
		
		// tutorial arrow - turn on 
		if (tutorialId == TutorialTownManager._town_equip_10 || tutorialId == TutorialTownManager._town_fusion_60 || tutorialId == TutorialTownManager._town_evolution_70)
		{
			// Each tutorial id maps to one arrow index. Equip, fusion and evolution share arrow 1,
			// the four quest ids share arrow 4, and unlisted ids get no arrow.
			ChangeArrowAndCollider(1, true);
		}
		else if(tutorialId == TutorialTownManager._town_buy_20)
		{
			ChangeArrowAndCollider(2, true);
		}
		else if(tutorialId == TutorialTownManager._town_map_30)
		{
			ChangeArrowAndCollider(0, true);
		}
		else if(tutorialId == TutorialTownManager._town_quest_40 || tutorialId == TutorialTownManager._town_quest_41 || tutorialId == TutorialTownManager._town_quest_52 || tutorialId == TutorialTownManager._town_quest_61)
		{
			ChangeArrowAndCollider(4, true);
		}
		else if(tutorialId == TutorialTownManager._town_skill_50)
		{
			ChangeArrowAndCollider(3, true);
		}
		else if(tutorialId == TutorialTownManager._town_gacha_80)
		{
			ChangeArrowAndCollider(5, true);
		}
		else if(tutorialId == TutorialTownManager._town_starter_51)
		{
			ChangeArrowAndCollider(6, true);			
		}
		else if(tutorialId == TutorialTownManager._town_nickName_90)
		{
			ChangeArrowAndCollider(7, true);			
		}
	}
	
	/// <summary>
	/// Moves the collider on the arrow's parent between the two Z values passed to
	/// Utils.ChangeColliderZPos and toggles the arrow; arrowIndex must lie inside _arrow.
	/// </summary>
	public void ChangeArrowAndCollider(int arrowIndex, bool active)
	{
		Utils.ChangeColliderZPos(_arrow[arrowIndex].transform.parent.gameObject, active, -2.0f, -30.0f);
		_arrow[arrowIndex].SetActive(active);
	}
	
	/// <summary>
	/// The id is ignored; every finished step hides all tutorial UI.
	/// </summary>
	public void DoFinishTutorialTown(string tutorialId)
	{
		HideTutorialUI();
	}
	

	public void StartMoveTools()
	{
		// Disables every collider under the tools bar so it cannot be tapped while it moves;
		// OnExtendToolsFinished turns them back on.
		ChangeToolsButtonsState(false);
	}
	private void ChangeToolsButtonsState(bool isEnable)
	{
		Collider[] cs = _offsetTransform.GetComponentsInChildren<Collider>();
		foreach (Collider c in cs)
		{
			c.enabled = isEnable;
		}
	}
	
	public void OpenTips(int index)
	{
		// An out-of-range index shows nothing, yet OnCloseTips is still pushed onto the back-key
		// stack, so a back press hides all tips and pops.
		if (index >= 0 && index < _townTips.Length)
		{
			_townTips[index].SetActive(true);
		}
		if(BackKeyManager.Instance)
		{
			// The calling method's name and line are passed along with the back-key entry.
			BackKeyManager.Instance.Push(this, gameObject ,OnCloseTips ,MethodBase.GetCurrentMethod().Name, new StackFrame(0, true).GetFileLineNumber());
		}
	}
	
	void OnCloseTips()
	{
		// Hides every tip, not just the one opened, then pops the back-key entry pushed by
		// OpenTips.
		foreach (GameObject tip in _townTips)
		{
			tip.SetActive(false);
		}
		
		if(BackKeyManager.Instance)
		{
			BackKeyManager.Instance.Pop();
		}
	}
	
	public bool IsJailbrokenCanEnterPvp()
	{
		// Entry is refused only when the device reports jailbroken and the config is a boxed int
		// equal to 1; missing config allows entry, and the unboxing cast throws on a non-int
		// value.
		bool isJB = zenmetor.Integrity.IsJailbroken();
		if (isJB)
		{
		    object config = DataManager.Instance.CurGlobalConfig.getConfig("jailbroken_forbid_in_pvp");
		    if (config != null && (int)config == 1)
				return false;
		}
		
		return true;
	}
	
	public void OnOpenPvPMode()
	{
		// Checks run in order: jailbreak, full inventory, PvP tournament data, GS minimum, then
		// the download of the first PvP level. Only after all pass is the tutorial consulted.
		SoundManager.Instance.PlaySoundEffect("button_normal");
		
		if (!IsJailbrokenCanEnterPvp())
		{
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_JAILBROKEN_FORBID_IN_PVP"), string.Empty, MB_TYPE.MB_OK);
			return;
		}

		// A full inventory stops entry with a message before any tournament data is read.
		if (PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.IsInventoryFull())
		{
			string title = Localization.instance.Get("IDS_INVENTORY_FULL_TITLE");
			string content = Localization.instance.Get("IDS_INVENTORY_FULL_TIP");
			UIMessageBoxManager.Instance.ShowMessageBox(content, title, MB_TYPE.MB_OK);
			return;
		}
		
		// With a minimum of 500 and a best GS of 480, the requirement message is formatted with
		// 500.
		TournamentData td = TournamentManager.Instance.GetCurrentTournament(TournamentTypes.PvP);
		if (td != null && td._pvpData != null)
		{
			// Check GS requirement
			if (PlayerInfoManager.Singleton.AccountProfile.GetCurrentGsMax() >= td._pvpData._minGsLimit)
			{
		        // Check download
				if (LevelManager.Singleton.CheckDownloadAndEnterLevel(MultiplayerDataManager.Instance.PvPData._levelNames[0], 
					PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._difficultyLevel))
				{
					// A finished tutorial opens the menu; otherwise the PvP tutorial is shown
					// unless it is already showing.
					if (MultiplayerDataManager.Instance.IsTowerTutorialFinished())
					{
						OpenPvPMenu();
					}
					else if (!PvpTutorial.IsShowing)
					{
						UIMessageBoxManager.Instance.ShowPvpTutorial();
					}
				}
			}
			else
			{
				// You must get at least %d GS to join next PvP game!
				UIMessageBoxManager.Instance.ShowMessageBox(string.Format( Localization.instance.Get("IDS_PVP_GS_REQUIREMENT"), td._pvpData._minGsLimit), string.Empty, MB_TYPE.MB_OK);
			}
		}
		else
		{
			UIPvpCGS.CheckPvpTournament();
			// if not has tournament data to check, we just mark the lock icon back.
			CheckPvPLockIcon();
		}
	}
	
	public static void OpenPvPMenu()
	{
		// Static so that other screens can call it; TownHome is closed only if it is open.
		if (UIManager.Instance.IsUIOpened("TownHome"))
		{
			UIManager.Instance.CloseUI("TownHome");
		}

		// An index of -1 sends the player to server select first; each target opens only if not
		// already open.
		if (MultiplayerDataManager.Instance.PhotonServerSelectIndex == -1)
		{
			if (!UIManager.Instance.IsUIOpened("PhotonServerSelect"))
			{
				UIManager.Instance.OpenUI("PhotonServerSelect");
			}
		}
		else
		{
			if (!UIManager.Instance.IsUIOpened("UIPvPEnter"))
			{
				UIManager.Instance.OpenUI("UIPvPEnter");
			}
		}
		KontagentManager.Instance.TrackNAV("ENTERED_PVP", "Button");
	}
	
	public void CheckPvPLockIcon()
	{
		// Locked unless a PvP tournament with data exists and the best GS meets its minimum; a
		// minimum of 500 with a GS of 500 unlocks.
		bool pvpLocked = true;	
		TournamentData td = TournamentManager.Instance.GetCurrentTournament(TournamentTypes.PvP);
		if (td != null && td._pvpData != null)
		{
			pvpLocked = PlayerInfoManager.Singleton.AccountProfile.GetCurrentGsMax() < td._pvpData._minGsLimit;
		}
			
		_pvpModeLockIcon.SetActive(pvpLocked);		
	}
	
	/** 
	 * Daily Bonus functions
	 */ 
	private void CheckDailyBonusState()
	{
		// The starter_daily_switch config chooses between StarterDailyBonusManager and the older
		// DailyBonusManager. The same test, starter active and switch above 0, repeats in the
		// methods below, and the cast requires a boxed int.
		int switchActive = (int)DataManager.Instance.CurGlobalConfig.getConfig ("starter_daily_switch");

		if (StarterDailyBonusManager.Instance.IsActive && switchActive > 0)
		{
			StarterDailyBonusManager.Instance.CheckBonusState(false);
		}	
		else
		{
			DailyBonusManager.instance.CheckBonusState(false);
		}	
	}
	
	private void CheckDailyBonusStateWithBlock()
	{
		// Same manager choice as CheckDailyBonusState, but it calls the WithBlock variants.
		int switchActive = (int)DataManager.Instance.CurGlobalConfig.getConfig ("starter_daily_switch");
		
		if (StarterDailyBonusManager.Instance.IsActive && switchActive > 0)
		{
			StarterDailyBonusManager.Instance.CheckBonusStateWithBlock(false);
		}	
		else
		{
			DailyBonusManager.instance.CheckBonusStateWithBlock(false);
		}			
	}
	
	void OnTapDailBonus()
	{
		// Forces a blocking check on the chosen manager, then finishes the starter tutorial step
		// and saves.
		int switchActive = (int)DataManager.Instance.CurGlobalConfig.getConfig ("starter_daily_switch");
		StarterDailyBonusManager dailyMgr = StarterDailyBonusManager.Instance;
		DailyBonusManager oldDailyMgr = DailyBonusManager.instance;
		
		if (dailyMgr.IsActive && switchActive > 0)
		{
			dailyMgr.ForceCheckBonusStateWithBlock(true);
		}	
		else
		{
			oldDailyMgr.ForceCheckBonusStateWithBlock(true);
		}
		
		// tutorial here
		TutorialTownManager.Instance.TryFinishTutorialTown(TutorialTownManager._town_starter_51);
		TutorialTownManager.Instance.SaveAfterCompleteTutorial();
	}
	
	public void OpenDailyBonusPanel()
	{
		// The starter panel opens only with at least 7 bonus entries; with fewer, nothing happens
		// and TownHome stays open. Otherwise the older "Daily Bonus" panel opens.
		int switchActive = (int)DataManager.Instance.CurGlobalConfig.getConfig ("starter_daily_switch");
		
		if (StarterDailyBonusManager.Instance.IsActive && switchActive > 0)
		{
			if (StarterDailyBonusManager.Instance.BonusDataBase.Count >= 7)
			{
				UIManager.Instance.CloseUI("TownHome");
				UIManager.Instance.OpenUI("StarterDailyBonus");				
			}
		}
		else
		{
			UIManager.Instance.CloseUI("TownHome");
			UIManager.Instance.OpenUI("Daily Bonus");
		}
	}
	
	public void RefreshDailyBonusTipUI()
	{
		// A starter bonus that is active and switched on but has an empty bonus database keeps the
		// tip hidden and returns early.
		int switchActive = (int)DataManager.Instance.CurGlobalConfig.getConfig ("starter_daily_switch");

		if (StarterDailyBonusManager.Instance.IsActive && 
			switchActive > 0 && 
			StarterDailyBonusManager.Instance.BonusDataBase.Count <= 0)
		{
			_dailyBonusTipObj.SetActive(false);	
			_dailyBonusRender = false;
			return;
		}
			
		_dailyBonusTipObj.SetActive(false);
		_dailyBonusRender = false;
		
		// The starter readiness test needs the switch on but not IsActive, and the older manager
		// is consulted only when the starter is not ready.
		if (StarterDailyBonusManager.Instance.IsBonusReady && switchActive > 0)
		{
			_dailyBonusTipObj.SetActive(true);
			_dailyBonusRender = true;
		}
		else if (DailyBonusManager.instance.isBonusReady)
		{
			_dailyBonusTipObj.SetActive(true);
			_dailyBonusRender = true;
		}
	}
	
	public void SetFriendTipIcon(bool active)
	{
		_friendTipIcon.SetActive(active);
	}
	
	/** 
	 * Tiered spender happy coins functions
	 */
	void OnTapTierSpenderUI()
	{
		// The panel opens only while the manager is active and the switch is on; otherwise a
		// message box appears whose OK re-runs InitTierSpenderHcHud.
		int switchActive = (int)DataManager.Instance.CurGlobalConfig.getConfig ("tiered_spender_hc_switch");
		
		if (TieredSpenderHcManager.Instance.IsActive && switchActive > 0)
		{
			UIManager.Instance.CloseUI("TownHome");
			UIManager.Instance.OpenUI("TierSpenderHc");
			
			// Kontagent
			KontagentManager.Instance.TrackNAV("ENTER_TIEREDSPENDER", TieredSpenderHcManager.Instance.CurCampaignId);
		}
		else
		{
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_TIER_SPENDER_HC_END"), string.Empty, MB_TYPE.MB_OK, OnTierSpenderEventEnd);
		}	
	}
	
	/// <summary>
	/// Any button other than OK leaves the HUD unchanged.
	/// </summary>
	void OnTierSpenderEventEnd(ID_BUTTON buttonID)
	{
		if (buttonID == ID_BUTTON.ID_OK)
		{
			InitTierSpenderHcHud();
		}
	}	
	
	public void RefreshTierSpenderHcUI()
	{
		// Unlike InitTierSpenderHcHud, this leaves the button as it is when the switch is on but
		// the manager is inactive; it only hides both objects when the switch is off.
		int switchActive = (int)DataManager.Instance.CurGlobalConfig.getConfig ("tiered_spender_hc_switch");

		if (switchActive <= 0)
		{
			_tierSpenderHcBtnObj.SetActive(false);
			_tierSpenderHcTipObj.SetActive(false);
			return;
		}
			
		_tierSpenderHcTipObj.SetActive(false);
		
		if (TieredSpenderHcManager.Instance.IsActive)
		{
			_tierSpenderHcBtnObj.SetActive(true);
			if (TieredSpenderHcManager.Instance.HasNewReward && switchActive > 0)
			{
				_tierSpenderHcTipObj.SetActive(true);
			}
		}
	}
	
	
	public void InitTierSpenderHcHud()
	{
		// Hides both objects first, then shows the button while the manager is active and the tip
		// while a new reward waits.
		_tierSpenderHcBtnObj.SetActive(false);
		_tierSpenderHcTipObj.SetActive(false);
			
		int switchActive = (int)DataManager.Instance.CurGlobalConfig.getConfig ("tiered_spender_hc_switch");
		
		if (switchActive <= 0)
		{
			return;
		}
		
		if (TieredSpenderHcManager.Instance.IsActive)
		{
			_tierSpenderHcBtnObj.SetActive(true);
			
			if (TieredSpenderHcManager.Instance.HasNewReward)
			{
				_tierSpenderHcTipObj.SetActive(true);
			}
		}
	}
	
	// first pay event
	public GameObject _firstPayTipObj;
	/// <summary>
	/// Rewritten by OnFirstPayEvtTimeLeftUpdate with the event timer's TimeLeft2 string.
	/// </summary>
	public UILabel _firstPayTimeLeft;
	
	void RegisterFirstPayEvent()
	{
		// Called from OnInitialize and paired with UnRegisterFirstPayEvent in OnDisable, so these
		// callbacks arrive only while the panel is enabled and initialized.
		FirstPayEventManager.Instance.RegisterEvent(FirstPayEventManager.FIRSTPAY_EVENTTYPE.ON_GET_STATE_DATA, OnGetFirsyPayEvtStateData);
		FirstPayEventManager.Instance.RegisterEvent(FirstPayEventManager.FIRSTPAY_EVENTTYPE.ON_EVENTEND, OnFirstPayEvtEnd);
		FirstPayEventManager.Instance.RegisterEvent(FirstPayEventManager.FIRSTPAY_EVENTTYPE.ON_EVENT_TIMELEFT_UPDATED, OnFirstPayEvtTimeLeftUpdate);
	}

	void UnRegisterFirstPayEvent()
	{
		// Must mirror the registration exactly, with the same types and handlers.
		FirstPayEventManager.Instance.UnRegisterEvent(FirstPayEventManager.FIRSTPAY_EVENTTYPE.ON_GET_STATE_DATA, OnGetFirsyPayEvtStateData);
		FirstPayEventManager.Instance.UnRegisterEvent(FirstPayEventManager.FIRSTPAY_EVENTTYPE.ON_EVENTEND, OnFirstPayEvtEnd);
		FirstPayEventManager.Instance.UnRegisterEvent(FirstPayEventManager.FIRSTPAY_EVENTTYPE.ON_EVENT_TIMELEFT_UPDATED, OnFirstPayEvtTimeLeftUpdate);
	}
	
	void CheckFirstPayEvtState()
	{
		// The tip shows while the event is active. It moves to the slot owned by first-pay (1) or
		// to the first free slot, and if every slot is owned by others it keeps its current
		// position.
		bool isEvtActive = FirstPayEventManager.Instance.CurrentEvent.IsActive;
		_firstPayTipObj.SetActive(isEvtActive);
		
		if (isEvtActive)
		{
			// Claiming the slot prevents the gacha tip from landing on the same position.
			EventTipPositon p = GetFreeTipPostion(1);
			if (p != null)
			{
				// Reset pos
				_firstPayTipObj.transform.localPosition = p._tipTf.localPosition;
				p.UseBy = 1;
			}			
		}
	}
	
	bool CheckFirstPayTipPopup()
	{
		// The popup shows once per event id. If the stored id is "a" and the current one is "b",
		// it saves "b" and opens the popup; the next call with "b" does nothing. An empty current
		// id never triggers it.
		bool isEvtActive = FirstPayEventManager.Instance.CurrentEvent.IsActive;
		bool ifShowFirstPayTip = false;
		
		if (isEvtActive && TutorialTownManager.Instance.IfAllTutorialHaveFinish())
		{
			// This key is kept separate from the gacha key, so both events track their own
			// last-shown id.
			string prefKey_EvtId = PlayerPrefs.GetString("CurFirstPayEvtId");
			string curEvtId = FirstPayEventManager.Instance.CurrentEvent._eventId;
			
			if (string.IsNullOrEmpty(curEvtId) == false && curEvtId != prefKey_EvtId)
			{
				PlayerPrefs.SetString("CurFirstPayEvtId", curEvtId);
				PlayerPrefs.Save();
				
				UIManager.Instance.OpenUI("FirstPayEvtTip");
				ifShowFirstPayTip = true;
			}
		}
		
		return ifShowFirstPayTip;
	}
	
	void OnGetFirsyPayEvtStateData()
	{
		CheckFirstPayEvtState();
	}
	
	void OnFirstPayEvtEnd()
	{
		_firstPayTipObj.SetActive(false);
	}
	
	void OnFirstPayEvtTimeLeftUpdate()
	{
		// Set from the manager's TimeLeft2 string on each time-left notification.
		string strTimeLeft = FirstPayEventManager.Instance.CurrentEvent._eventTimer.TimeLeft2;
		_firstPayTimeLeft.text = strTimeLeft;
	}
	
	// gacha
	public GameObject _gachaEvtTipObj;
	public UILabel _gachaEvtTimeLeft;
	
	void RegisterGachaNotificationEvent()
	{
		// Registered in OnInitialize and removed in OnDisable, so a config reply that arrives
		// while the panel is disabled does not open the gacha UI.
		GachaEventManager.Instance.RegisterEvent(GachaEventManager.GACHA_NOTIFICATION_TYPE.ON_EVENT_TIMELEFT_UPDATED, OnGachaEvtTimeLeftUpdate);
		GachaEventManager.Instance.RegisterEvent(GachaEventManager.GACHA_NOTIFICATION_TYPE.ON_EVENTEND, OnGachaEvtEnd);
		GachaEventManager.Instance.RegisterEvent(GachaEventManager.GACHA_NOTIFICATION_TYPE.ON_GET_CONFIG_DATA, OnGetGachaEvtConfigData);
		GachaEventManager.Instance.RegisterEvent(GachaEventManager.GACHA_NOTIFICATION_TYPE.ON_GET_STATE_DATA, OnGetGachaEvtStateData);
	}
	
	void UnRegisterGahcaNotificationEvent()
	{
		// Must mirror RegisterGachaNotificationEvent with the same types and handlers.
		GachaEventManager.Instance.UnRegisterEvent(GachaEventManager.GACHA_NOTIFICATION_TYPE.ON_EVENT_TIMELEFT_UPDATED, OnGachaEvtTimeLeftUpdate);
		GachaEventManager.Instance.UnRegisterEvent(GachaEventManager.GACHA_NOTIFICATION_TYPE.ON_EVENTEND, OnGachaEvtEnd);
		GachaEventManager.Instance.UnRegisterEvent(GachaEventManager.GACHA_NOTIFICATION_TYPE.ON_GET_CONFIG_DATA, OnGetGachaEvtConfigData);
		GachaEventManager.Instance.UnRegisterEvent(GachaEventManager.GACHA_NOTIFICATION_TYPE.ON_GET_STATE_DATA, OnGetGachaEvtStateData);
	}
	
	void OnGachaEvtTimeLeftUpdate()
	{
		// Same pattern as the first-pay timer, using the gacha event's TimeLeft2 string.
		string strTimeLeft = GachaEventManager.Instance.CurrentEvent._eventTimer.TimeLeft2;
		_gachaEvtTimeLeft.text = strTimeLeft;
	}
	
	void OnGachaEvtEnd()
	{
		_gachaEvtTipObj.SetActive(false);
	}
	
	void OnGetGachaEvtConfigData()
	{
		// The request source decides how the UI opens: menu bar (OnClickGacha) opens plain gacha,
		// popup sets _directlyGotoGlodGacha, and the tip (OnOpenEventGacha) or any other source
		// sets _directlyGotoEventGacha only if the event is still active. The UI opens in every
		// case.
		CheckGachaEvtState();
		
		// Popup does not enter event mode, Tip button enter event mode
		// We should only enter UIGacha after getting requested data (no matter it was ended or not)
		if (GachaEventManager.Instance.GetConfigDataSource != GachaEventManager.GACHA_REQUEST_SOURCE.TOWN_UI_MENU_BAR)
		{
			if (GachaEventManager.Instance.GetConfigDataSource == GachaEventManager.GACHA_REQUEST_SOURCE.TOWN_UI_POPUP)
				UIGacha._directlyGotoGlodGacha = true;
			else if (GachaEventManager.Instance.CurrentEvent.IsActive)
				UIGacha._directlyGotoEventGacha = true;
		}
		
		OpenGachaUI();
	}
	
	void OnGetGachaEvtStateData()
	{
		CheckGachaEvtState();
	}
	
	void OnOpenEventGacha()
	{
		// Send event to server for requesting event info
		GachaEventManager.Instance.GetConfigDataSource = GachaEventManager.GACHA_REQUEST_SOURCE.TOWN_UI_TIP;
		// Tags the request as coming from the tip so the config reply can send the player straight
		// to the event gacha.
		GachaEventManager.Instance.RequestEventConfig();
	}
	
	void CheckGachaEvtState()
	{
		// Same placement rule as the first-pay tip, with owner 2.
		bool isEvtActive = GachaEventManager.Instance.CurrentEvent.IsActive;
		_gachaEvtTipObj.SetActive(isEvtActive);
		
		if (isEvtActive)
		{
			EventTipPositon p = GetFreeTipPostion(2);
			if (p != null)
			{
				// Reset pos
				_gachaEvtTipObj.transform.localPosition = p._tipTf.localPosition;
				p.UseBy = 2;
			}			
		}
	}
		
	bool CheckGachaEventTipPopup()
	{
		// Once-per-event-id popup, as for first pay, but stored under its own PlayerPrefs key.
		bool isEvtActive = GachaEventManager.Instance.CurrentEvent.IsActive;
		bool ifShowGachaTip = false;
		
		if (isEvtActive && TutorialTownManager.Instance.IfAllTutorialHaveFinish())
		{
			string prefKey_EvtId = PlayerPrefs.GetString("CurGachaEvtId");
			string curEvtId = GachaEventManager.Instance.CurrentEvent._eventId;
			
			if (string.IsNullOrEmpty(curEvtId) == false && curEvtId != prefKey_EvtId)
			{
				PlayerPrefs.SetString("CurGachaEvtId", curEvtId);
				PlayerPrefs.Save();
				
				UIManager.Instance.OpenUI("GachaEvtTip");
				ifShowGachaTip = true;
			}
		}
		
		return ifShowGachaTip;
	}
	
	EventTipPositon GetFreeTipPostion(int useBy)
	{
		// First pass: a slot already owned by the same user, so repeated checks keep the same
		// position. With owners [1, 0, 0], asking for 1 returns slot 0 and asking for 2 returns
		// slot 1.
		EventTipPositon ret = null;
		foreach (EventTipPositon p in _tipPosList)
		{
			if (useBy == p.UseBy)
			{
				ret = p;
				break;
			}
		}
		
		if (ret == null)
		{
			// Second pass: the first free slot. Null results when none is free or the list is
			// empty.
			foreach (EventTipPositon p in _tipPosList)
			{
				if (p.UseBy == 0)
				{
					ret = p;
					break;
				}
			}
		}
		
		return ret;
	}
	
	void FreeAllTipPostion()
	{
		// Every slot becomes free, so the next OnInitialize assigns positions from scratch.
		foreach (EventTipPositon p in _tipPosList)
		{
			p.UseBy = 0;
		}
	}
}
