/*
 * Runs the post-battle summary screen. On initialize it sends a key-release command for each input
 * client, shows the shield for the current difficulty and any VP earned, and picks the normal or
 * endless boards; Start fills in the grade texture, completion time and per-rank standard times.
 * When an endless level reaches a new checkpoint, it builds the save-point rewards and swaps them
 * into the combat inventory while the cover flow is shown. Tapping to continue restores the saved
 * inventory and plays a one-second unlock animation. Horizontal gestures scroll the cover flow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBattleSummary : GestureProcessor
{
    public GameObject _rewardRoot;
    public GameObject _particleEffect;

    public UITexture _grade;
    public Texture[] _gradeTextures;
    public UILabel _completeTime;

    public UILabel[] _standardTime;
    public UILabel _vp;

    public GameObject[] shields;
    public GameObject boardNormalLevel;
    public GameObject boardEndlessLevel1;
    public GameObject boardEndlessLevel2;

    public GameObject savePointHint1;
    public GameObject savePointHint2;
    public GameObject textureLock;
    public UILabel labelCheckpoint;

    private NGUICoverFlow _coverFlow;
    private List<ItemInventory> _treasureBoxItemList;
    private List<ItemInventory> _savedBattleInventory;
    public UILabel labelItemName;
    private bool _isNewCheckpointReached;
    private GestureController _gestureController;

    #region NGUI
    // Use this for initialization
    void OnInitialize()
    {
        MessageController.Instance.Reset();

        // Without an input manager the method returns here, so the shields, VP label and boards
        // keep their current state.
        if (InputManager.Instance == null)
        {
            return;
        }

        List<EWObject> clients = InputManager.Instance.Clients;
        foreach (EWObject client in clients)
        {
            CommandManager.Instance.Send(EWCommand.CMD.INPUT_KEY_RELEASE, 0, EW_PARAM_TYPE.INT, client.ObjectID, EWCommand.STATE.RIGHTNOW, true);
        }

        // Assumes at least three shields; only the one matching the difficulty is active, e.g.
        // level 1 turns on shields[1] and turns off 0 and 2.
        for(int i = 0; i<3; i++)
        {
            if (i == LevelManager.Singleton.CurrentDifficultyLevel)
            {
                shields[i].SetActive(true);
            }
            else
            {
                shields[i].SetActive(false);
            }
        }

        int vp = TournamentManager.Instance.FinishLevelVp;
        // A VP of zero or less clears the label instead of showing a zero reward.
        if (vp > 0)
        {
            _vp.text = string.Format(Localization.instance.Get("IDS_GET_VP"), vp);
        }
        else
        {
            _vp.text = string.Empty;
        }

        // Cleared first so normal levels, and endless levels without a new checkpoint, take the
        // plain path in OnTapToContinue.
        _isNewCheckpointReached = false;

        if (EndlessLevel._isEndlessLevel)
        {
            boardNormalLevel.SetActive(false);

            _isNewCheckpointReached = BattleSummary.Instance.NewCheckpointReached;
                                    
            int character = PlayerInfoManager.Singleton.AccountProfile._curRole;

            if (_isNewCheckpointReached)
            {
                GameManager.Instance.ParseCommonReward(TowerManager.Instance.GetSavepointReward(), true, "savePoint");
                _treasureBoxItemList = GameManager.Instance.rewardItemList;
                // The current inventory reference must be saved before it is overwritten, because
                // TreasureBoxCallback puts it back.
                _savedBattleInventory = PlayerInfoManager.Singleton.CombatInventory._inventory;
                PlayerInfoManager.Singleton.CombatInventory._inventory = _treasureBoxItemList;

                savePointHint1.SetActive(true);
                savePointHint2.SetActive(false);
                _particleEffect.SetActive(true);
                _coverFlow = _rewardRoot.GetComponent<NGUICoverFlow>();
                // OnCoverChanged indexes _treasureBoxItemList, which has already been set above.
                _coverFlow._OnCoverChanged = this.OnCoverChanged;
                _coverFlow.Initialize();
            }
            // Board 1 with the delayed treasure-box tween is shown without a new checkpoint; board
            // 2 is shown with one.
            boardEndlessLevel1.SetActive(!_isNewCheckpointReached);
            if (!_isNewCheckpointReached)
            {
                StartCoroutine(ShowTreasureBox());
            }
            boardEndlessLevel2.SetActive(_isNewCheckpointReached);
        }
        else
        {
            boardNormalLevel.SetActive(true);
            boardEndlessLevel1.SetActive(false);
            boardEndlessLevel2.SetActive(false);
        }
    }

    void OnEnable()
    {
        // Reactivates the reward root, which TreasureBoxCallback hides.
        _rewardRoot.SetActive(true);
    }

    public override void ProcessGesture(Gesture.GestureData data, float delta)
    {
        // Steps are delta over 50, rounded: delta 120 gives 2.4, so 2; delta 20 gives 0, which is
        // still passed on. Left moves the flow forward, right moves it backward.
        int displacement = Mathf.RoundToInt(delta / 50);
        if (data.direction == Gesture.Directions.Left 
            || data.direction == Gesture.Directions.DownLeft 
            || data.direction == Gesture.Directions.UpLeft)
        {            
            if (_coverFlow != null)
            {
                _coverFlow.FlowCover(displacement);
            }
        }
        else if (data.direction == Gesture.Directions.Right
            || data.direction == Gesture.Directions.DownRight
            || data.direction == Gesture.Directions.UpRight)
        {
            if (_coverFlow != null)
            {
                _coverFlow.FlowCover(-displacement);
            }
        }        
    }

    public override bool ProcessGesture(Gesture.Directions direction, float delta)
    {
        // Steps are scaled by the controller's minimum amplitude: delta 30 with amplitude 100
        // rounds to 0 and the gesture is rejected.
        int displacement = Mathf.RoundToInt(delta / _gestureController._minimumAmplitude);
        if (displacement <= 0)
        {
            return false;
        }        
        if (direction == Gesture.Directions.Left
            || direction == Gesture.Directions.DownLeft
            || direction == Gesture.Directions.UpLeft)
        {            
            if (_coverFlow != null)
            {
                _coverFlow.FlowCover(displacement);
            }
            // Left- and right-family directions count as handled even when there is no cover flow.
            return true;
        }
        else if (direction == Gesture.Directions.Right
            || direction == Gesture.Directions.DownRight
            || direction == Gesture.Directions.UpRight)
        {            
            if (_coverFlow != null)
            {
                _coverFlow.FlowCover(-displacement);
            }
            return true;
        }
        return false;
    }

    void Start()
    {
        _gestureController = GetComponent<GestureController>();

        UIManager.Instance.CloseUI("HomeUI");

        SoundManager.Instance.PlaySoundEffect("victory");

        LEVEL_RANK rank = BattleSummary.Instance.LevelRank;
        // The rank value indexes the texture array, so the textures must be in LEVEL_RANK order.
        _grade.mainTexture = _gradeTextures[(int)rank];

        _completeTime.text = UIUtils.GetBattleTimerString(BattleSummary.Instance.TimeConsumed);

        for (int i = 0; i < _standardTime.Length; i++)
        {
            // Label i receives the score time for rank i in place of its "time" placeholder.
            _standardTime[i].text = _standardTime[i].text.Replace("time", BattleSummary.Instance.ScoreTime((LEVEL_RANK)i));
        }
    }


    public void OnTapToContinue()
    {
        // With a new checkpoint the tap runs the reward and unlock sequence and leaves this screen
        // open.
        if (_isNewCheckpointReached)
        {
            int checkpoint = EndlessLevel.CurWaveIndex / TowerManager.Instance.GetCheckPointInterval(EndlessLevel._towerId);
            TreasureBoxCallback();
        }
        else
        {
            // Otherwise this screen is swapped for the rewards UI. Endless levels also check
            // whether the wave reached unlocks a tower, which is filled in through the ref
            // argument.
            UIManager.Instance.CloseUI("BattleSummary");
            UIManager.Instance.OpenUI("BattleRewardsUI", null);

            if (EndlessLevel._isEndlessLevel)
            {
                int newUnlockedTower = -1;
                if (TowerManager.Instance.IsAnyNewTowerUnlockByTowerWave(EndlessLevel._towerId, EndlessLevel.CurWaveIndex, ref newUnlockedTower))
                {
                    string towerIdString = "tower_" + newUnlockedTower.ToString();
                    KontagentManager.Instance.TrackTower("TOWER_UNLOCKED", towerIdString, null, 0, 0);
                    TowerManager.Instance.SetTowerUnlockTipShowed(newUnlockedTower);
                    UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_SURVIVE_UNLOCK_NEW_TOWER_DESC1"), Localization.instance.Get("IDS_CONGRATULATION"), MB_TYPE.MB_OK, null, true);                    
                }
            }            
        }        
    }

    private void TreasureBoxCallback()
    {
        // Puts back the inventory saved in OnInitialize and unhooks the handler before the cover
        // flow is cleared.
        PlayerInfoManager.Singleton.CombatInventory._inventory = _savedBattleInventory;
        _coverFlow._OnCoverChanged -= this.OnCoverChanged;
        _coverFlow.Clear();
        _coverFlow.gameObject.SetActive(false);
        _rewardRoot.SetActive(false);
        _particleEffect.SetActive(false);
        savePointHint1.SetActive(false);
        savePointHint2.SetActive(true);
        textureLock.SetActive(true);
        // The checkpoint container stays hidden behind the lock until the animation reveals it
        // with the current wave index.
        labelCheckpoint.gameObject.transform.parent.gameObject.SetActive(false);
        labelCheckpoint.text = EndlessLevel.CurWaveIndex.ToString();
        StartCoroutine(ShowUnlockSavePointAnimation());
    }

    private IEnumerator ShowUnlockSavePointAnimation()
    {
        // After one second the lock is hidden and the checkpoint shown. Clearing the flag sends
        // the next tap down the normal path.
        yield return new WaitForSeconds(1f);
        textureLock.SetActive(false);
        labelCheckpoint.gameObject.transform.parent.gameObject.SetActive(true);
        _isNewCheckpointReached = false;
    }

    private IEnumerator ShowTreasureBox()
    {
        // Expects a TweenScale under board 1. It is paused, then after 1.5 seconds it is reset and
        // re-enabled so it plays from the start.
        TweenScale scale = boardEndlessLevel1.GetComponentInChildren<TweenScale>();
        scale.enabled = false;
        yield return new WaitForSeconds(1.5f);
        scale.Reset();
        scale.enabled = true;
    }

    private void OnCoverChanged(int index)
    {
        // Out-of-range indices are ignored. Otherwise the label shows the localized name followed
        // by " x " and the amount, coloured by rarity.
        if (index >= 0 && index < _treasureBoxItemList.Count)
        {
            ItemData item = _treasureBoxItemList[index].ItemData;
            labelItemName.text = Localization.instance.Get(item._nameIds) + " x " + _treasureBoxItemList[index]._amount;
            labelItemName.color = UIGlobalSettings.Instance.GetColorByEnum(_treasureBoxItemList[index].DisplayRareLevel);
        }   
    }
    #endregion

    void OnDisable()
    {
        // The cover flow is only set on the checkpoint path, so it may be null here.
        if (_coverFlow != null)
        {
            _coverFlow.Clear();
        }
        _particleEffect.SetActive(false);
    }
}
