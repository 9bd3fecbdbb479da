/*
 * Runs the character-select scene: a single-role stage showing the chosen role in the player's own
 * gear, and a three-slot turning platform that shows every role in the login gear set. Update
 * watches GluonManager for a posted role and hands it to ShowRoleByID, which caches the account
 * profiles and picks a stage. Next and previous start a timed platform turn that Update animates,
 * and StartGame starts a countdown that Update turns into one EnterGame call. Unlocking the mage
 * and fetching its price go through queued server requests whose replies update currency, config
 * and the lock display.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Plugins;
using zenmetor.Telbeto;
using Zenmetor.Utils;
using Zenmetor.AssetBundles;



public class CharacterSelector : MonoBehaviour
{
    /// <summary>
    /// Nested logger singleton whose output is tagged with the name set in its constructor.
    /// </summary>
    private class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("RoleSelector");
        }
    }

    /// <summary>
    /// Roots of the two views: stage_1 shows one role up close and stage_3 the turning platform;
    /// Awake hides both until a role is posted.
    /// </summary>
    public GameObject stage_1;
    public GameObject stage_3;

    /// <summary>
    /// Each axis holds children named Dummy001 to Dummy003, one per role index, and the models are
    /// parented to them.
    /// </summary>
    public Transform stage_1_axis;
    public Transform stage_3_axis;
    /// <summary>
    /// Group that sinks and rises while the platform turns; Awake captures its resting local
    /// position.
    /// </summary>
    public Transform stage_3_monsters;
    /// <summary>
    /// Character labels for roles 0, 1 and 2; InitDefaultRoles and ShowCurrent index it by role, so
    /// it needs at least three entries.
    /// </summary>
    public string[] defaultRoleLabels;

    public UILabel stage1RoleName;
    public UILabel stage1RoleLevel;
    public UILabel stage1DifficultyLevel;
    public UILabel stage3NickName;
    public UILabel stage3RoleName;
    public UILabel stage3RoleLevel;
    public UILabel stage3RoleNameTitle;
    public UILabel stage3RoleIntro;
    public UILabel stage3DifficultyLevel;
    public UIButton buttonStart1;
    public UIButton buttonStart3;
    public UIImageButton buttonMoreRoles;
    public GameObject mageLock;
    public GameObject mageUnlockBtn;
    public GameObject mageUnlockPayBtn;
    public UILabel _mageTips;
    public UILabel mageUnlockPrice;

    public GameObject _UIButtonFacebookLogin;
    public GameObject _UIButtonFacebookLogout;


    public UILabel _hcCount;

    // rotation
    private float _duration = 0.7f;
    /// <summary>
    /// Vertical offset of the monster group at the bottom of its dip.
    /// </summary>
    private const float k_monster_distanceY = -2.5f;
    /// <summary>
    /// These are fractions of turn progress, not seconds: the group sinks over the first 30 percent
    /// of a turn and rises over the last 40 percent.
    /// </summary>
    private float k_monster_down_time = 0.3f;
    private float k_monster_up_time = 0.4f;

    /// <summary>
    /// Start and end yaw of the current platform turn; Update interpolates between them over
    /// _duration seconds.
    /// </summary>
    private float _startAngle;
    private float _endAngle;
    private float _previousAngle;
    /// <summary>
    /// _time is shared: it counts up during a platform turn and down during the start-game delay,
    /// and StartRotate and StartGame each reset it.
    /// </summary>
    private float _time = 0;
    private bool _isPlatformRotating = false;

    // animation
    private const float k_animation_duration = 1.7f;

    /// <summary>
    /// Set in Awake, so Instance is null before the first Awake and refers to the most recent one
    /// afterwards.
    /// </summary>
    private static CharacterSelector _instance;
    public static CharacterSelector Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Account profiles cached by ShowRoleByID; UpdateRoleInfo and EnterGame read it, so
    /// ShowRoleByID has to run first.
    /// </summary>
    private PlayerProfile[] _roles;
    /// <summary>
    /// Platform models and their animators, indexed by role 0 to 2 and filled by InitDefaultRoles;
    /// UpdateRoleInfo enables the shown role's animator, and next or previous disables the one
    /// being left.
    /// </summary>
    private GameObject[] _defaultRoles = new GameObject[3];
    /// <summary>
    /// Model assembled by ShowCurrent for the single-role stage.
    /// </summary>
    private GameObject _lastRole;
    private LoginCharAnimation[] _roleAnimators = new LoginCharAnimation[3];

    private Vector3 _monsterDefaultPos = Vector3.zero;

    /// <summary>
    /// Index of the role being shown, 0 to 2, used to index every per-role array here.
    /// </summary>
    private int _selectedRoleID = 0;
    /// <summary>
    /// _isEnteringGame blocks input during the startup countdown; _isEnteringLevel, set in
    /// EnterGame, stops Update entirely so EnterGame runs only once.
    /// </summary>
    private bool _isEnteringGame = false;
    private bool _isEnteringLevel = false;

    /// <summary>
    /// Per-role sound names in role-index order, played when a role comes to rest on the platform.
    /// </summary>
    private string[] k_sfx_selected = new string[]
    {
        "mage_selection_show_start",
        "warrior_selection_show",
        "monk_selection_show",
    };

    /// <summary>
    /// Per-role sounds played when StartGame begins the startup animation.
    /// </summary>
    private string[] k_sfx_start_game = new string[]
    {
        "mage_selection_start",
        "warrior_selection_start",
        "monk_selection_start"
    };

    /// <summary>
    /// Set after a mage purchase; Update clears it and redraws the hard-currency label on its next
    /// frame.
    /// </summary>
    public static bool _refreshHcAndSc = false;

    /// <summary>
    /// Localization keys for each role's introduction text, in role-index order.
    /// </summary>
    private static string[] Role_Introduction_Keys = new string[]
    {
        "IDS_CLASS_INTRODUCTION_MAGE",
        "IDS_CLASS_INTRODUCTION_WARRIOR",
        "IDS_CLASS_INTRODUCTION_MONK",
    };

    /// <summary>
    /// Hides both stages and records the monster group's rest position before any turn can move it.
    /// </summary>
    protected void Awake()
    {
        _instance = this;
        stage_1.gameObject.SetActive(false);
        stage_3.gameObject.SetActive(false);
        _monsterDefaultPos = stage_3_monsters.localPosition;
        stage3NickName.text = Localization.instance.Get("IDS_TEXT_PLEASE_CHOOSE");

        _refreshHcAndSc = false;
        mageUnlockBtn.SetActive(false);
    }



    /// <summary>
    /// Seconds between a role's selection sound and the call to PlayMageFireballEffect.
    /// </summary>
    public float mageFireballSoundDelay = 0.5f;

    /// <summary>
    /// Builds the platform models and fills the mage tip with the localized name of the level that
    /// unlocks the mage, read from global config.
    /// </summary>
    protected void Start()
    {
        InitDefaultRoles();
        PluginManager.Instance.InitPlayHaven();
        PluginManager.Instance.ShowPlayHaven_LaunchGame(true);

        string MageUnlockLevel = (string)DataManager.Instance.CurGlobalConfig.getConfig("unclock_mage_battle_level_IDS");
        _unlockLevelName = Localization.instance.Get(MageUnlockLevel);
        _mageTips.text = string.Format(Localization.instance.Get("IDS_UNLOCK_MAGE_BANNER"), _unlockLevelName);
        stage3NickName.text = Localization.instance.Get("IDS_TEXT_PLEASE_CHOOSE");
        string nickName = Gluon.Instance.playerInfo.nickName;

        // The saved nickname replaces the prompt only when it is non-empty and at most 12
        // characters; a longer name leaves the prompt in place.
        if (!string.IsNullOrEmpty(nickName))
        {
            if (nickName.Length <= 12)
            {
                stage3NickName.text = nickName;
            }
        }
    }

    /// <summary>
    /// Assembles one model per role and parents it to Dummy00N under the platform axis, where N is
    /// the index plus one, so role 0 goes to Dummy001. The zeroed local position and rotation make
    /// each model stand exactly on its slot.
    /// </summary>
    private void InitDefaultRoles()
    {
        for (int i = 0; i < 3; ++i)
        {
            GameObject roleModel = CharacterAssembler.Singleton.AssembleCharacterWithoutAI(defaultRoleLabels[i]);
            roleModel.transform.parent = stage_3_axis.FindChild("Dummy00"+(i+1).ToString());
            roleModel.transform.localPosition = Vector3.zero;
            roleModel.transform.localRotation = Quaternion.identity;
            AvatarController avatar = roleModel.GetComponent<AvatarController>();
            avatar.Init(String.Empty, String.Empty, i);
            _defaultRoles[i] = roleModel;
            _roleAnimators[i] = roleModel.GetComponent<LoginCharAnimation>();
        }
    }

    /// <summary>
    /// Per-frame driver for the countdown, the platform turn, posted role selections, the Facebook
    /// buttons and the currency refresh flag.
    /// </summary>
    protected void Update()
    {
        // Once EnterGame has run, nothing below runs again, which also keeps the now negative
        // _time from calling EnterGame on every frame.
        if (_isEnteringLevel)
        {
            return;
        }

        // The startup countdown takes priority over a turn; StartGame set _time to 1.7 seconds.
        if (_isEnteringGame)
        {
            _time -= Time.deltaTime;
            if (_time < 0)
            {
                EnterGame();
            }
        }
        else if (_isPlatformRotating)
        {
            // Example: 0.35 s into a 0.7 s turn gives percent 0.5, halfway between the angles.
            // LerpAngle clamps the fraction and takes the shortest way round, so crossing 360
            // degrees does not spin the platform back.
            _time += Time.deltaTime;
            float percent = _time / _duration;
            float angle = Mathf.LerpAngle(_startAngle, _endAngle, percent);
            Vector3 angles = stage_3_axis.localEulerAngles;
            angles.y = angle;
            stage_3_axis.localEulerAngles = angles;
            // Clearing the flag keeps this end-of-turn work (labels, selection sound, delayed
            // fireball call) to a single frame.
            if (percent >= 1f)
            {
                _isPlatformRotating = false;
                UpdateRoleInfo();

                SoundManager.Instance.StopSoundEffect("mage_selection_show_loop");
                SoundManager.Instance.PlaySoundEffect(k_sfx_selected[_selectedRoleID]);
                Invoke("PlayMageFireballEffect", mageFireballSoundDelay);
            }
            else
            {
                // Monster dip: percent 0.15 gives 0.15/0.3*-2.5 = -1.25, anything from 0.3 to 0.6
                // gives the full -2.5, and percent 0.8 gives 0.2/0.4*-2.5 = -1.25 on the way back
                // up.
                Vector3 offset = Vector3.zero;
                if (percent < k_monster_down_time)
                {
                    offset.y = percent / k_monster_down_time * k_monster_distanceY;
                }
                else if (percent > 1 - k_monster_up_time)
                {
                    offset.y = (1 - percent) / k_monster_up_time * k_monster_distanceY;
                }
                else
                {
                    offset.y = k_monster_distanceY;
                }

                stage_3_monsters.localPosition = _monsterDefaultPos + offset;
            }
        }

        // GluonManager posts a role here and it is reset to NotAvailable right after, so each post
        // is handled once; a negative value opens the platform, any other shows that role on stage
        // 1.
        if (GluonManager.Instance.SelectedRole != EnumRole.NotAvailable)
        {
            ShowRoleByID((int)GluonManager.Instance.SelectedRole);
            GluonManager.Instance.SelectedRole = EnumRole.NotAvailable;
            int curHardCurrency = PlayerInfoManager.Singleton.AccountProfile.HardCurrency;
            _hcCount.text = curHardCurrency.ToString();
            IAPManager.Instance.StartWaitingForNickNameAndPlayerId();
            RequestUnlockMagePrice();
        }

        // The login and logout buttons are re-synced on every frame, so they follow login state
        // changes made elsewhere.
        if (Gluon.Instance.IsLoggedInToFacebook())
        {
            _UIButtonFacebookLogin.SetActive(false);
            _UIButtonFacebookLogout.SetActive(true);
        }
        else
        {
            _UIButtonFacebookLogin.SetActive(true);
            _UIButtonFacebookLogout.SetActive(false);
        }
        if (_refreshHcAndSc)
        {
            _refreshHcAndSc = false;
            int curHardCurrency = PlayerInfoManager.Singleton.AccountProfile.HardCurrency;
            _hcCount.text = curHardCurrency.ToString();
        }
    }

    /// <summary>
    /// Switches to the platform view, dresses all three models in the login gear set and plays the
    /// selected role's sound. The fireball call is scheduled by name, so renaming
    /// PlayMageFireballEffect breaks it.
    /// </summary>
    private void ShowSelection()
    {
        LiveOpsWebViewNative.DeactivateUI();
        stage_1.SetActive(false);
        stage_3.SetActive(true);
        UIManager.Instance.CloseUI("GameStart");
        UIManager.Instance.OpenUI("CharacterSelection", null);
        for (int i = 0; i < 3; ++i)
        {
            UpdateEquipments(_defaultRoles[i], i, true);
        }
        UpdateRoleInfo();
        if (AppLoading.Instance != null)
        {
            AppLoading.Instance.FinishLoading();
        }
        BeginBackgroundDownloadBundles();
        EnergyManager.Instance.UpdateEnergyStorage();
        // Stopping the loop first keeps an earlier mage loop from overlapping the new sound.
        SoundManager.Instance.StopSoundEffect("mage_selection_show_loop");
        SoundManager.Instance.PlaySoundEffect(k_sfx_selected[_selectedRoleID]);
        Invoke("PlayMageFireballEffect", mageFireballSoundDelay);
    }

    /// <summary>
    /// Turns the platform +120 degrees for role 2 and -120 for role 0, leaves it as it is for role
    /// 1, then opens the platform view.
    /// </summary>
    private void ShowCurrentRoleInSelection()
    {
        if (_selectedRoleID > 1 )
        {
            stage_3_axis.RotateAround(stage_3_axis.position, Vector3.up, 120);
        }
        else if (_selectedRoleID < 1 )
        {
            stage_3_axis.RotateAround(stage_3_axis.position, Vector3.up, -120);
        }
        ShowSelection();
    }

    /// <summary>
    /// Builds a fresh model of the selected role in the player's own equipment and places it on
    /// Dummy00N under the single-role axis, then swaps stage 3 out for stage 1.
    /// </summary>
    public void ShowCurrent()
    {
        UIManager.Instance.CloseUI("CharacterSelection");
        UIManager.Instance.OpenUI("GameStart", null);
        _lastRole = CharacterAssembler.Singleton.AssembleCharacterWithoutAI(defaultRoleLabels[_selectedRoleID]);
        AvatarController avatar = _lastRole.GetComponent<AvatarController>();
        avatar.Init(String.Empty, String.Empty, _selectedRoleID);
        UpdateEquipments(_lastRole, _selectedRoleID, false);
        UpdateRoleInfo();
        _lastRole.transform.parent = stage_1_axis.FindChild("Dummy00"+(_selectedRoleID+1).ToString());
        _lastRole.transform.localPosition = Vector3.zero;
        _lastRole.transform.localRotation = Quaternion.identity;
        _lastRole.transform.localScale = Vector3.one;
        if (AppLoading.Instance != null)
        {
            AppLoading.Instance.FinishLoading();
        }
        BeginBackgroundDownloadBundles();
        EnergyManager.Instance.UpdateEnergyStorage();
        stage_3.SetActive(false);
        stage_1.SetActive(true);
    }

    /// <summary>
    /// Fills the labels of both stages from the selected role's profile and enables that role's
    /// animator.
    /// </summary>
    private void UpdateRoleInfo()
    {
        int difficultyLevel = PlayerInfoManager.Singleton.AccountProfile._playerProfiles[_selectedRoleID]._difficultyLevel;
        string roleName = Localization.instance.Get(EW_CONST.ROLE_NAME_KEYS[_selectedRoleID]);
        string roleLevel = string.Format(Localization.instance.Get("IDS_LEVEL"), _roles[_selectedRoleID].CurrentLevel);
        stage1RoleName.text = roleName;
        stage1RoleLevel.text = roleLevel;
        // A difficulty of 0 or less shows nothing; higher values index the difficulty name table,
        // so 2 shows the localized name at index 2.
        stage1DifficultyLevel.text = difficultyLevel > 0 ? Localization.instance.Get(EW_CONST.k_difficulty_level_names[difficultyLevel]) : string.Empty;
        stage3RoleName.text = roleName;
        // Stage 3 shows the level only for roles already used; other roles show the no-character
        // text.
        stage3RoleLevel.text = _roles[_selectedRoleID]._used ? roleLevel : Localization.instance.Get("IDS_TEXT_NO_CHARACTER");
        stage3RoleNameTitle.text = roleName;
        stage3RoleIntro.text = Localization.instance.Get(Role_Introduction_Keys[_selectedRoleID]);
        _roleAnimators[_selectedRoleID].enabled = true;
        stage3DifficultyLevel.text = difficultyLevel > 0 ? Localization.instance.Get(EW_CONST.k_difficulty_level_names[difficultyLevel]) : string.Empty;
    }
    

    /// <summary>
    /// Marks as used any unused profile whose village level is at least Opened, then caches the
    /// profiles. After that it shows either the platform with role 1 selected or the given role on
    /// stage 1.
    /// </summary>
    public void ShowRoleByID(int roleID)
    {
        GameManager.Instance.CurrentStep = GameManager.EW_GAME_STEPS.CHARACTER_SELECT;
        for (int i = 0; i < 3; ++i)
        {
            if (!PlayerInfoManager.Singleton.AccountProfile._playerProfiles[i]._used && 
                PlayerInfoManager.Singleton.AccountProfile._playerProfiles[i].GetLevelState("village") >= ELevelState.Opened)
            {
                PlayerInfoManager.Singleton.AccountProfile._playerProfiles[i]._used = true;
            }
        }
        _roles = PlayerInfoManager.Singleton.AccountProfile._playerProfiles;
        // Negative IDs open the platform with role 1 selected; 0 to 2 show that role on stage 1.
        if (roleID < 0)
        {
            _selectedRoleID = 1;
            ShowCurrentRoleInSelection();
        }
        else
        {
            _selectedRoleID = roleID;
            Instance.ShowCurrent();
        }

        ShowMageLock((EnumRole)_selectedRoleID);
    }

    /// <summary>
    /// Shows the lock overlay and pay button only for the mage, and only while
    /// GameManager._mageUnlock is 0.
    /// </summary>
    public void ShowMageLock(EnumRole roleID)
    {
        if (roleID == EnumRole.Role_Mage && GameManager._mageUnlock == 0)
        {
            mageLock.SetActive(true);
            mageUnlockPayBtn.SetActive(true);
            int price = (int)DataManager.Instance.CurGlobalConfig.getConfig("unlock_mage_price");
            mageUnlockPrice.text = price.ToString();
            // A price of 0 or less hides the pay button and its price, but the lock stays shown.
            if (price <= 0)
            {
                mageUnlockPayBtn.SetActive(false);
                mageUnlockPrice.text = string.Empty;
            }
        }
        else
        {
            mageLock.SetActive(false);
            mageUnlockPayBtn.SetActive(false);
        }
    }

    /// <summary>
    /// Ignored during the startup countdown, during a turn, or while the platform view is hidden,
    /// so turns never stack. The index wraps, so the role after 2 is 0.
    /// </summary>
    public void ShowNextSelection()
    {
        if (!_isEnteringGame && !_isPlatformRotating && stage_3.activeInHierarchy)
        {
            _roleAnimators[_selectedRoleID].enabled = false;
            _selectedRoleID = (_selectedRoleID + 1) % 3;
            ShowMageLock((EnumRole)_selectedRoleID);
            StartRotate(-120);
            SoundManager.Instance.PlaySoundEffect("menu_scroll");
        }
    }

    /// <summary>
    /// Adding 3 before the modulo keeps the operand non-negative, because C# % keeps the sign of
    /// its left operand: from 0 this gives (0+2)%3 = 2.
    /// </summary>
    public void ShowPreviousSelection()
    {
        if (!_isEnteringGame && !_isPlatformRotating && stage_3.activeInHierarchy)
        {
            _roleAnimators[_selectedRoleID].enabled = false;
            _selectedRoleID = (_selectedRoleID + 3 - 1) % 3;
            ShowMageLock((EnumRole)_selectedRoleID);
            StartRotate(120);
            SoundManager.Instance.PlaySoundEffect("menu_scroll");
        }
    }


    /// <summary>
    /// Turns are relative to the axis's current yaw, so repeated turns add up; from 240, a -120
    /// turn ends at 120.
    /// </summary>
    private void StartRotate(float angle)
    {
        _startAngle = stage_3_axis.localEulerAngles.y;
        _endAngle = _startAngle + angle;
        _isPlatformRotating = true;
        _time = 0;
    }

    /// <summary>
    /// A locked mage only gets a message naming the unlocking level. Otherwise the startup
    /// animation plays and a 1.7 s countdown starts, which Update turns into EnterGame; the buttons
    /// are disabled and the flag makes later calls do nothing.
    /// </summary>
    public void StartGame()
    {
        if (!_isEnteringGame)
        {
            if (_selectedRoleID == (int)EnumRole.Role_Mage && GameManager._mageUnlock == 0)
            {
                string Message = string.Format(Localization.instance.Get("IDS_UNLOCK_MAGE_TIPS"),_unlockLevelName);
                UIMessageBoxManager.Instance.ShowMessageBox(Message, Localization.instance.Get("IDS_MAIL_WARNING"), MB_TYPE.MB_OK, null, true);
            }
            else
            {
                _roleAnimators[_selectedRoleID].PlayStartupAnimation();
                _isEnteringGame = true;
                _time = k_animation_duration;

                buttonStart1.isEnabled = false;
                buttonStart3.isEnabled = false;
                buttonMoreRoles.isEnabled = false;
                mageUnlockBtn.GetComponent<UIImageButton>().isEnabled = false;
                SoundManager.Instance.StopSoundEffect("mage_selection_show_loop");
                SoundManager.Instance.PlaySoundEffect(k_sfx_start_game[_selectedRoleID]);
                QuestManager.instance.ResetSyncTime();

            }
        }
    }

    /// <summary>
    /// Commits the selected role and leaves the scene: a used role goes to town, and an unused one
    /// loads the village level with config 0 as a battle.
    /// </summary>
    private void EnterGame()
    {
        if (PlayerInfoManager.Singleton.AccountProfile._curRole != _selectedRoleID)
        {
            GluonManager.Instance.ChangeCharacter(_selectedRoleID);
        }

        // Set before the loading calls below, so Update stops on its next frame and never calls
        // this method again.
        _isEnteringLevel = true;

        // The switch event is recorded only for a used player whose stored current role still
        // differs from the selection at this point.
        if (PlayerInfoManager.Singleton.IsPlayerUsed () && PlayerInfoManager.Singleton.AccountProfile._curRole != _selectedRoleID)
        {
            KontagentManager.Instance.TrackCharacterSwitched(EW_CONST.ROLE_NAMES[_selectedRoleID]);
        }

        PlayerInfoManager.Singleton.SelectCharacter(_selectedRoleID);

        KontagentManager.Instance.CalcItemFindPercentage();
        KontagentManager.Instance.TimingStart();
        LiveOpsWebViewNative.DeactivateUI();
        LevelManager.Singleton.LoadDefaultLevelConfig();
        if (_roles[_selectedRoleID]._used)
        {
            LevelManager.Singleton.BeginEnterTown();
        }
        else
        {
            GameManager.Instance.CurrentStep = GameManager.EW_GAME_STEPS.GAME_BATTLE;
            LevelManager.Singleton.LoadLevelWithRandomConfig("village", 0);
        }
        // Cancels any pending fireball call and stops its loop, so the sound does not carry into
        // the level.
        CancelInvoke("PlayMageFireballEffect");
        SoundManager.Instance.StopSoundEffect("mage_selection_show_loop");
    }

    /// <summary>
    /// Only role 0 starts the looping mage sound; if the role changed after the call was scheduled,
    /// nothing plays.
    /// </summary>
    private void PlayMageFireballEffect()
    {
        if (_selectedRoleID == 0)
        {
            SoundManager.Instance.PlaySoundEffect("mage_selection_show_loop", true);
        }
    }

    /// <summary>
    /// Dresses a model in one of two gear sets. By default it uses the player's own gear for
    /// roleID. With useFancyGear it uses that role's login gear list: 0 picks the mage list, 1 the
    /// warrior list and any other value the monk list.
    /// </summary>
    private void UpdateEquipments(GameObject model, int roleID, bool useFancyGear)
    {
        List<GameObject> equipments = new List<GameObject>();
        if (!useFancyGear)
        {
            PlayerInfoManager.Singleton.AccountProfile.GetPlayerProfileByRoleID(roleID).GetSelfEquipmentInstance(equipments, roleID);
        }
        else
        {
            InitInformation info = DataManager.Instance._initInformation;
            List<string> ids = roleID == 0 ? info._loginEquipment_mage : roleID == 1 ? info._loginEquipment_warrior : info._loginEquipment_monk;

            List<EWPlayerInfo.EquipmentIdx> gears = new List<EWPlayerInfo.EquipmentIdx>();
            foreach (var id in ids)
            {
                // Login gear is always shown at evolution level 0.
                var gear = new EWPlayerInfo.EquipmentIdx();
                gear._id = id;
                gear._evolutionLevel = 0;
                gears.Add(gear);
            }
            PlayerProfile.GetOtherEquipmentInstanceWithIds(equipments, gears, roleID);
        }

        // The spawned equipment objects only carry parts: their EWEquipmentsBase components are
        // collected and the carriers destroyed. Unity applies Destroy after the current frame's
        // update, so the collected parts are still present for assembly below.
        List<EWEquipmentsBase> assembledEquipments = new List<EWEquipmentsBase>();
        foreach (var equipmentObj in equipments)
        {
            var parts = equipmentObj.GetComponentsInChildren<EWEquipmentsBase>();
            assembledEquipments.AddRange(parts);
            Destroy(equipmentObj);
        }

        // Current weapons are stripped before assembly, so repeated calls on the same model do not
        // stack gear.
        AvatarController avatar = model.GetComponent<AvatarController>();
        avatar.RemoveWeapons();
        foreach (EWEquipmentsBase equipment in assembledEquipments)
        {
            EquipmentAssembler.Singleton.Assemble(equipment, avatar);
        }
    }

    private void OnFacebookLogin()
    {
        GluonManager.Instance.LoginFacebook(OnFacebookLoginComplete);
    }

    private void OnFacebookLogout()
    {
        GluonManager.Instance.LogoutFacebook();
    }

    private void OnNicknamePress()
    {
        UIManager.Instance.OpenUI("UserProfile", null);
    }

    /// <summary>
    /// A failed login does nothing; success swaps the start panel for the Facebook panel, plays a
    /// sound and counts toward login quests.
    /// </summary>
    private void OnFacebookLoginComplete(bool success)
    {
        if (success)
        {
            UIManager.Instance.CloseUI("GameStart");
            UIManager.Instance.OpenUI("FacebookPanel", null);
            SoundManager.Instance.PlaySoundEffect("item_high_drop");
            QuestManager.instance.UpdateQuests(QuestTargetType.facebook_login, null, 1);
        }
    }

    /// <summary>
    /// Queues background downloads for worlds marked for download at launch or downloaded before.
    /// </summary>
    private void BeginBackgroundDownloadBundles()
    {
        BundlesConfig bundleConfig = Zenmetor.AssetBundles.AssetBundles.Load(GameLauncher.instance._bundleConfigPath, typeof(BundlesConfig)) as BundlesConfig;
        foreach (var worldBundle in bundleConfig._worlds)
        {
            // A world that is neither flagged for launch nor already downloaded is skipped.
            if (!worldBundle._downloadInLaunch && !EW3DownloadManager.Instance.WorldWasDownloaded(worldBundle._worldName))
            {
                continue;
            }

            bool worldBundleDownloaded = true;
            // One missing non-empty bundle queues the whole world once and ends the scan, and
            // empty names are ignored. Only a queued world is registered with the download view.
            foreach (var bundleName in worldBundle._bundles)
            {
                if (!string.IsNullOrEmpty(bundleName) && !EW3DownloadManager.Instance.IsAssetBundleDownloaded(bundleName))
                {
                    EW3DownloadManager.Instance.AddNewDownload(worldBundle);
                    worldBundleDownloaded = false;
                    break;
                }
            }

            if (!worldBundleDownloaded)
            {
                EW3DownloadManagerView.Instance.RegisterDownloadEvent(worldBundle);
            }
        }
    }

    /// <summary>
    /// Ignored during the startup countdown; otherwise selects role 0, updates the lock and opens
    /// the platform view.
    /// </summary>
    private void GoToUnlockMage()
    {
        if (_isEnteringGame)
        {
            return;
        }

        stage_3_axis.RotateAround(stage_3_axis.position, Vector3.up, 0);
        _selectedRoleID = 0;
        ShowMageLock((EnumRole)_selectedRoleID);
        ShowSelection();
    }
    /// <summary>
    /// Localized name of the level that unlocks the mage; Start sets it and StartGame's message
    /// reuses it.
    /// </summary>
    protected string _unlockLevelName;
    /// <summary>
    /// Compares hard currency with the configured price, so 80 against a price of 100 counts as
    /// short. Short funds show an OK/Cancel box routed to HcHotEnoughCallBack and, when a back-key
    /// manager exists, push it on the back-key stack with this method's name and line. Enough funds
    /// show a confirmation whose OK sends the unlock request.
    /// </summary>
    private void UnlockMage()
    {
        int curHardCurrency = PlayerInfoManager.Singleton.AccountProfile.HardCurrency;
        int price = (int)DataManager.Instance.CurGlobalConfig.getConfig("unlock_mage_price");
        if (curHardCurrency < price)
        {
            string msg = Localization.instance.Get("IDS_HC_NOT_ENOUGH");
            GameObject msgBoxObj = UIMessageBoxManager.Instance.ShowMessageBox(msg, string.Empty, MB_TYPE.MB_OKCANCEL, HcHotEnoughCallBack, true);
            if (BackKeyManager.Instance)
                BackKeyManager.Instance.Push(this, msgBoxObj, HcHotEnoughCallBack, System.Reflection.MethodBase.GetCurrentMethod().Name, new System.Diagnostics.StackFrame(0, true).GetFileLineNumber());
        }
        else
        {
            UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_CHECK_WHEN_BUY_IAP"), string.Empty, MB_TYPE.MB_OKCANCEL, OnUnlockMage, true);
        }
    }

    private void OnUnlockMage(ID_BUTTON buttonID)
    {
        if (buttonID == ID_BUTTON.ID_OK)
        {
            RequestUnlockMage();
        }
    }

    /// <summary>
    /// Back-key path: closes the message box at the top of the back stack, then handles it as a
    /// Cancel press.
    /// </summary>
    public void HcHotEnoughCallBack()
    {
        var task = BackKeyManager.Instance.Top();
       
        UIMessageBoxManager.Instance.CloseMessageBox(task._go);

        HcHotEnoughCallBack(ID_BUTTON.ID_CANCEL);

        Debug.LogError("HcHotEnoughCallBack");
    }

    /// <summary>
    /// Pops the back-stack entry pushed by UnlockMage. OK opens the in-app purchase shortcut, and
    /// Cancel hands off to PluginManager's insufficient hard-currency call.
    /// </summary>
    public void HcHotEnoughCallBack(ID_BUTTON buttonID)
    {
        if (BackKeyManager.Instance)
            BackKeyManager.Instance.Pop();

        if (buttonID == ID_BUTTON.ID_OK)
        {
            //kontagent
            KontagentManager.Instance.TrackEnterIAP(insufficientHC: true);
            UIMessageBoxManager.Instance.ShowShortcutIAP(null, true);
        }
        else if (buttonID == ID_BUTTON.ID_CANCEL)
        {
            PluginManager.Instance.ShowPlayHaven_InsufficientHC();
        }
    }

    /// <summary>
    /// The request is queued with ConnectManager, which calls DoRequestUnlockMage, and every reply
    /// path ACKs that same handler.
    /// </summary>
    private void RequestUnlockMage()
    {
        ConnectManager.Instance.RegisterHandler(DoRequestUnlockMage, true);
    }

    private void DoRequestUnlockMage()
    {
        string payload = "{\"messageType\":\"store\", \"op_type\": \"unlock_mage\"}";
        Utils.CustomGameServerMessage(payload, GameManager.Instance.CGSID, OnResponseUnlockMage);
    }

    /// <summary>
    /// On success, hc_current from the server, when present, replaces the local hard currency, the
    /// mage is flagged unlocked and the lock is redrawn; the currency label catches up on the next
    /// Update through _refreshHcAndSc.
    /// </summary>
    private void OnResponseUnlockMage(CustomGameServerMessageMessage cgsmm)
    {
        if (cgsmm.succeeded)
        {
            Hashtable table = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload.ToString());
            if (table["hc_current"] != null)
            {
                PlayerInfoManager.Singleton.AccountProfile.HardCurrency = Convert.ToInt32(table["hc_current"]);
            }

            ConnectManager.Instance.SendACK(DoRequestUnlockMage, true);
            GameManager._mageUnlock = 1;
            ShowMageLock((EnumRole)_selectedRoleID);
            UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_UNLOCK_MAGE_NOTIFICATION"), Localization.instance.Get("IDS_CONGRATULATION"), MB_TYPE.MB_OK, null, true);
            int price = (int)DataManager.Instance.CurGlobalConfig.getConfig("unlock_mage_price");
            KontagentManager.Instance.TrackECO("HC_SINK", "BuyMage", "0", price);

            KontagentManager.Instance.TrackMageUnlock();
            _refreshHcAndSc = true;
        }
        else
        {
            // A failure with no payload, or no error code in it, is ACKed as failed with a generic
            // code; a recognised code is ACKed with that code and shown to the player.
            if (cgsmm.response.payload == null)
            {
                ConnectManager.Instance.SendACK(DoRequestUnlockMage, false, "99999", cgsmm.response.errorType.ToString(), cgsmm.response.description);
            }
            else
            {
                string code = Utils.GetCGSErrorCode(cgsmm.response.payload.ToString());
                if (string.IsNullOrEmpty(code))
                {
                    ConnectManager.Instance.SendACK(DoRequestUnlockMage, false, "99999", cgsmm.response.errorType.ToString(), cgsmm.response.description);
                }
                else
                {
                    ConnectManager.Instance.SendACK(DoRequestUnlockMage, true, code, cgsmm.response.errorType.ToString(), cgsmm.response.description);
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(code);
                }
            }
        }
    }

    /// <summary>
    /// Queued the same way as the unlock request; Update calls this each time a role is posted.
    /// </summary>
    private void RequestUnlockMagePrice()
    {
        ConnectManager.Instance.RegisterHandler(DoGetUnlockMagePrice, true);
    }

    private void DoGetUnlockMagePrice()
    {
        string payload = "{\"messageType\":\"store\", \"op_type\": \"get_unlock_mage_price\"}";
        Utils.CustomGameServerMessage(payload, GameManager.Instance.CGSID, OnResponseGetUnlockMagePrice);
    }

    private void OnResponseGetUnlockMagePrice(CustomGameServerMessageMessage cgsmm)
    {
        if (cgsmm.succeeded)
        {
            Hashtable table = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload.ToString());
            ConnectManager.Instance.SendACK(DoGetUnlockMagePrice, true);
            if (table["price"] != null)
            {
                // The decoded number is expected as a double, and the int cast truncates toward
                // zero, so 9.9 becomes 9.
                int price = (int)((double)table["price"]);
                // Writes the price back into global config as an int under the key that
                // ShowMageLock and UnlockMage read, so they see the server value.
                IntConfigData cfd = new IntConfigData();
                cfd._value = price;
                cfd._type = "int";
                cfd._id = "unlock_mage_price";
                DataManager.Instance.CurGlobalConfig.SetValue(cfd);
                ShowMageLock((EnumRole)_selectedRoleID);
                // The unlock button shows only for a positive price while the mage is still
                // locked.
                if (price <= 0)
                {
                    mageUnlockBtn.SetActive(false);
                }
                else
                {
                    mageUnlockBtn.SetActive(GameManager._mageUnlock == 0 ? true : false);
                }
            }
        }
        else
        {
            // Error handling mirrors the unlock reply.
            if (cgsmm.response.payload == null)
            {
                ConnectManager.Instance.SendACK(DoGetUnlockMagePrice, false, "99999", cgsmm.response.errorType.ToString(), cgsmm.response.description);
            }
            else
            {
                string code = Utils.GetCGSErrorCode(cgsmm.response.payload.ToString());
                if (string.IsNullOrEmpty(code))
                {
                    ConnectManager.Instance.SendACK(DoGetUnlockMagePrice, false, "99999", cgsmm.response.errorType.ToString(), cgsmm.response.description);
                }
                else
                {
                    ConnectManager.Instance.SendACK(DoGetUnlockMagePrice, true, code, cgsmm.response.errorType.ToString(), cgsmm.response.description);
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(code);
                }
            }
        }
    }
}
