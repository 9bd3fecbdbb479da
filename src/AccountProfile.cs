/*
 * Keeps account-wide save data for one player who owns three role profiles, along with the helpers
 * that move that data to and from JSON-style Hashtables and ArrayLists. The constructor fills one
 * PlayerProfile per slot. CreateDefault then copies a template account and gives each slot its
 * class defaults. Save/LoadAccountCommonJson handle options and flags, LoadAccountServerJson reads
 * IAP and VIP numbers, and LoadGachaJson caches per-class gacha data. The field _curRole picks the
 * slot used by the per-role arrays, soft currency and gacha lookups. Currency changes go through
 * the HardCurrency and SoftCurrency setters, which call the change callbacks, so the Add/Reduce
 * methods also notify listeners.
 */
using UnityEngine;
using System.Collections;
using Zenmetor.Utils;
using System;
using System.Collections.Generic;
using Zenmetor.RuntimeDataProtection;

[Serializable]
public class AccountProfile
{
    /// <summary>
    /// Size of every per-role array here, so valid role indices are 0, 1 and 2; CreateDefault and
    /// LoadGachaJson rely on exactly these three slots.
    /// </summary>
    private const int PROFILE_COUNT = 3;
    /// <summary>
    /// Per-class logger singleton whose only setup is giving itself a readable name.
    /// </summary>
    private class Logger : LoggerSingleton<Logger>
    {
        public Logger()
            : base()
        {
            SetLoggerName("Account Profile");
        }
    }

    /// <summary>
    /// Every slot is filled on construction, so code that indexes _playerProfiles never meets a
    /// null entry, and each profile's _class equals its slot index (0, 1, 2), the same order
    /// CreateDefault uses for mage, warrior and monk.
    /// </summary>
    public AccountProfile()
    {
        for (int index = 0; index < PROFILE_COUNT; ++index)
        {
            _playerProfiles[index] = new PlayerProfile();
            _playerProfiles[index]._class = index;
        }
    }

    #region Save

    #region 玩家經營

    //version
    private static string curVersion = "4.1.0";
    /// <summary>
    /// Copied by CopyDataFrom and written and read by the common JSON save.
    /// </summary>
    public string _installVersion = string.Empty;
    /// <summary>
    /// Every version this account was ever saved under; AddCurrentVersion appends curVersion once
    /// per save, and IsCanActiveTutorialGift scans this list.
    /// </summary>
    public List<string> _saveVersions = new List<string>();

    //options
    public bool _music = true;
    public bool _sound = true;
    public bool _localNotification = true;
    //balance
    //for encryption balance
    public Encrypted<int> _currentHardCurrency = 5;
    public Encrypted<int> _bagSize = 40;
    /// <summary>
    /// The getter ignores _bagSize and always returns 400, and the setter stores 400 whatever value
    /// is assigned.
    /// </summary>
    public int BagSize { 
        get
        {
            return 400;
        }
        set
        {
            _bagSize = 400;
        }
    }

    //為了相容玩家手機上Hashtable、List與Dictionary
    //要用ArrayList去取代Hashtable、List與Dictionary

    //node
    //player profile
    public PlayerProfile[] _playerProfiles = new PlayerProfile[PROFILE_COUNT];

    /// <summary>
    /// Both arrays are indexed by role slot; the accessors below check _curRole against 0..2 before
    /// indexing.
    /// </summary>
    public int[] _playerGS = new int[PROFILE_COUNT];
    public int[] _playerGSMax = new int[PROFILE_COUNT];

    //others
    public bool _haveRate = false;
    public bool _haveChangeNickname;

    public int _vipLevel = -1;//-1 Not

    #region tournament objectedness
    /// <summary>
    /// String-keyed table saved and loaded whole by the common JSON save; ShowDebugInfo casts each
    /// key to string.
    /// </summary>
    public Hashtable _giftInformation = new Hashtable();
    /// <summary>
    /// Maps tournament id to a value that is read through ToString and GetInt, so it may be stored
    /// either as a number or as a numeric string.
    /// </summary>
    public Hashtable _tournamentVp = new Hashtable();
    /// <summary>
    /// A missing tournament id gives 0 instead of an exception; a stored "12.6" comes back as 13
    /// after GetInt rounds it.
    /// </summary>
    public int GetTournamentVp(string tournamentId)
    {
        if (_tournamentVp.ContainsKey(tournamentId))
        {
            return AccountProfile.GetInt(_tournamentVp[tournamentId].ToString());
        }
        return 0;
    }

    public int GetTotalVp()
    {
        return GetTotalVp(_tournamentVp);
    }

    /// <summary>
    /// Sums every value in the table through GetInt, so an unparsable entry adds 0 after logging an
    /// error, and an empty table gives 0.
    /// </summary>
    public static int GetTotalVp(Hashtable table)
    {
        int GainTotalVp = 0;
        foreach (var key in table.Keys)
        {
            GainTotalVp += AccountProfile.GetInt(table[key].ToString());
        }
        return GainTotalVp;
    }
    #endregion

    /// <summary>
    /// Accepts only whole-number text: "7" gives 7, while "7.5" or "abc" logs an error and gives 0.
    /// </summary>
    public static int GetIntFromIntString(string data)
    {
        int result = 0;
        try
        {
            result = int.Parse(data);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message + "  data[" + data + "]");
        }
        return result;
    }

    /// <summary>
    /// Parses as float and then rounds to the nearest int, so "3.7" gives 4; text that fails to
    /// parse logs an error and gives 0.
    /// </summary>
    public static int GetInt(string data)
    {
        float result = 0f;
        try
        {
            result = float.Parse(data);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message + "  data[" + data + "]");
        }
        return Mathf.RoundToInt(result);
    }

    /// <summary>
    /// An out-of-range _curRole gives 0 instead of throwing.
    /// </summary>
    public int GetCurrentGS()
    {
        if (_curRole >= 0 && _curRole < PROFILE_COUNT)
        {
            return _playerGS[_curRole];
        }
        return 0;
    }

    public int GetCurrentGsMax()
    {
        if (_curRole >= 0 && _curRole < PROFILE_COUNT)
        {
            return _playerGSMax[_curRole];
        }
        return 0;
    }

    /// <summary>
    /// The running maximum starts at 0, so if every role's value is zero or negative the result is
    /// 0.
    /// </summary>
    public int getMaxGS()
    {
        int maxGS = 0;
        foreach (int gs in _playerGS)
        {
            if (gs > maxGS)
            {
                maxGS = gs;
            }
        }
        return maxGS;
    }

    /// <summary>
    /// A _curRole outside 0..2 makes this a no-op.
    /// </summary>
    public void SetCurrRoleMaxGS(int maxGS)
    {
        if (_curRole >= 0 && _curRole < PROFILE_COUNT)
        {
            _playerGSMax[_curRole] = maxGS;
        }
    }

    //新手上路
    public bool _first_tutorial_start_PH = true;
    //起變更，增加為true可以變更事件編號
    public bool _have_chance_change_nickname = true;

    //gacha info
    private List<string> _gachaDiscount = new List<string>();
    //index of currently gacha item shown
    private Dictionary<string, int> _gachaShowItemIndex = new Dictionary<string,int>();
    /// <summary>
    /// Per-class-slot timestamp strings for the 1x and 10x gacha discount, filled by LoadGachaJson;
    /// an empty string means no stored time, which checkGachaDiscount treats as showing the buy
    /// option.
    /// </summary>
    private string[] _gachaDiscount1 = new string[PROFILE_COUNT];
    private string[] _gachaDiscount10 = new string[PROFILE_COUNT];
    /// <summary>
    /// Keeps the whole last-loaded gacha table; LoadGachaJson replaces the reference rather than
    /// merging into it.
    /// </summary>
    public Hashtable _gachaInfo = new Hashtable();

    #endregion

    #region 雲端存檔
    //to Avoid Unity Save/Load Problem
    public int _hackFlag = 0;

    public string _saveVersion = null;

    //tutorial progress
    public int _bundleProgress = 0;

    //高資訊內容
    //serverarea selected area id
    public int _serverAreaId;
    //server area selected flag
    public bool _serverAreaHaveSelected = false;
    //server area for revive
    public bool _haveReviveWithFree = false;

    //for monthcard send mail
    public double _lastMonthCardTime;
    //have claim monthcard award today
    public bool _haveClaimMonthCardToday;

    //new add for currently player selected
    public int _curRole = 0;

    //IAP Info
    public int _lowerIAP;//是否累計低消
    /// <summary>
    /// These IAP and VIP counters are set only by LoadAccountServerJson in this class and are not
    /// written by the common JSON save.
    /// </summary>
    public int _activeDays;
    public int _dailyBonusClaimTime;
    public int _vipTime;
    public int _totalIAPTimes;
    public int _totalIAPHc;
    public int _firstIAP;

    //playtime diagnostics CSR
    public int _playTimeStep; // this save where in the code we should log the playtime
    /// <summary>
    /// Restored from the common save and pushed into PluginManager.PlayTimer when loaded.
    /// </summary>
    public float _playTime; // record current client playtime

    /// <summary>
    /// Hard-currency listeners receive the new total after each set; soft-currency listeners
    /// receive the value assigned to the current profile.
    /// </summary>
    public delegate void OnCurrencyChanged(int currency);
    public OnCurrencyChanged _OnHardCurrencyChanged;
    public OnCurrencyChanged _OnSoftCurrencyChanged;
    /// <summary>
    /// Clears the callbacks of each of the three role profiles by calling their ClearDelegate; the
    /// account's own two currency delegates are left untouched.
    /// </summary>
    public void ClearProfileDelegate()
    {
        for (int index = 0; index < PROFILE_COUNT; ++index)
        {
            _playerProfiles[index].ClearDelegate();
        }
    }

    /// <summary>
    /// Requires DataManager.Instance._initInformation to be loaded. The template copy runs first,
    /// and it also copies the template's role profiles; after that each slot's CreateDefault
    /// receives the class-specific equipment and items, with slot 0 mage, 1 warrior and 2 monk.
    /// </summary>
    public void CreateDefault()
    {

        //copy common
        this.CopyDataFrom(DataManager.Instance._initInformation._accountProfile);

        //player mage
        _playerProfiles[0].CreateDefault(DataManager.Instance._initInformation._defaultEquipment_mage, DataManager.Instance._initInformation._defaultItems_mage);
        //player warrior
        _playerProfiles[1].CreateDefault(DataManager.Instance._initInformation._defaultEquipment_warrior, DataManager.Instance._initInformation._defaultItems_warrior);
        //player monk
        _playerProfiles[2].CreateDefault(DataManager.Instance._initInformation._defaultEquipment_monk, DataManager.Instance._initInformation._defaultItems_monk); 

    }
    /// <summary>
    /// Each key of _giftInformation is cast to string, so a non-string key would throw here.
    /// </summary>
    public void ShowDebugInfo()
    {
        for (int index = 0; index < PROFILE_COUNT; ++index)
        {
            _playerProfiles[index].ShowDebugInfo();
        }

        foreach (var key in _giftInformation.Keys)
        {
            Debug.Log((string)key + " = " + _giftInformation[key]);
        }
    }
    public static void DebugDictionary(Dictionary<string,int> target, DictionarySave debugSave)
    {
         
    }
    #endregion
    #endregion

    #region Save/Load Include Node
    //node load save only include this
    #region DataBase Option
    public PlayerProfile CurPlayerProfile { get { return _playerProfiles[_curRole]; } }
    /// <summary>
    /// roleID must be 0, 1 or 2; there is no range check, so other values throw
    /// IndexOutOfRangeException.
    /// </summary>
    public PlayerProfile GetPlayerProfileByRoleID(int roleID)
    {
        return _playerProfiles[roleID];
    }
    //for encryption balance
    public int HardCurrency
    {
        // Unwraps the encrypted value through its implicit conversion to int.
        get { return _currentHardCurrency; }
        // Every assignment, including those made by AddHardCurrency, ReduceHardCurrency and
        // CopyDataFrom, stores the value and then informs the listener, if one is set, of the new
        // total.
        set
        {
            _currentHardCurrency = value;
            if (_OnHardCurrencyChanged != null)
                _OnHardCurrencyChanged((int)_currentHardCurrency);
        }
    }

    public int SoftCurrency
    {
        // Soft currency belongs to the role in _curRole, so the balance changes when the selected
        // role changes.
        get { return CurPlayerProfile.CurrentSC; }
        set
        {
            CurPlayerProfile.CurrentSC = value;
            if (_OnSoftCurrencyChanged != null)
                _OnSoftCurrencyChanged(value);
        }
    }

    /// <summary>
    /// A cost larger than the balance is silently ignored, with nothing charged and nothing
    /// recorded: a balance of 5 and a cost of 8 returns at once.
    /// </summary>
    public void ReduceHardCurrency(int hardCurrency)
    {


        if (HardCurrency - hardCurrency < 0) return;

        // During battle the spend is added to the PvE or PvP battle summary before the balance
        // drops, so the summary matches what was actually deducted.
        if (GameManager.Instance.CurrentStep == GameManager.EW_GAME_STEPS.GAME_BATTLE)
        {
            if (!GameManager.Instance.IsPVPMode)
                BattleSummary.Instance.HcCost += hardCurrency;
            else
                PvPBattleSummary.Instance.HcCost += hardCurrency;
        }
        HardCurrency -= hardCurrency;
    }
    public void AddHardCurrency(int hardCurrency)
    {
        HardCurrency += hardCurrency;
    }

    /// <summary>
    /// As with hard currency, an amount above the current role's balance does nothing, and no
    /// battle bookkeeping happens here.
    /// </summary>
    public void ReduceSoftCurrency(int softCurrency)
    {
        if (SoftCurrency - softCurrency < 0) return;
        SoftCurrency -= softCurrency;
    }

    public void AddSoftCurrency(int softCurrency)
    {
        SoftCurrency += softCurrency;
    }

    /// <summary>
    /// Appends curVersion only when it is not yet in the list, so repeated saves keep one entry per
    /// version.
    /// </summary>
    private void AddCurrentVersion()
    {
        foreach (var version in _saveVersions)
        {
            if (version.Equals(curVersion))
                return;
        }
        _saveVersions.Add(curVersion);
    }

    /// <summary>
    /// Returns false if any recorded save version is one of the listed older ones, and true
    /// otherwise, including for an empty list. Because each save appends curVersion, an account
    /// saved only under "4.1.0" gets true.
    /// </summary>
    public bool IsCanActiveTutorialGift()
    {
        foreach (var version in _saveVersions)
        {
            if (version == "0.1.0" ||
                version == "0.2.0" ||
                version == "0.3.0" ||
                version == "1.0.0" ||
                version == "1.1.0" ||
                version == "1.1.1" ||
                version == "1.2.0" ||
                version == "1.2.1" ||
                version == "2.0.0")
                return false;
        }
        return true;
    }

    #endregion
    #endregion
    #region ArrayList Convert

    /// <summary>
    /// The three overloads share a name but differ in result: strings and ints are copied in order
    /// into a flat ArrayList, while QuestProgress gives a Hashtable.
    /// </summary>
    public static ArrayList GetArrayListFromList(List<string> list)
    {
        ArrayList resultArrayList = new ArrayList();
        foreach (string elementString in list)
        {
            resultArrayList.Add(elementString);
        }
        return resultArrayList;
    }
    public static ArrayList GetArrayListFromList(List<int> list)
    {
        ArrayList rusultArrayList = new ArrayList();
        foreach (int elementInt in list)
        {
            rusultArrayList.Add(elementInt);
        }
        return rusultArrayList;
    }
	
	/// <summary>
	/// Keys each quest by quest_id, so duplicate ids make Hashtable.Add throw. Each value is a flat
	/// list: viewed as 1 or 0, the target count, then five entries per target (type, id, actual,
	/// required, var1). One target therefore gives 2 + 5 = 7 elements, and FillQuestProgressList
	/// reads them back in this exact order.
	/// </summary>
	public static Hashtable GetArrayListFromList(List<QuestProgress> list)
    {
        Hashtable rusultHashtable = new Hashtable();
        foreach (QuestProgress quest in list)
        {
            ArrayList resultArrayList = new ArrayList();
            resultArrayList.Add( (quest.viewed) ? 1 : 0 );
            resultArrayList.Add( quest.target_progress_list.Count );
            foreach (QuestTargetProgress progress in quest.target_progress_list)
            {
                resultArrayList.Add( (int)progress.target_type );
                resultArrayList.Add( progress.target_id );
                resultArrayList.Add( progress.actual_amount );
                resultArrayList.Add( progress.required_amount );
                resultArrayList.Add( progress.target_var1 );
            }
            rusultHashtable.Add(quest.quest_id, resultArrayList);
        }
        return rusultHashtable;
    }
    /// <summary>
    /// Clears the list first, then casts every element to string, so a non-string element throws
    /// partway through and leaves the list partly filled.
    /// </summary>
    public static void FillListString(List<string> list, ArrayList arrayList)
    {
        list.Clear();
        foreach (object element in arrayList)
            list.Add((string)element);
    }
    /// <summary>
    /// Decoded JSON numbers are unboxed here as double and then truncated to int; an element boxed
    /// as any other type throws InvalidCastException.
    /// </summary>
    public static void FillListInt(List<int> list, ArrayList arrayList)
    {
        list.Clear();
        foreach (object element in arrayList)
            list.Add((int)(double)element);
    }
    /// <summary>
    /// Only the keys are kept, parsed from strings into quest ids; null or empty input leaves the
    /// list cleared.
    /// </summary>
    public static void FillQuestHistoryList(List<int> list, Hashtable ht)
    {
        list.Clear();

        if (ht == null || ht.Count == 0)
            return;

        foreach(object key in ht.Keys)
        {
            list.Add( int.Parse((string)key) );
        }
    }
    /// <summary>
    /// Reads the layout written by the QuestProgress overload of GetArrayListFromList. The quest id
    /// comes from the string key, and idx walks the flat list, so a target count of 2 consumes
    /// indices 2 through 11. target_id and target_var1 must be strings, and numbers must be boxed
    /// doubles.
    /// </summary>
    public static void FillQuestProgressList(List<QuestProgress> list, Hashtable sourceHt)
    {
        list.Clear();
        if (sourceHt == null || sourceHt.Count == 0)
            return;
        // convert questID-QuestProgress pair Hashtable (jsonDecode) 
        // to quest progress list
        foreach (object key in sourceHt.Keys)
        {
            int idx = 0;
            ArrayList quest = sourceHt[key] as ArrayList;

            QuestProgress qp = new QuestProgress();

            qp.quest_id = int.Parse((string)key);

            // Any stored value above 0 means viewed, which matches the 1/0 written on save.
            qp.viewed = ( (double)quest[idx++] > 0 ) ? true : false;
            List<QuestTargetProgress> target_progress_list = new List<QuestTargetProgress>();

            int targetCount = (int)(double)quest[idx++];

            for(int i=0; i < targetCount; ++i)
            {
                QuestTargetProgress target = new QuestTargetProgress();
                
                target.target_type = (QuestTargetType)(int)(double)quest[idx++];
                target.target_id = (string)quest[idx++];
                target.actual_amount = (int)(double)quest[idx++];
                target.required_amount = (int)(double)quest[idx++];
                target.target_var1 = (string)quest[idx++];

                target_progress_list.Add(target);
            }

            qp.target_progress_list = target_progress_list;

            list.Add(qp);
        }
    }
    /// <summary>
    /// Each pair becomes a two-element list [key, value]; FillDictionary expects exactly this
    /// shape.
    /// </summary>
    public static ArrayList GetArrayListFromDictionary(Dictionary<string, int> dictionary)
    {
        ArrayList arrayList = new ArrayList();
        foreach (string key in dictionary.Keys)
        {
            ArrayList elementArray = new ArrayList();
            elementArray.Add(key);
            elementArray.Add(dictionary[key]);
            arrayList.Add(elementArray);
        }
        return arrayList;
    }
    /// <summary>
    /// Produces one list of [key, value] pairs per dictionary, keeping the order of the dictionary
    /// list so that FillDictionaryList rebuilds them in the same positions.
    /// </summary>
    public static ArrayList GetArrayListFromDictionaryList(List<Dictionary<string, int>> list)
    {
        ArrayList resultArrayList = new ArrayList();
        foreach (Dictionary<string, int> dictionary in list)
        {
            ArrayList dictionaryArrayList = new ArrayList();
            foreach (string key in dictionary.Keys)
            {
                ArrayList elementArray = new ArrayList();
                elementArray.Add(key);
                elementArray.Add(dictionary[key]);
                dictionaryArrayList.Add(elementArray);
            }
            resultArrayList.Add(dictionaryArrayList);
        }
        return resultArrayList;
    }
    /// <summary>
    /// Clears the target and leaves it empty for null input. Values are read as doubles and
    /// truncated, and a repeated key makes Dictionary.Add throw.
    /// </summary>
    public static void FillDictionary(Dictionary<string,int> dictionary, ArrayList arrayList)
    {
        dictionary.Clear();
        if (arrayList != null)
        {
            foreach (object element in arrayList)
            {
                ArrayList elementArray = (ArrayList)element;
                string key = (string)elementArray[0];
                int value = (int)(double)elementArray[1];
                dictionary.Add(key, value);
            }
        }
    }
    /// <summary>
    /// Rebuilds one dictionary per row; as in FillDictionary, a duplicate key within a row throws
    /// and values are truncated from double.
    /// </summary>
    public static void FillDictionaryList(List<Dictionary<string, int>> list, ArrayList arrayList)
    {
        list.Clear();
        if (arrayList != null)
        {
            foreach (object rowElement in arrayList)
            {
                ArrayList rowArrayList = (ArrayList)rowElement;
                Dictionary<string, int> dictionary = new Dictionary<string, int>();
                foreach (object element in rowArrayList)
                {
                    ArrayList elementArray = (ArrayList)element;
                    string key = (string)elementArray[0];
                    int value = (int)(double)elementArray[1];
                    dictionary.Add(key, value);
                }
                list.Add(dictionary);
            }
        }
    }

    /// <summary>
    /// The decoded root must be a JSON object, because the cast to Hashtable fails for anything
    /// else.
    /// </summary>
    public void LoadGachaJson(string json)
    {
        Hashtable gachaTable = (Hashtable)EW3Json.jsonDecode(json);
        LoadGachaJson(gachaTable);
	}

    /// <summary>
    /// The table must contain a "discount" array, since it is iterated without a null check. After
    /// that, each class sub-table ("mage", "warrior", "monk") is optional, and a missing one leaves
    /// that class's cached discount strings as they were.
    /// </summary>
    public void LoadGachaJson(Hashtable table)
    {
        _gachaInfo = table;

        ArrayList discountList = (ArrayList) table["discount"];
        _gachaDiscount.Clear();
        foreach (var item in discountList)
        {
            _gachaDiscount.Add(item.ToString());
        }

        // Cleared once before all three classes load, so keys from every class share this
        // dictionary and are told apart only by their "0_", "1_" or "2_" prefix.
        _gachaShowItemIndex.Clear();
        
        Hashtable subTable = (Hashtable)table["mage"];
        if (subTable != null)
        {
            foreach (var key in subTable.Keys)
            {
                // Keys containing "discount" hold timestamps, not item indexes, so they are
                // skipped here and read separately below.
                if (key.ToString().Contains("discount"))
                {
                    continue;
                }

                // The prefix must match getGachaShowItemIndex, which builds its key as _curRole +
                // "_" + gachaId, so for this key to be found the mage slot must be role 0.
                string skey = "0_" + key.ToString();
                _gachaShowItemIndex.Add(skey, (int)(double)subTable[key]);
            }

            // A missing key clears the stored time to empty, which checkGachaDiscount reads as
            // showing the buy option.
            if (subTable.ContainsKey("discount_1_gold_gacha"))
            {
                _gachaDiscount1[(int)EW_PLAYER_CLASS.CLASS_MAGE] = subTable["discount_1_gold_gacha"].ToString();
            }
            else
            {
                _gachaDiscount1[(int)EW_PLAYER_CLASS.CLASS_MAGE] = string.Empty;
            }
            if (subTable.ContainsKey("discount_10_gold_gacha"))
            {
                _gachaDiscount10[(int)EW_PLAYER_CLASS.CLASS_MAGE] = subTable["discount_10_gold_gacha"].ToString();
            }
            else
            {
                _gachaDiscount10[(int)EW_PLAYER_CLASS.CLASS_MAGE] = string.Empty;
            }
        }

        // Same steps as the mage block, using prefix "1_" and the warrior slot.
        subTable = (Hashtable)table["warrior"];
        if (subTable != null)
        {
            foreach (var key in subTable.Keys)
            {
                if (key.ToString().Contains("discount"))
                {
                    continue;
                }

                string skey = "1_" + key.ToString();
                _gachaShowItemIndex.Add(skey, (int)(double)subTable[key]);
            }

            if (subTable.ContainsKey("discount_1_gold_gacha"))
            {
                _gachaDiscount1[(int)EW_PLAYER_CLASS.CLASS_WARRIOR] = subTable["discount_1_gold_gacha"].ToString();
            }
            else
            {
                _gachaDiscount1[(int)EW_PLAYER_CLASS.CLASS_WARRIOR] = string.Empty;
            }
            if (subTable.ContainsKey("discount_10_gold_gacha"))
            {
                _gachaDiscount10[(int)EW_PLAYER_CLASS.CLASS_WARRIOR] = subTable["discount_10_gold_gacha"].ToString();
            }
            else
            {
                _gachaDiscount10[(int)EW_PLAYER_CLASS.CLASS_WARRIOR] = string.Empty;
            }
        }

        // Same steps again, using prefix "2_" and the monk slot.
        subTable = (Hashtable)table["monk"];
        if (subTable != null)
        {
            foreach (var key in subTable.Keys)
            {
                if (key.ToString().Contains("discount"))
                {
                    continue;
                }

                string skey = "2_" + key.ToString();
                _gachaShowItemIndex.Add(skey, (int)(double)subTable[key]);
            }

            if (subTable.ContainsKey("discount_1_gold_gacha"))
            {
                _gachaDiscount1[(int)EW_PLAYER_CLASS.CLASS_MONK] = subTable["discount_1_gold_gacha"].ToString();
            }
            else
            {
                _gachaDiscount1[(int)EW_PLAYER_CLASS.CLASS_MONK] = string.Empty;
            }
            if (subTable.ContainsKey("discount_10_gold_gacha"))
            {
                _gachaDiscount10[(int)EW_PLAYER_CLASS.CLASS_MONK] = subTable["discount_10_gold_gacha"].ToString();
            }
            else
            {
                _gachaDiscount10[(int)EW_PLAYER_CLASS.CLASS_MONK] = string.Empty;
            }
        }
    }

    /// <summary>
    /// Returns true when no time is stored for the current role. Otherwise limitTime counts seconds
    /// from server time to the stored moment, and a moment already past gives a negative value.
    /// With a config value of 2 the threshold is 7200, so 9000 seconds left gives true and 300 gives
    /// false.
    /// </summary>
    public bool checkGachaDiscount( bool isBuy1)
    {
        // Indexes by _curRole without a range check, so it assumes a valid role.
        string timeStr = isBuy1 ? _gachaDiscount1[_curRole] : _gachaDiscount10[_curRole];
        bool showIsBuy = false;

        if (string.IsNullOrEmpty(timeStr))
        {
            showIsBuy = true;            
        }
        else
        {
            // The stored time is parsed from text split on space, '-' and ':', then compared with
            // the server clock.
            TimeSpan diffTime = TimeUtils.ConvertFromStringWithSplit(timeStr, " -:") - GluonManager.Instance.serverTime;
            int limitTime = (int)diffTime.TotalSeconds;
            if (limitTime > ((int)DataManager.Instance.CurGlobalConfig.getConfig("gacha_discount_cooldown_hour")*3600))
            {
                showIsBuy = true;
            }
        }
        return showIsBuy;

    }

    /// <summary>
    /// The return value is true when "id_count" is not yet listed and false when it is; for id "g1"
    /// and count 10 the entry checked is "g1_10".
    /// </summary>
    public bool HasGachaDiscount( string id, int count)
    {
        string discountCount = id + "_" + count;
        foreach (var item in _gachaDiscount)
        {
            if (discountCount == item)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Adds "id_count" only when HasGachaDiscount reports it absent, so the list never holds
    /// duplicates through this path.
    /// </summary>
    public void addGachaDiscount(string id, int count)
    {
        if (HasGachaDiscount(id, count))
        {
            string discountCount = id + "_" + count;
            _gachaDiscount.Add(discountCount);
        }
    }

    /// <summary>
    /// Looks up the entry for the current role's prefix and gives 0 when nothing is stored.
    /// </summary>
    public int getGachaShowItemIndex(string gachaId)
    {
        string skey = _curRole + "_" + gachaId;
        if (_gachaShowItemIndex.ContainsKey(skey))
        {
            return _gachaShowItemIndex[skey];
        }
        return 0;
    }

    /// <summary>
    /// The indexer adds a new key or overwrites an existing one, unlike the Add calls in
    /// LoadGachaJson.
    /// </summary>
    public void setGachaShowItemIndex(string gachaId, int index)
    {
        string skey = _curRole + "_" + gachaId;
        _gachaShowItemIndex[skey] = index;
    }

    /// <summary>
    /// Null or empty input becomes "{}", but the first five keys are unboxed without null checks,
    /// so a missing one throws. The empty catch then stops loading, and fields set before the
    /// failing key keep their new values: if _vipLevel is missing, _activeDays and
    /// _dailyBonusClaimTime are already updated but nothing after is.
    /// </summary>
    public void LoadAccountServerJson(string jsonstring)
    {
        if (jsonstring == null || jsonstring == string.Empty)
            jsonstring = "{}";
        try
        {
            //setting iap 
            Hashtable dataTable = (Hashtable)EW3Json.jsonDecode(jsonstring);
            _activeDays = (int)(double)dataTable["_activeDays"];
            _dailyBonusClaimTime = (int)(double)dataTable["_dailyBonusClaimTime"];
            _vipLevel = (int)(double)dataTable["_vipLevel"];
            _vipTime = (int)(double)dataTable["_vipTime"];
            _totalIAPTimes = (int)(double)dataTable["_totalIAPTimes"];
            if (dataTable["_totalIAPHc"] != null)
                _totalIAPHc = (int)(double)dataTable["_totalIAPHc"];
            if (dataTable["_firstIAP"] != null)
                _firstIAP = (int)(double)dataTable["_firstIAP"];
            else
                _firstIAP = 0;
            if (dataTable["_lowerIAP"] != null)
                _lowerIAP = (int)(double)dataTable["_lowerIAP"];
            else
                _lowerIAP = 0;
            // Only present when the server sends a purchase record; its values are IAP ids that
            // CalculateIapCost prices.
            if (dataTable["_iapRecord"] != null)
            {
                CalculateIapCost((Hashtable)dataTable["_iapRecord"]);
            }
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Adds the price of the IAP id in each entry's value, so records of 0.99 and 4.99 report 5.98.
    /// The lifetime value is reset before the total is tracked, so the total replaces any earlier
    /// figure instead of adding to it. Empty or null input skips both calls.
    /// </summary>
    public void CalculateIapCost(Hashtable iapRecordTable)
    {
        if (iapRecordTable == null || iapRecordTable.Count == 0)
        {
            return;
        }

        double iapCost = 0;

        foreach (System.Collections.DictionaryEntry kv in iapRecordTable)
        {
            string iapId = kv.Value.ToString();
            double iapPrice = StoreDataManager.Instance.GetIapPriceById(iapId);
            
            iapCost += iapPrice;
        }
        Zenmetor.HelpShift.ResetLifeTimeValue();
        Zenmetor.HelpShift.TrackRevenueInUSD(iapCost);
        
    }

    /// <summary>
    /// Updates _saveVersions before encoding, so the saved list always includes curVersion.
    /// </summary>
    public string SaveAccountCommonJson()
    {
        Hashtable dataTable = new Hashtable();
        dataTable["_installVersion"] = _installVersion;
        AddCurrentVersion();
        dataTable["_saveVersions"] = GetArrayListFromList(_saveVersions);
        dataTable["_music"] = _music;
        dataTable["_sound"] = _sound;
        dataTable["_localNotification"] = _localNotification;
        dataTable["_haveRate"] = _haveRate;
        // The key is "_haveChangedNickname" while the field is _haveChangeNickname;
        // LoadAccountCommonJson reads the same key, so both sides must change together.
        dataTable["_haveChangedNickname"] = _haveChangeNickname;

        dataTable["_serverAreaId"] = _serverAreaId;
        dataTable["_serverAreaHaveSelected"] = _serverAreaHaveSelected;
        dataTable["_haveReviveWithFree"] = _haveReviveWithFree;

        dataTable["_playTimeStep"] = _playTimeStep;
        dataTable["_playTime"] = _playTime;

        dataTable["_first_tutorial_start_PH"] = _first_tutorial_start_PH;
        dataTable["_have_chance_change_nickname"] = _have_chance_change_nickname;

        dataTable["_lastMonthCardTime"] = _lastMonthCardTime;
        dataTable["_haveClaimMonthCardToday"] = _haveClaimMonthCardToday;

        // Stores the live Hashtable, so the gift data is encoded as it stands when this runs.
        dataTable["_giftInformation"] = _giftInformation;

        return EW3Json.jsonEncode(dataTable);
    }
    /// <summary>
    /// The keys from _installVersion through _haveReviveWithFree are required: a missing one
    /// throws, the empty catch swallows it, and every later optional field keeps its old value. The
    /// optional keys are null-checked so that saves without them still load.
    /// </summary>
    public void LoadAccountCommonJson(string jsonstring)
    {
        if (jsonstring == null || jsonstring == string.Empty)
            jsonstring = "{}";
        try
        {
            Hashtable dataTable = (Hashtable)EW3Json.jsonDecode(jsonstring);
            _installVersion = (string)dataTable["_installVersion"];
            // A missing "_saveVersions" clears the list and then throws inside FillListString,
            // which ends the load at this point.
            AccountProfile.FillListString(_saveVersions, ((ArrayList)dataTable["_saveVersions"]));
            _music = (bool)dataTable["_music"];
            _sound = (bool)dataTable["_sound"];
            _localNotification = (bool)dataTable["_localNotification"];
            _haveRate = (bool)dataTable["_haveRate"];
            _serverAreaId = (int)(double)dataTable["_serverAreaId"];
            _serverAreaHaveSelected = (bool)dataTable["_serverAreaHaveSelected"]; 
            _haveReviveWithFree = (bool)dataTable["_haveReviveWithFree"];


            if (dataTable["_haveChangedNickname"] != null)
                _haveChangeNickname = (bool)dataTable["_haveChangedNickname"];

            if (dataTable["_playTimeStep"] != null)
                _playTimeStep = (int)(double)dataTable["_playTimeStep"];
            if (dataTable["_playTime"] != null)
            {
                // Written as a float but decoded as a double, so it is unboxed as double and then
                // narrowed.
                _playTime = (float)(double)dataTable["_playTime"];
                PluginManager.Instance.PlayTimer = _playTime;
            }

            if (dataTable["_first_tutorial_start_PH"] != null)
                _first_tutorial_start_PH = (bool)dataTable["_first_tutorial_start_PH"];

            if (dataTable["_have_chance_change_nickname"] != null)
                _have_chance_change_nickname = (bool)dataTable["_have_chance_change_nickname"];

            if (dataTable["_lastMonthCardTime"] != null)
                _lastMonthCardTime = (double)dataTable["_lastMonthCardTime"];

            if (dataTable["_haveClaimMonthCardToday"] != null)
                _haveClaimMonthCardToday = (bool)dataTable["_haveClaimMonthCardToday"];

            if( dataTable["_giftInformation"] != null )
                _giftInformation = (Hashtable) dataTable["_giftInformation"];
            
        }
        catch (Exception)
        {

        }
    }

    #endregion
    #region  version1.0 File Save Save Load
    /// <summary>
    /// Format for SaveObject saves: each pair becomes an object with "Key" and "Value", collected
    /// into a SaveArray under the given name.
    /// </summary>
    public static void SaveDictionary(SaveObject saveObject, Dictionary<string, int> dictionary, string name)
    {
        SaveArray saveArray = new SaveArray();
        foreach (string key in dictionary.Keys)
        {
            SaveObject elementObject = new SaveObject();
            elementObject["Key"] = key;
            elementObject["Value"] = dictionary[key];
            saveArray.Add(elementObject);
        }
        saveObject[name] = saveArray;
    }
    /// <summary>
    /// Unlike the JSON helpers, Value is unboxed directly as int. A missing name leaves the
    /// dictionary cleared, and a repeated key throws.
    /// </summary>
    public static void LoadDictionary(SaveObject saveObject, Dictionary<string, int> dictionary, string name)
    {
        dictionary.Clear();
        if (saveObject[name] != null)
        {
            SaveArray saveArray = (saveObject[name]) as SaveArray;
            foreach (SaveObject elementObject in saveArray)
            {
                string key = ((string)elementObject["Key"]);
                int value = ((int)elementObject["Value"]);
                dictionary.Add(key, value);
            }
        }
    }

    /// <summary>
    /// Each string is wrapped in a row object under "value"; LoadList reads the same field name.
    /// </summary>
    public static void SaveList(SaveObject saveObject, List<string> list, string name)
    {
        SaveArray rootArray = new SaveArray();
        foreach (string element in list)
        {
            SaveObject row = new SaveObject();
            row["value"] = element;
            rootArray.Add(row);
        }
        saveObject[name] = rootArray;
    }

    /// <summary>
    /// A missing name leaves the list empty; rows are cast to string in saved order.
    /// </summary>
    public static void LoadList(SaveObject saveObject, List<string> list, string name)
    {
        list.Clear();
        if (saveObject[name] != null)
        {
            SaveArray rootArray = (SaveArray)saveObject[name];
            foreach (SaveObject row in rootArray)
            {
                list.Add((string)row["value"]);
            }
        }
    }
    /// <summary>
    /// The int form of the string overload, using the same row shape.
    /// </summary>
    public static void SaveList(SaveObject saveObject, List<int> list, string name)
    {
        SaveArray rootArray = new SaveArray();
        foreach (int element in list)
        {
            SaveObject row = new SaveObject();
            row["value"] = element;
            rootArray.Add(row);
        }
        saveObject[name] = rootArray;
    }
    /// <summary>
    /// Values are unboxed directly as int, matching how the int SaveList stores them.
    /// </summary>
    public static void LoadList(SaveObject saveObject, List<int> list, string name)
    {
        list.Clear();
        if (saveObject[name] != null)
        {
            SaveArray rootArray = (SaveArray)saveObject[name];
            foreach (SaveObject row in rootArray)
            {
                list.Add((int)row["value"]);
            }
        }
    }
    #endregion
    #region Use For Check Save Avaliable
    /// <summary>
    /// Gives -1 when no profile is marked _used, and otherwise _curRole, even if that particular
    /// role's _used flag is false.
    /// </summary>
    public int LastUsedRole
    {
        get
        {
            
            //check if any role is used before
            bool haveRole = false;
            for (int roleIndex = 0; roleIndex < PROFILE_COUNT; ++roleIndex)
            {
                haveRole |= _playerProfiles[roleIndex]._used;
            }
            if (!haveRole)
            {
                return -1; //last check have not used role
            }

            return _curRole;
        }
    }

    #region Tutorial Once
    /// <summary>
    /// Gives 2 if any role reports 2 for the tutorial, and 0 otherwise, so any other state a
    /// profile returns also comes back as 0.
    /// </summary>
    public int GetTutorialStateOnlyOnce(string tutorialId)
    {
        for (int index = 0; index < PROFILE_COUNT; ++index)
        {
            int state = _playerProfiles[index].GetTutorialStateForOnlyOnce(tutorialId);

            //any role complete
            if (state == 2)
            {
                return 2;
            }
        }

        return 0;
    }
    #endregion

    #endregion

    /// <summary>
    /// Copies only the listed common fields and then each role profile slot by slot. The currency
    /// goes through the HardCurrency setter, so the hard-currency listener fires. Fields such as
    /// IAP counters, gacha data and gift information are not copied.
    /// </summary>
    public void CopyDataFrom(AccountProfile target)
    {
        _installVersion = target._installVersion;

        _music = target._music;
        _sound = target._sound;
        _localNotification = target._localNotification;

        // Reads through the property to get the plain int balance before assigning it.
        HardCurrency = target.HardCurrency;

        _haveRate = target._haveRate;

        //server area
        _serverAreaId = target._serverAreaId;
        _serverAreaHaveSelected = target._serverAreaHaveSelected;

        _haveReviveWithFree = target._haveReviveWithFree;
        // Copies the selected role too, so after CreateDefault the current role is whatever the
        // template account has.
        _curRole = target._curRole;
        _bagSize = target._bagSize;

        for (int index = 0; index < PROFILE_COUNT; ++index)
        {
            _playerProfiles[index].CopyDataFrom(target._playerProfiles[index]);
        }
    }
}
