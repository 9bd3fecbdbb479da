/*
 * Shows the PvP battle summary after a match, on top of UIPvpCGS. OnInitialize pauses sound and
 * disables buttons, hooks OnBack to the base-info failure and Photon cancel events, and reads the
 * grade, stars and group size before the base class fetches new PvP data. It then fills the player
 * cards and the winner model. When new PvP data arrives, a lambda compares the before and after
 * values and plays either the upward or downward prompt animation. That animation waits until two
 * seconds after initialization, and only then enables the buttons that allow leaving the level or
 * fighting again. Player cards call OnShowPlayer with a match index into a copy of the match
 * profiles taken at initialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
#pragma warning disable 618

public class UIPvPBattleSummary : UIPvpCGS
{
	public UISummaryPlayerCard _playerCard;
	
	public UISummaryPlayerCard[] _otherPlayerCards;
	
	public UILabel _winnerName;
	
	public UILabel _winnerGuildName;
	
	public GameObject _winnerLabel;
	
	public GameObject _drawLabel;

	public UILabel _moreFightCount;

	public GameObject _playerInfo;

	public GameObject _closeObj;

	/// <summary>
	/// Each label holds one line from GetPlayerInformationForPVP. Labels beyond the list's length
	/// are blanked.
	/// </summary>
	public UILabel[] _attList = new UILabel[15];
	
	private GameObject _findingMatchMessagBox;
	
	public UIPVPPromptAnimation _animation;
	
	public UIPVPPromptAnimation _animation_down;
	
	public string _sfxForWin;
	
	public string _sfxForLose;
	
	public float _promptAnimDelay;

	public UILabel _winInfo;

	public UILabel _drawInfo;

	public UILabel _loseInfo;
	
	/// <summary>
	/// Time.timeSinceLevelLoad at initialization, the reference point for the prompt animation's
	/// two-second wait.
	/// </summary>
	private float _startTime;

	/// <summary>
	/// A copy made at initialization, so card indexes still resolve if the manager's list changes
	/// later.
	/// </summary>
	private List<MatchPlayerProfile> _curMatchPlayerProfile = new List<MatchPlayerProfile>();

	public void InitButtonMessage()
	{
		_closeObj.GetComponent<UIButtonMessage>().functionName = "OnPressColse";
		_closeObj.GetComponent<UIButtonMessage>().target = gameObject;

		_playerInfo.SetActive(false);
	}

	public void OnPressColse()
	{
		_playerInfo.SetActive(false);
	}
	public void OnShowPlayer(int index)
	{
		// The index is the match player index that PVPSummaryBattle gave the card through
		// SetMatchPlayerIndex.
		EWPlayerInfo curPlayer = 
			_curMatchPlayerProfile [index]._playerInfo;
		ShowPlayerInfo (curPlayer);
	}
	public void ShowPlayerInfo(EWPlayerInfo playerInfo) 
	{
		_playerInfo.SetActive (true);
		List<string> list = EWPlayerInfo.GetPlayerInformationForPVP(playerInfo);
		for (int i = 0; i < _attList.Length; i++) 
		{
			if(i < list.Count)
			{
				_attList[i].text = list[i];
			}
			else
			{
				_attList[i].text = string.Empty;
			}
		}
	}
	
	private void Update()
	{
        base.Update();

        if (NeedCloseMenu)
        {
            NeedCloseMenu = false;
            DoClose();
        }
	}
	
    void OnInitialize()
	{
		UIManager.Instance.CloseUI("UIGamePaused");
		SoundManager.Instance.Pause();
		// Buttons stay disabled until ShowPromptAnimation finishes.
		_buttonEnabled = false;
		_startTime = Time.timeSinceLevelLoad;
        _onCheckBaseInfoFailed += OnBack;
        PhotonManager.Instance._onCancelConnectPhoton += OnBack;
        base.OnInitialize();

        // Read before base.OnInitialize's data arrives, so the lambda below can compare these
        // values with the new ones.
        int gradeBeforeBattle = MultiplayerDataManager.Instance.GroupLv;
        int stars = MultiplayerDataManager.Instance.GroupValue;
        int max = MultiplayerDataManager.Instance.GroupSize;
        
		InitButtonMessage ();
		PVPSummaryBattle ();
        // destroy trigger
        if (TriggerManager.Singleton != null)
        {
            Destroy(TriggerManager.Singleton);
        }

        // Assigned with = rather than +=, so this lambda replaces any handler already on the
        // callback.
        _onGetPvpData = () => 
        {
            int newGradeAfterBattle = MultiplayerDataManager.Instance.GroupLv;
            int newStarsAfterBattle = MultiplayerDataManager.Instance.GroupValue;
            
            // A lower GroupLv after the battle counts as moving up. For example, grade 5 with 2
            // stars becoming grade 5 with 3 stars, or grade 4, picks the upward animation. Equal
            // grade with the same stars picks the downward one.
            if (gradeBeforeBattle > newGradeAfterBattle || (gradeBeforeBattle == newGradeAfterBattle && stars < newStarsAfterBattle))
            {
                // Stars are passed plus one, matching the plus one added to the new star value in
                // ShowPromptAnimation.
                StartCoroutine(ShowPromptAnimation(_animation, gradeBeforeBattle, stars + 1, max));
            }
            else
            {
                StartCoroutine(ShowPromptAnimation(_animation_down, gradeBeforeBattle, stars + 1, max));
            }

        };

        StartCoroutine(DelayShowReward());

	    _curMatchPlayerProfile.Clear();
	    _curMatchPlayerProfile.AddRange(MatchPlayerManager.Instance._playersProfile);


        LevelManager.Singleton.ClearBattleCounter();

        if (BackKeyManager.Instance)
        {
            BackKeyManager.Instance.Push(this, gameObject, OnBack,
                System.Reflection.MethodBase.GetCurrentMethod().Name, 
                new System.Diagnostics.StackFrame(0, true).GetFileLineNumber());
        }
    }
	
	private IEnumerator ShowPromptAnimation(UIPVPPromptAnimation anim, int oldGrade, int oldStar, int oldSize)
	{
        _buttonEnabled = false;
		// Play a bit later, after the ui pans in.	
	    while (Time.timeSinceLevelLoad - _startTime < 2)
	    {
	        yield return null;
	    }
	
		anim.PlayAnimation (oldGrade, oldStar, oldSize, MultiplayerDataManager.Instance.GroupLv, MultiplayerDataManager.Instance.GroupValue + 1, MultiplayerDataManager.Instance.GroupSize);

        _buttonEnabled = true;
	}

    private IEnumerator DelayShowReward()
    {
        // Entries whose item id is "money" are skipped. Each other entry in rewardItemList is
        // queued on the reward hint, if one exists.
        yield return new WaitForSeconds(1.5f);

        if (UIRewardHint.Instance != null)
        {
            foreach (ItemInventory ii in GameManager.Instance.rewardItemList)
            {
                if (ii._itemDataId != "money")
                {
                    UIRewardHint.Instance.EnqueueDisplayItem(ii._itemDataId, ii._amount);
                }
            }
        }
    }
    
    void OnDisable()
	{
        base.OnDisable();

        if (PhotonManager.Instance != null)
        {
            PhotonManager.Instance._onCancelConnectPhoton -= OnBack;
        }
        _onCheckBaseInfoFailed -= OnBack;

		// Turns UI rendering back on after SetupWinnerModel switched it off.
		UIRenderer.SetEnable (true);
	}
    
    void OnDestroy()
    {
        base.OnDestroy();
        _onCheckBaseInfoFailed -= OnBack;
        if (PhotonManager.Instance != null)
        {
            PhotonManager.Instance._onCancelConnectPhoton -= OnBack;
        }
    }
    
    private void DoClose()
	{
        OnClose();

        LevelManager.Singleton.ExitLevel();		
	}
	
	private void OnBack()
	{
        // The level is only exited once buttons are enabled, and only then is the back-key entry
        // popped.
        if (_buttonEnabled)
		{
			DoClose();
        }

        if (_buttonEnabled && BackKeyManager.Instance)
        {
            BackKeyManager.Instance.Pop();
        }
	}
	
	private void OnMoreFight()
	{
        // Ignored until buttons are enabled, and refused when the tournament check fails or the
        // inventory is full.
        if (!_buttonEnabled || !CheckPvpTournament())
			return;

		if (PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.IsInventoryFull())
		{
			string title = Localization.instance.Get("IDS_INVENTORY_FULL_TITLE");
			string content = Localization.instance.Get("IDS_INVENTORY_FULL_TIP");
			UIMessageBoxManager.Instance.ShowMessageBox(content, title, MB_TYPE.MB_OK, null);
			return;
		}
		
		// Level caches are cleared before a new match is requested.
		LevelManager.Singleton.CleanAllCache();

		OnMatch ();
    }

    private void OnPlayAgain()
    {
    }

	public void PVPSummaryBattle()
	{
        int otherPlayerIndex = 0;
	    // The winner defaults to the local player. A player whose result is "win" replaces it, and
	    // if more than one has that result, the last one in index order is kept.
	    EWPlayerInfo winPlayer = MatchPlayerManager.Instance.GetMatchPlayerProfile(MatchPlayerManager.Instance.GetPlayerIndex())._playerInfo;
	    bool isDraw = true;
		for (int i = 0; i < MatchPlayerManager.Instance.GetPlayerCount(); ++i)
		{
		    EWPlayerInfo curPlayerInfo = MatchPlayerManager.Instance.GetMatchPlayerProfile(i)._playerInfo;

			// PlayerResult is indexed in step with the match player index i.
			PvPPlayerSummaryData playerSummaryData = PvPBattleSummary.Instance.PlayerResult[i];

            LevelManager.Singleton.DeactiveHero(playerSummaryData._playerIndex);

			if(i == MatchPlayerManager.Instance.GetPlayerIndex())
            {
				_playerCard.Setup(curPlayerInfo._class, curPlayerInfo.Nickname, playerSummaryData, MultiplayerDataManager.Instance.PlayerIndicatorColors[i]);
				_playerCard.SetMatchPlayerIndex(this, i);

                // The win sound plays only on "win". Lose and draw both play the lose sound, and
                // any result other than "win" or "lose" shows the draw text.
                if (playerSummaryData._result == "win")
                {
                    SoundManager.Instance.PlaySoundEffect(_sfxForWin);
                    _winInfo.gameObject.SetActive(true);
                }
                else
                {
                    SoundManager.Instance.PlaySoundEffect(_sfxForLose);
                    if (playerSummaryData._result == "lose")
                    {
                        _loseInfo.gameObject.SetActive(true);
                    }
                    else
                    {
                        _drawInfo.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                // Players beyond the number of opponent card slots are not shown, but are still
                // checked for a win.
                if (otherPlayerIndex < _otherPlayerCards.Length)
                {
					_otherPlayerCards[otherPlayerIndex].Setup(curPlayerInfo._class, curPlayerInfo.Nickname, playerSummaryData, MultiplayerDataManager.Instance.PlayerIndicatorColors[i]);
					_otherPlayerCards[otherPlayerIndex].SetMatchPlayerIndex(this, i);
					otherPlayerIndex++;
                }
            }

			if(playerSummaryData._result == "win")
			{
			    winPlayer = curPlayerInfo;
                isDraw = false;
			}
        }
        
		TournamentData tournament = MultiplayerDataManager.Instance.CurPvpTournament;
		// The fight-again cost is the current PvP tournament's energy cost.
		_moreFightCount.text = tournament._pvpData._energyCost.ToString();
        
        SetupWinnerModel(winPlayer, isDraw);
	}
	
	private void SetupWinnerModel(EWPlayerInfo epi, bool isDraw)
	{
		// The 3D winner model is built only when the summary scene exists. The winner name and
		// guild labels are filled either way.
		if (PVPLevelLightInfo.s_PVPSummaryScene != null)
		{
			UIRenderer.SetEnable(false);
			PVPLevelLightInfo.s_PVPSummaryScene.SetActive(true);

			// Indexed by the winner's _class, so only class values 0 to 2 have an asset here.
			string[] heroAssetNames = new[] { "mage_selection", "warrior_selection", "monk_selection" };
			
			GameObject hero = CharacterAssembler.Singleton.AssembleCharacterWithoutAI(heroAssetNames[epi._class]);
			hero.transform.parent = PVPLevelLightInfo.s_PVPHeroPos;
			hero.transform.localPosition = Vector3.zero;
			hero.transform.localRotation = Quaternion.identity;
			hero.transform.localScale = Vector3.one;
			hero.GetComponent<AvatarController>().Init(string.Empty, string.Empty, epi._class);
			
			List<GameObject> otherEquipmentInstanceList = new List<GameObject>();
			// Equipment objects are created from the winner's ids only so their equipment
			// components can be collected. Each temporary object is destroyed after its components
			// are gathered.
			PlayerProfile.GetOtherEquipmentInstanceWithIds(otherEquipmentInstanceList, epi._equipIds, epi._class);
			List<EWEquipmentsBase> heroEquipments = new List<EWEquipmentsBase>();
			foreach (GameObject equipmentObj in otherEquipmentInstanceList)
			{
				EWEquipmentsBase[] equipmentInstance = equipmentObj.GetComponentsInChildren<EWEquipmentsBase>();
				heroEquipments.AddRange(equipmentInstance);
				Destroy(equipmentObj);
			}
			
			AvatarController avatarController = hero.GetComponent<AvatarController>();
			foreach (EWEquipmentsBase equipment in heroEquipments)
			{
				EquipmentAssembler.Singleton.Assemble(equipment, avatarController);
			}
		}
		_winnerName.text = epi.Nickname;
		_winnerGuildName.text = epi._guildName;
		_winnerLabel.SetActive(!isDraw);
		_drawLabel.SetActive(isDraw);
	}
}
