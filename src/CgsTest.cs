/*
 * A Unity test harness that logs a player in through a messaging client and sends custom game
 * server messages: either a repeated claim command or a run of tower wave tests. OnGUI draws the
 * settings, both command rows and the result text, while Update pumps the client every frame. Wave
 * test responses are decoded into Wave objects holding Enemy and Loot records, and are stored in
 * one sorted list keyed by wave index. When every response of a batch has been counted, four XML
 * reports are written from that whole list, so later batches repeat the earlier waves. Loot rarity
 * lookups go through the static Instance, which is set in Awake, and use the item data built in
 * Start.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Utils;

/// <summary>
/// Awake, Start, Update and OnGUI are the Unity entry points that drive every other method here.
/// </summary>
public class CgsTest : MonoBehaviour
{
	/// <summary>
	/// One wave test response: its configured and summed scores, its enemies, and per-group enemy
	/// tallies that the summary reports read.
	/// </summary>
	private class Wave
	{
		public int wave_index;
		public int total_score;
		/// <summary>
		/// Sum of score times count over the wave's enemies. For example, entries 10×3 and 25×2
		/// give 80. The detail report writes it beside total_score so the two can be compared.
		/// </summary>
		public int actualTotalScore;
		public List<Enemy> enemyList;
		public int enemyCount;
		/// <summary>
		/// Maps a group name to its summed count. The summaries read only keys that exactly equal a
		/// BornPoint.EnemyType name.
		/// </summary>
		public Dictionary<string, int> enemyStat = new Dictionary<string, int>();

		/// <summary>
		/// Expects the decoded JSON table with wave_index, total_score and an enemy table keyed by
		/// enemy id. The (int)(double) casts need each number boxed as a double, so any other boxed
		/// type throws InvalidCastException.
		/// </summary>
		public Wave(Hashtable ht)
		{
			wave_index = (int)(double)ht["wave_index"];
			total_score = (int)(double)ht["total_score"];
			// ht is reassigned to the nested enemy table, so the two wave fields above must be
			// read before this line.
			ht = ht["enemy"] as Hashtable;
			enemyList = new List<Enemy>();
			actualTotalScore = 0;

			// Each entry adds to the score sum, the total count and its group's tally. A group
			// seen as 3 and then 2 ends with a tally of 5.
			foreach (string key in ht.Keys)
			{
				Hashtable enemyHash = ht[key] as Hashtable;
				Enemy enemy = new Enemy(key, enemyHash);

				actualTotalScore += enemy.score * enemy.count;

				enemyCount += enemy.count;

				if (enemyStat.ContainsKey(enemy.group))
				{
					enemyStat[enemy.group] += enemy.count;
				}
				else
				{
					enemyStat.Add(enemy.group, enemy.count);
				}

				enemyList.Add(enemy);
			}
		}

		/// <summary>
		/// Builds a group aggregate for OutputWaveGroupTotal. It copies only enemyCount and the
		/// tallies, into a fresh dictionary, so adding to the aggregate leaves oldWave untouched.
		/// Scores and enemyList stay unset, and SummaryToXml does not read them.
		/// </summary>
		public Wave(int waveIndex, Wave oldWave)
		{
			this.wave_index = waveIndex;

			enemyCount = oldWave.enemyCount;
			foreach (KeyValuePair<string, int> p in oldWave.enemyStat)
			{
				enemyStat.Add(p.Key, p.Value);
			}
		}

		/// <summary>
		/// Writes one wave element with both scores, then one child per enemy in enemyList order.
		/// </summary>
		public void DetailToXml(XmlDocument doc, XmlElement root)
		{
			XmlElement xmlWave = doc.CreateElement("wave");
			xmlWave.SetAttribute("id", wave_index.ToString());
			xmlWave.SetAttribute("score_setting", total_score.ToString());
			xmlWave.SetAttribute("actual_score", actualTotalScore.ToString());

			root.AppendChild(xmlWave);

			foreach (Enemy e in enemyList)
			{
				e.ToXml(doc, xmlWave);
			}
		}

		/// <summary>
		/// Writes a count attribute and then a ratio attribute for each EnemyType from VeryEasy up
		/// to but not including Num, with all counts before all ratios. Absent groups read as 0.
		/// </summary>
		public void SummaryToXml(XmlDocument doc, XmlElement root)
		{
			XmlElement xmlWave = doc.CreateElement("wave");
			xmlWave.SetAttribute("id", wave_index.ToString());
			xmlWave.SetAttribute("enemy_count", enemyCount.ToString());

			for (BornPoint.EnemyType t = BornPoint.EnemyType.VeryEasy; t < BornPoint.EnemyType.Num; t++)
			{
				string key = t.ToString();
				string attrName = key + "_count";

				int count = enemyStat.ContainsKey(key) ? enemyStat[key] : 0;
				xmlWave.SetAttribute(attrName, count.ToString());
			}

			for (BornPoint.EnemyType t = BornPoint.EnemyType.VeryEasy; t < BornPoint.EnemyType.Num; t++)
			{
				string key = t.ToString();
				string attrName = key + "_ratio";

				// The ratio is the group tally over the wave's whole enemy count, printed to four
				// decimals: 3 of 12 gives 0.2500.
				float ratio = enemyStat.ContainsKey(key) ? (float)enemyStat[key] / enemyCount : 0;
				xmlWave.SetAttribute(attrName, ratio.ToString("f4"));
			}

			root.AppendChild(xmlWave);
		}
		
	}

	/// <summary>
	/// One enemy entry of a wave response, with its stats and loot, keyed by its id in the enemy
	/// table.
	/// </summary>
	private class Enemy
	{
		public string id;
		public int count;
		public string ai_type;
		public int score;
		public string group;
		public int hitPoint;
		public int physicalDamage;
		public int physicalResist;
		public int iceDamage;
		public int iceResist;
		public int fireDamage;
		public int fireResist;
		public int thunderDamage;
		public int thunderResist;
		public int poisonDamage;
		public int poisonResist;
		public List<Loot> lootList = new List<Loot>();
		public float critRate;
		public int critDamage;


		/// <summary>
		/// The type value becomes group. A missing string key gives null through as, while a
		/// missing number throws at its cast.
		/// </summary>
		public Enemy(string key, Hashtable ht)
		{
			id = key;
			count = (int)(double)ht["count"];
			ai_type = ht["ai_type"] as string;
			score = (int)(double)ht["score"];
			group = ht["type"] as string;

			// properties
			ArrayList property = ht["property"] as ArrayList;
			// Stats are read by position from indices 1 to 13 while index 0 is skipped, so the
			// array needs at least 14 elements.
			hitPoint = (int)(double)property[1];
			physicalDamage = (int)(double)property[2];
			physicalResist = (int)(double)property[3];
			iceDamage = (int)(double)property[4];
			iceResist = (int)(double)property[5];
			fireDamage = (int)(double)property[6];
			fireResist = (int)(double)property[7];
			thunderDamage = (int)(double)property[8];
			thunderResist = (int)(double)property[9];
			poisonDamage = (int)(double)property[10];
			poisonResist = (int)(double)property[11];		
			// critRate is the only fractional stat; ToXml writes it with four decimals.
			critRate = (float)(double)property[12];
			critDamage = (int)(double)property[13];

			// loots
			ArrayList loot = ht["loot"] as ArrayList;
			// Every loot array element must be a table, and each becomes one Loot in array order.
			foreach (object entry in loot)
			{
				Hashtable oneHash = entry as Hashtable;
				Loot l = new Loot(oneHash);
				lootList.Add(l);
			}		
		}

		/// <summary>
		/// Writes every field as an attribute of an enemy element, then appends one Loot child per
		/// loot entry under that element.
		/// </summary>
		public void ToXml(XmlDocument doc, XmlElement root)
		{
			XmlElement xmlEnemy = doc.CreateElement("enemy");
			xmlEnemy.SetAttribute("id", id);
			xmlEnemy.SetAttribute("count", count.ToString());
			xmlEnemy.SetAttribute("ai_type", ai_type);
			xmlEnemy.SetAttribute("score", score.ToString());
			xmlEnemy.SetAttribute("group", group);
			xmlEnemy.SetAttribute("hitPoint", hitPoint.ToString());
			xmlEnemy.SetAttribute("physicalDamage", physicalDamage.ToString());
			xmlEnemy.SetAttribute("physicalResist", physicalResist.ToString());
			xmlEnemy.SetAttribute("iceDamage", iceDamage.ToString());
			xmlEnemy.SetAttribute("iceResist", iceResist.ToString());
			xmlEnemy.SetAttribute("fireDamage", fireDamage.ToString());
			xmlEnemy.SetAttribute("fireResist", fireResist.ToString());
			xmlEnemy.SetAttribute("thunderDamage", thunderDamage.ToString());
			xmlEnemy.SetAttribute("thunderResist", thunderResist.ToString());
			xmlEnemy.SetAttribute("poisonDamage", poisonDamage.ToString());
			xmlEnemy.SetAttribute("poisonResist", poisonResist.ToString());
			xmlEnemy.SetAttribute("critRate", critRate.ToString("F4"));
			xmlEnemy.SetAttribute("critDamage", critDamage.ToString());
			
			root.AppendChild(xmlEnemy);

			foreach (Loot l in lootList)
			{
				XmlElement xmlLoot = doc.CreateElement("Loot");
				xmlLoot.SetAttribute("itemID", l.itemId);
				xmlLoot.SetAttribute("count", l.count.ToString());
				xmlEnemy.AppendChild(xmlLoot);
			}	
		}
		
	}

	private class Loot
	{
		public string itemId;
		public int count;

		/// <summary>
		/// Takes the first key the table enumerates as the item id and its value as the count, then
		/// stops, so each entry should hold one pair. An empty table leaves itemId null and count
		/// 0.
		/// </summary>
		public Loot(Hashtable ht)
		{
			foreach (string key in ht.Keys)
			{
				itemId = key;
				count = (int)(double)ht[key];
				break;
			}
		}
	}

	/// <summary>
	/// For one enemy id across all waves, accumulates how many loot items drop and how they split
	/// by item rarity.
	/// </summary>
	private class EnemyLootStat
	{
		public string id;
		/// <summary>
		/// Total loot items imported, not a number of enemies.
		/// </summary>
		public int count;
		public SortedDictionary<string, int> lootStat;

		/// <summary>
		/// Seeds a zero for every rarity from white up to num, so import and ToXml can index any
		/// rarity name. It then imports the first enemy.
		/// </summary>
		public EnemyLootStat(Enemy enemy)
		{
			id = enemy.id;
			count = 0;

			lootStat = new SortedDictionary<string, int>();
			for (EnumRareLevel r = EnumRareLevel.white; r < EnumRareLevel.num; r++)
			{
				lootStat.Add(r.ToString(), 0);
			}

			import(enemy);
		}

		/// <summary>
		/// Adds each loot count to its rarity bucket and to count. Rarity comes from item data
		/// through CgsTest.Instance, so Awake and Start must already have run. A rare level outside
		/// the seeded names makes the indexer throw KeyNotFoundException.
		/// </summary>
		public void import(Enemy enemy)
		{
			int enemyLootTotalCount = 0;
			foreach (Loot l in enemy.lootList)
			{
				string rarity = ((EnumRareLevel)CgsTest.Instance.GetItemData(l.itemId)._rareLevel).ToString();
				lootStat[rarity] += l.count;
				enemyLootTotalCount += l.count;
			}

			count += enemyLootTotalCount;
		}

		/// <summary>
		/// Writes the loot total, then a Count attribute and then a Percent attribute for each
		/// rarity.
		/// </summary>
		public void ToXml(XmlDocument doc, XmlElement root)
		{
			XmlElement xmlEnemy = doc.CreateElement("Enemy");
			xmlEnemy.SetAttribute("id", id);
			xmlEnemy.SetAttribute("LootCount", count.ToString());

			for (EnumRareLevel r = EnumRareLevel.white; r < EnumRareLevel.num; r++)
			{
				xmlEnemy.SetAttribute(r.ToString() + "Count", lootStat[r.ToString()].ToString());
			}

			// With no loot the divisor becomes 1, so every percent prints 0.0000 instead of NaN.
			// With 3 white items out of 4, the white percent is 0.7500.
			int totalCount = (count == 0 ? 1 : count);
			for (EnumRareLevel r = EnumRareLevel.white; r < EnumRareLevel.num; r++)
			{
				xmlEnemy.SetAttribute(r.ToString() + "Percent", ((float)lootStat[r.ToString()] / totalCount).ToString("f4"));
			}

			root.AppendChild(xmlEnemy);

		}
	}

	/// <summary>
	/// Item data assets assigned in the inspector; Start hands them to the item data manager.
	/// </summary>
	public ItemDataList[] _itemDataList;

	GUIStyle _labelStyle;


	/// <summary>
	/// Target server id for every message. Saved settings can replace it.
	/// </summary>
	private string _cgsID = "ZenmetorBjEW3CGS_1";
	private string _gameId = "com.zenmetor.ios.app_store.ew3";
	private string _payload = string.Empty;
	private string _towerId = "tower_0";
	/// <summary>
	/// These settings are kept as text and parsed with int.Parse when a wave test starts, so
	/// non-numeric text throws there.
	/// </summary>
	private string _waveCountString = "50";
	private int _waveCount = 0;
	/// <summary>
	/// Every successful wave response, keyed by wave_index. It is cleared only when a test starts
	/// or sending is cancelled.
	/// </summary>
	private SortedList<int, Wave> _waveList = new SortedList<int, Wave>();
	private string _result = string.Empty;
	/// <summary>
	/// Response counters shared by both send paths. Each start resets them, and their sum is
	/// compared with number or with _batchEnd.
	/// </summary>
	private int _successResponseCount = 0;
	private int _timeOutResponseCount = 0;
	/// <summary>
	/// One-based batch number used in report file names.
	/// </summary>
	private int _batchIndex = 0;
	/// <summary>
	/// Absolute wave count at which the batch in flight ends.
	/// </summary>
	private int _batchEnd = 0;
	/// <summary>
	/// Time-of-day prefix set once per test, so every batch file of one run shares it.
	/// </summary>
	private string _filePrefix = string.Empty;
	private string _enumServer = "LOCAL1";
	private string _timeOut = "60";
	private string _batchString = "100";
	/// <summary>
	/// _isSending switches ProcessCommands between the start row and the cancel button; _batchEnded
	/// releases the wait in SendWaveTest.
	/// </summary>
	private bool _isSending = false;
	private bool _allReceived = false;
	private bool _batchEnded = false;
	/// <summary>
	/// Set from the authentication result; the Start test button appears only while it is true.
	/// </summary>
	private bool _loggedIn = false;

	private ItemDataManager _itemDataManager;
	private static CgsTest _instance = null;
	private int _failResponseCount = 0;
	/// <summary>
	/// Read by SendCommand only after each full round.
	/// </summary>
	public bool _stop = false;

	private int battleStart_difficulty;
	private float _startTime;
	private float _batchStartTime;
	/// <summary>
	/// Time the result text was last refreshed from a wave response, used to limit refreshes to one
	/// every two seconds.
	/// </summary>
	private float _displayTime;
	private bool battleStart_flag = true;
	private string battleStart_levelId = "village";

	/// <summary>
	/// Set in Awake; EnemyLootStat reads item data through it.
	/// </summary>
	public static CgsTest Instance { get { return _instance; } }
	
	/// <summary>
	/// Number of rounds SendCommand runs, and the total OnReceive compares against to print Finish.
	/// </summary>
	public int number = 1000;
	
	/// <summary>
	/// process ui
	/// </summary>
	public void ProcessCommand()
	{
		GUILayout.BeginHorizontal();
		// int.TryParse writes 0 into number when the text does not parse, so clearing the field
		// sets number to 0.
		int.TryParse(GUILayout.TextField(number.ToString(), GUILayout.Width(100), GUILayout.Height(50)), out number);

		//start
		if (GUILayout.Button("Start", GUILayout.Width(200), GUILayout.Height(50)))
		{
			_stop = false;
			_successResponseCount = 0;
			_failResponseCount = 0;
			_timeOutResponseCount = 0;

			// Resets the counters and queues one encoded claim command, which SendCommand repeats
			// number times.
			_result = "starting...";
			List<string> list = new List<string>();
			Hashtable hashT = new Hashtable();
			Get_Command_Tapjoy(hashT, 1);
			string command = EW3Json.jsonEncode(hashT);
			list.Add(command);

			StartCoroutine(SendCommand(list, number));
		}

		//stop
		if (GUILayout.Button("Stop", GUILayout.Width(200), GUILayout.Height(50)))
		{
			_stop = true;
		}
		
		//re-login
		if (GUILayout.Button("Re-login", GUILayout.Width(200), GUILayout.Height(50)))
		{
			_result = string.Empty;
			// Re-runs Initialize with the current Game ID and Server fields.
			Initialize();
		}

		//create player
		if (GUILayout.Button("Create Player", GUILayout.Width(200), GUILayout.Height(50)))
		{
			CreatePlayer();
		}
		GUILayout.EndHorizontal();
		GUILayout.TextArea(_result, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
	}
	
	/// <summary>
	/// CGS command
	/// </summary>
	/// <param name="ht"></param>
	/// <param name="tapjoyPoint"></param>
	public void Get_Command_Tapjoy(Hashtable ht, int tapjoyPoint)
	{
		// Clears ht first so that a reused table holds only these three keys.
		ht.Clear();
		ht.Add("messageType", "tapjoy");
		ht.Add("op_type", "claim_tapjoy");
		ht.Add("value", Utils.DesEncrypt(tapjoyPoint.ToString()));
	}
	
	/// <summary>
	/// send command, using number to control request number
	/// list : message list 
	/// </summary>
	/// <param name="list"></param>
	/// <param name="count"></param>
	IEnumerator SendCommand(List<string> list, int count)
	{
		// Sends every command in list once per round for count rounds, one message per frame.
		// _stop is checked only after a whole round.
		for (int i = 0; i < count; i++)
		{
			foreach (string command in list)
			{
				// Responses go to OnReceive with a fixed 60 second timeout, not the _timeOut
				// setting.
				zenmetor.Telbeto.Gluon.Instance.CustomGameServerMessage(command, _cgsID, new zenmetor.Telbeto.CustomGameServerMessageMessage.OnResponse(OnReceive), 60);
				yield return null;
			}
			if (_stop)
			{
				yield break;
			}
		}
	}
	
	/// <summary>
	/// Counts each claim response as a success, a timeout or another failure, then rebuilds the
	/// result text.
	/// </summary>
	private void OnReceive(zenmetor.Telbeto.CustomGameServerMessageMessage cgsmm)
	{
		//success;
		if (cgsmm.succeeded)
		{
			Hashtable responseHashT = (Hashtable)EW3Json.jsonDecode(cgsmm.response.payload.ToString());
			_successResponseCount++;
			
		}
		else
		{//fail
			if (cgsmm.response.errorType == zenmetor.Telbeto.ErrorType.TIMEOUT)
			{
				_timeOutResponseCount++;
			}
			else
			{
				_failResponseCount++;
			}
			Debug.Log(string.Format("Failed to retrieve server response. error type = {0} passthrough = {1} payload = {2}",
						cgsmm.response.errorType,
						cgsmm.response.passthrough,
						cgsmm.response.payload));
		}
		
		//display result
		_result = zenmetor.Telbeto.Gluon.Instance.playerInfo.playerId + "\n";
		// Shown as (successes + timeouts + failures) / number, for example (990 + 6 + 4) / 1000.
		_result += "(" + _successResponseCount.ToString() + " + " + _timeOutResponseCount.ToString() + " + " + _failResponseCount.ToString() + ") / " + number.ToString() + "\n";
		
		// Finish appears only when the three counters sum exactly to number. That matches the sent
		// total because one command is queued per round.
		if ((_successResponseCount + _timeOutResponseCount + _failResponseCount) == number)
		{
			_result += "Finish\n";
		}
		_result += cgsmm.response.ToString();
	}
	
	void Awake()
	{
		// Sets the static instance before any Start method runs.
		_instance = this;
	}
	/// <summary>
	/// The server id is replaced only by a non-empty saved value, while the other keys are taken
	/// even when empty.
	/// </summary>
	void ReadSettings()
	{
		if (PlayerPrefs.HasKey("cgs") && PlayerPrefs.GetString("cgs") != string.Empty)
		{
			_cgsID = PlayerPrefs.GetString("cgs");
		}

		if (PlayerPrefs.HasKey("payload"))
		{
			_payload = PlayerPrefs.GetString("payload");
		}

		if (PlayerPrefs.HasKey("gameID"))
		{
			_gameId = PlayerPrefs.GetString("gameID");
		}
		if (PlayerPrefs.HasKey("enumServer"))
		{
			_enumServer = PlayerPrefs.GetString("enumServer");
		}

		if (PlayerPrefs.HasKey("towerId"))
		{
			_towerId = PlayerPrefs.GetString("towerId");
		}
		if (PlayerPrefs.HasKey("waveCount"))
		{
			_waveCountString = PlayerPrefs.GetString("waveCount");
		}
		if (PlayerPrefs.HasKey("timeOut"))
		{
			_timeOut = PlayerPrefs.GetString("timeOut");
		}
		if (PlayerPrefs.HasKey("batchString"))
		{
			_batchString = PlayerPrefs.GetString("batchString");
		}
	}
	
	void Start()
	{
		// Settings must load before Initialize reads _gameId and _enumServer. Loot lookups also
		// need the item data manager created below.
		ReadSettings();
		Initialize();
		_itemDataManager= new ItemDataManager();
		_itemDataManager.SetData(_itemDataList);
		

	}

	/// <summary>
	/// Enum.Parse throws unless the server text exactly matches a zenmetor.Telbeto.Endpoint name.
	/// ProcessSettings upper-cases the field for that reason.
	/// </summary>
	void Initialize()
	{

		zenmetor.Telbeto.Endpoint enumServer = (zenmetor.Telbeto.Endpoint)Enum.Parse(typeof(zenmetor.Telbeto.Endpoint), _enumServer);
		// Sets up the client with the game id and endpoint and registers the notification callback
		// and the string message type. It then starts authentication with a 60 second limit, and
		// OnAuthenticated receives the outcome.
		zenmetor.Telbeto.Gluon.Instance.InitGluon(_gameId,
										   new BasicFacebook(),
										   OnLogMessage,
										   OnDisconnected,
										   OnException,
										   enumServer);
		
		zenmetor.Telbeto.Gluon.Instance.AddCustomGameServerCallback(OnCustomGameServerNotification);
		zenmetor.Telbeto.Gluon.Instance.RegisterCGSType(typeof(string));
		
		zenmetor.Telbeto.Gluon.Instance.AuthenticatePlayer(OnAuthenticated, 60.0f);
	}

	/// <summary>
	/// Reached through Instance from EnemyLootStat.import.
	/// </summary>
	public ItemData GetItemData(string itemId)
	{
		return _itemDataManager.GetItemData(itemId);
	}

	/// <summary>
	/// Shows the login outcome, the server name and URL, and the player id. Only a successful login
	/// enables Start test.
	/// </summary>
	void OnAuthenticated(bool success)
	{
		_result = string.Format("Login: {0}\t\tServer name: {1}\t\tServer Url: {2}",
		                        success,
		                        _enumServer,
		                        zenmetor.Telbeto.Config.edgeDistribtorUri);
		_result += "\n" + zenmetor.Telbeto.Gluon.Instance.playerInfo.playerId + "\n";

		_loggedIn = success;
	}

	void Update()
	{
		zenmetor.Telbeto.Gluon.Instance.Think();
	}
	
	void OnLogMessage( string messageText, zenmetor.Telbeto.LogLevel logLevel, int systemId)
	{
	}
	
	void OnException(Exception ex, List<System.Diagnostics.StackFrame> stackFrames)
	{
	}
	
	void OnCustomGameServerNotification(zenmetor.Telbeto.CustomGameServerNotification message)
	{
	}
	
	void OnDisconnected(zenmetor.Telbeto.DisconnectReason reason)
	{
		Debug.LogWarning("disconnect");
	}
	
	
	void OnGUI()
	{
		// The Label style is cached here before ProcessSettings uses it.
		_labelStyle = GUI.skin.GetStyle("Label");
		
		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
		GUILayout.BeginVertical();
		
		ProcessSettings();
		ProcessCommand();
		ProcessCommands();
		
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	/// <summary>
	/// Edits go straight into the fields and apply at the next Re-login or message. They are
	/// written to PlayerPrefs only when a wave test starts.
	/// </summary>
	void ProcessSettings()
	{

		GUILayout.Label("Cgs test\n\n get 1 tapjoy point ", _labelStyle, GUILayout.ExpandWidth(true), GUILayout.Height(80));

		GUILayout.BeginHorizontal();
		GUILayout.Label("Game ID:", _labelStyle, GUILayout.Width(80), GUILayout.Height(30));
		_gameId = GUILayout.TextField(_gameId, GUILayout.Width(300), GUILayout.Height(30));
		GUILayout.EndHorizontal();


		GUILayout.BeginHorizontal();
		GUILayout.Label("Server:", _labelStyle, GUILayout.Width(80), GUILayout.Height(30));
		_enumServer = GUILayout.TextField(_enumServer, GUILayout.Width(300), GUILayout.Height(30)).ToUpper();
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("CGS:", _labelStyle, GUILayout.Width(80), GUILayout.Height(30));
		_cgsID = GUILayout.TextField(_cgsID, GUILayout.Width(300), GUILayout.Height(30));
		GUILayout.EndHorizontal();
	}

	/// <summary>
	/// Builds the wave test request for one 1-based wave index of the tower named by _towerId.
	/// </summary>
	string GetPayload(int waveIndex)
	{
		Hashtable hashT = new Hashtable();
		hashT.Add("messageType", "tower");
		hashT.Add("op_type", "tower_wave_test");
		hashT.Add("tower_id", _towerId);
		hashT.Add("wave_index", waveIndex );

		return EW3Json.jsonEncode(hashT);
	}

	void ProcessCommands()
	{
		if (_isSending)
		{
			if (GUILayout.Button("Sending and receiving... Click to stop and clear", GUILayout.Width(400), GUILayout.Height(50)))
			{
				// Stops every coroutine on this component, clears the collected waves and brings
				// back the start row.
				StopAllCoroutines();
				_waveList.Clear();
				_isSending = false;
			}
		}
		else
		{
			GUILayout.BeginHorizontal();
			// Start test needs a successful login, and settings are saved first so the next launch
			// restores them.
			if (_loggedIn && GUILayout.Button("Start test", GUILayout.Width(200), GUILayout.Height(50)) && !_isSending)
			{
				SaveSettings();
				StartCoroutine(SendWaveTest());
			}

			if (GUILayout.Button("Re-login", GUILayout.Width(200), GUILayout.Height(50)))
			{
				_result = string.Empty;
				Initialize();
			}
			GUILayout.EndHorizontal();
		}
	}

	/// <summary>
	/// Sends waves 1 to _waveCount in batches, one request per frame. After each batch it waits
	/// until CheckBatchEnd marks every response of that batch as counted.
	/// </summary>
	IEnumerator SendWaveTest()
	{
		_isSending = true;
		_allReceived = false;

		float timeOut = int.Parse(_timeOut);
		int batch = int.Parse(_batchString);
		
		_waveList.Clear();
		_timeOutResponseCount = 0;
		_successResponseCount = 0;
		_failResponseCount = 0;
		_waveCount = int.Parse(_waveCountString);
		_startTime = Time.time;

		int waveId = 0;

		DateTime now = DateTime.Now;
		// The prefix is hour, minute and second, so 14:03:05 gives 140305.
		_filePrefix = string.Format("{0:D2}{1:D2}{2:D2}", now.Hour, now.Minute, now.Second);
		_batchIndex = 1;
		while (waveId < _waveCount)
		{
			// The batch end is clamped to the wave count, so the last batch can be shorter.
			_batchEnd = Mathf.Min(waveId + batch, _waveCount);
			_batchEnded = false;
			_batchStartTime = Time.time;

			while (waveId < _batchEnd)
			{
				// Wave indices sent to the server are 1-based, while waveId counts from 0.
				string payload = GetPayload(waveId + 1);
				zenmetor.Telbeto.Gluon.Instance.CustomGameServerMessage(payload, _cgsID, new zenmetor.Telbeto.CustomGameServerMessageMessage.OnResponse(OnReceiveWaveTest), timeOut);

				yield return null;

				waveId++;
			}

			// Timeouts and other failures also count toward _batchEnd, so each kind of response
			// can release this wait.
			while (!_batchEnded)
			{
				yield return null;
			}

			_batchIndex++;
		}

	}

	/// <summary>
	/// Writes the eight keys that ReadSettings reads and flushes them to storage.
	/// </summary>
	void SaveSettings()
	{
		PlayerPrefs.SetString("cgs", _cgsID);
		PlayerPrefs.SetString("payload", _payload);
		PlayerPrefs.SetString("gameID", _gameId);
		PlayerPrefs.SetString("enumServer", _enumServer);

		PlayerPrefs.SetString("towerId", _towerId);
		PlayerPrefs.SetString("waveCount", _waveCountString);
		PlayerPrefs.SetString("timeOut", _timeOut);
		PlayerPrefs.SetString("batchString", _batchString);

		PlayerPrefs.Save();
	}

	void OnReceiveWaveTest(zenmetor.Telbeto.CustomGameServerMessageMessage cgsmm)
	{
		// Refreshes the result text at most once every two seconds.
		if (Time.time - _displayTime > 2.0f)
		{
			_result = cgsmm.response.ToString();
			_displayTime = Time.time;
		}

		if (cgsmm.succeeded)
		{
			Hashtable responseHashT = (Hashtable)EW3Json.jsonDecode(cgsmm.response.payload.ToString());
			Wave wave = new Wave(responseHashT);
			// SortedList.Add throws on a repeated wave_index, so each wave must come back only
			// once.
			_waveList.Add(wave.wave_index, wave);
			_successResponseCount++;

			// Every response path calls CheckBatchEnd, so the batch can close whatever mix of
			// results arrives.
			CheckBatchEnd();

		}
		else
		{
			if (cgsmm.response.errorType == zenmetor.Telbeto.ErrorType.TIMEOUT)
			{
				_timeOutResponseCount++;

				CheckBatchEnd();
			}
			else
			{
				_failResponseCount++;

				CheckBatchEnd();
			}
		}
	}

	/// <summary>
	/// The counters are cumulative across the whole run and _batchEnd is an absolute wave count, so
	/// the two can be compared directly. Successes, timeouts and other errors move the total. With 250 waves
	/// in batches of 100, the batch ends fall at totals of 100, 200 and 250.
	/// </summary>
	void CheckBatchEnd()
	{
		if (_successResponseCount + _timeOutResponseCount + _failResponseCount == _batchEnd)
		{
			_batchEnded = true;
			
			// Only the final batch clears _isSending, which brings back the start row.
			if (_batchEnd == _waveCount)
			{
				_isSending = false;
				_allReceived = true;
			}
			
			// Each batch rewrites the reports from the cumulative _waveList under new
			// batch-numbered names.
			OutputWaveDetail();
			OutputWaveGroupTotal();
			OutputWaveSummary();
			OutputLootSummary();
		}
	}


	/// <summary>
	/// create player
	/// </summary>
	void CreatePlayer()
	{
		string id = zenmetor.Telbeto.Gluon.Instance.playerInfo.playerId;
		// Without a player id from the session, nothing is sent.
		if (string.IsNullOrEmpty(id))
		{
			_result = "can't get player id";
			return;
		}
		
		// Sends fixed, pre-encoded values under four attribute names for the current player, and
		// OnCreatePlayer shows the outcome.
		List<zenmetor.Telbeto.PlayerAttribute> playerAttrList = new List<zenmetor.Telbeto.PlayerAttribute>();
		zenmetor.Telbeto.PlayerAttribute  attribute = new zenmetor.Telbeto.PlayerAttribute("mage_basic", "wUOtNZwMkG8pGIGf9MAdhIWcJBiKwz94ck/8geNgLwQ9JfAa4M9ZkH6vIPxAcEeXcPcORwgMPmjn9BiVznEmVZDnaqc9ukd/oClI3HWXL81D7C+xKph56rqwH5E0OGZHrFdK3SZ1CHkn/ZNGroSpgM7A3ktOHFSQvY5zLX3PBChcnxtr5TfEgVZ8WUJI30WnTfbpCU4j0AKv0jcEVWTz943nfu31QgO6dWLoE8Nf+MhLwrhFe7qH3IebE/JUgPncz7C+RaPUksTcyE2vcPpWqjLIVRW8JHRX5CWSc+cWmgufUF6C2k5EFPEqu2J03kyeurambwhw5vbwIFV8NLSD/zsQhlh+oO76CFbbjksLv5so9ypF1Q//fl7lpHRCNeo5wX3Xgi0NLLhjZNVVNq3G4HrjoNgVRffqgLu+L56PHL4FK34pKWtgl+/NptAMyydFRbOxQ25/WlObafKoaNPLJ7t+lA5JpwVOJllV3cDxsjkr4ZBHRDKUQCZ30RXD7eBrQSE6MNc87Y7Tk97FHloveBSZjZAxug7R4LR/3y+S51OUAbrh+TNWMIgfECA5tuwIAcp4P/FOoly0zKMSg8VMm9TZaCnzfJou+2sKzk1iFVc1gz4yW8evOw==");
		playerAttrList.Add(attribute);
		
		attribute = new zenmetor.Telbeto.PlayerAttribute("mage_inventory", "Po3TJMjyWcWhtLB9aul44Wr5OqiwgzRtjRQWJ/DSXw8Rckkza9iqz6r9kd2ACO/KJ69aB/QqmWdxCw9WMvkUXIgi4E3BZZpsxj28lj9NdCpAyjbheyPsUvWGekzQ4CwQMJa0hXeWeUBaLj4HeOvi5uzMn4NAQpQ42AHCQK3lJGdofH8ikV7hUdNjheANNBIQVYFabsZ58oE7yjvJTzxw7og9FDyh5ea3A/6ch/vmUcRfx/91Tgcl1TZNCZi/j9mVZtNeWzBZTtJyMgVchC7FWI5g6JM2pEIiysZvG1EPx8QEpULYiS+Y6WP2gDFVbzAeovT+LJKAAInaaHoWq8TBAcagSJjEpGTKiZClC21wkKTY3SJcrFgdPnKiA9RTw7QlgaC9UpIQsUXg/ZvjfNC7NVrthHugLPW5ymBns3t4O4e9khW5LOUbFTVsQBCnVahJJcCRILfNzpKoMOYfEs7rlueCdqnHCHEy3LLk3HpcomBd3a3eOQj2IBU2rIM7RJ4x6FT+mOEkeZcDGI0PvwUtn3UfyzINTDCV2Ljb2gZNhYQXtDFppy8GmMDodtSnxPIxCoB8FImv1+MAfLI4AgsWvTq1SiMKll3Amzu1TPZPm8vfYItT/0wHbxeINsIH+WjXnQ+fiTzV+Ij46Yzcbg4OqZGUyiqaVfcNbTxiUvd/g/uohjypyLa5XRTomL4Kvxj3tIwr9Del/LmXr1XpdyWluammrwkDYqOsMUa/qYPeaJNfJqncEFCBtkd2naKJ9oBT+/oZk0KCIfjtqIRmvS5USTlZhs2LfdejBmMNCQUld5o2MH053T+CaoQh1/dLnTtP3pq9eyBT9DeULsyDAjOIoVmfiEvCS/ShK+2zSTLM05LHKVm9CkfSR0cGoC78yHJ+0Nw3ihgqAnltOnX/VWwUEfSjHJIK/rYEGdwEWhTsiXJWzgU11A8oR0RLBRngAO5LKrn23+2SXHjcqjIkugI3UpGh73zRkO4yPQU0yVmM7MFtj4F8N9uewYkrlUBuJdRaGnZp8eLlFMp9I9EKHBwWx9FHfm8r4sPkPT6Nt//RcCJVu58KYK/qieNmu2Yj/dCThnpVeFxhXGbFcB1+9P3WMPyJCpv7rUWQWOtsop6EY4j/M6JdW0M0auDixWxJRB3yg93DDZ8InkP7PtS3SX6p7TZsiTeX/PQRuLG7v8+qsPObyRmQ2gLoVUDj1G4NUCepcEHpDGspTVlewaP6kipCbCD9dLviTi2yz26/4+ritJ+bT6XB7Gdun+jOUBETlvT0AfAoARljEhtPF3MphSsBycoC0kkcJ9YIWYhDPGqH0EFyXxVB051BqGKJhuokelgdudZs2xQ2zuAHW+maDeMk++rznU63BuEPK4zvbafq3zewqPfe9vJIgEcg7aVMyQdiZNgJj6qIBRDU9iM94dRsSPZDxXd8Urx1jq0CwmFkf3OTLXObE+s+AjDOvPa1/TnOV+/tFhTeydz3Tmrauh+Qv69luLeOshSyqNchAB01rgU1R/WA3MjFpxMXXMryZr50sKLjfBEl8TOfSbbMmorw9znZnulgySgqlFNqEI+tCu29e46WZ427OvMU0ryct+kdXSX6nl4RnAXB9pcQgJdw6JUXHScEHolozqgKv1w2NmdCjpgzESIj9IZoxWcrhsj2C5NXKKP3LgkUqqqPB6hjjl2xn551yYauTjk304ablCndl7n13o+leGpMDNGkL246yf+evdgWRr7ItWedl+EW5me0Yi7w2kmVmCCoRS/9/XoOKgOD1Zg4puyVmWM0ByXH1YMB+Ym0UxA+7D9loG6WF79JcIWIx8hiGB+fdsjAKGFF3hCWheqmL9nNFQnVnMYLDPBHl51GM1q0FnZpJuCG/suKHqW7Oxle589Hyzn44BSkkAOSA59TXks5Qx3mbTWwel75ih6rIx4YfiEhYtHRi2+IspD21zfrsHsjLDwNWKPcKfe6SIIjqv3i7LaaEeO7+paHUYHbPqM9GZgtCju+ruE8ZS+mihzzrJQGkQG8dxLd9w4VU8seglPOJ8DizamZF78Ilpn/hBiNxQgyrYn/eTOSeSB4YqUWo4JKQFvEjNrfFdGMvNgWGwGAMB1A8nOGcRw37I32hhv8ioCXSrYuGZKY1D7FX8TSzLFBTmyadzF7dgjiUUQOYTjLQFUDFzY63CSvgVmkwHCdmEWOUXiEj6WhMDIpsZ36TBxJ2i/a3t0RdF6xV+uwW9hlh4FbLGMjohljUx9F8u22dd05jN5GafWCJapvfYwMqMMo0VUaFcIo3EB7/SjYd/52zz+yfVyu82GZ9jU4aiKg+O4NjsEljobu2oLdHACkzgOv43Lr2KCrt7GaoO0TP5ipcsjWfwM4x6a1blmQGYpk/Q4N13aBf9h38jMnWzCHGMEvf8Y02I/Pr+fL6MjajMABxJSZLGvkcBXLrKvwicmH+vyDZL2Jo074yJ3K05IeE+5NkYmpEWtzWF5qRXUHTWe5qIrQAZr4vkyeAPPEkcFx3uHzGxy0xTwk8tFpD7evqDSn9psknrDJc6qryIM+SjbcuFnUxQglGe7Dewj1kRLdatO61A3cHMYVAfnox3X6");
		playerAttrList.Add(attribute);
		
		attribute = new zenmetor.Telbeto.PlayerAttribute("mage_quest", "psDG1WxeKF2m8beNnVW0f9pAA+zzwawVPggSg1dQOYyS9j1i8OtnFklWF0dFEq5ApnBWw571I6YM9CoRgOplLQ==");
		playerAttrList.Add(attribute);
		
		attribute = new zenmetor.Telbeto.PlayerAttribute("account_shared", "VFGLrwgwUQfyXT2L2JyjHQfYQ+Xo6CQLeiCUEcFU1RQyvYvdvUyPN8fc8ABYWK4UXpOeV01x0LX3MP+HSK2Egep5RYpNg6jF6T8yAqK4DKfJkETzPtzHGvNIB/qyqLmeIIVxzkaM0Cq5DjzVdK3YijSLeVXJOOZVSSFZVJT6N4MvjhDiunx8MVhx/cAVDNSXrtZXWwT9osXzrvuqyc8d1bhVxLCbsup1HP4NPMzXRmNos/mhw1dwGl3zay/CTPuV79ye5JoVQuunv8WJXJkEeMCNU5HOpisA");
		playerAttrList.Add(attribute);
		
		zenmetor.Telbeto.Gluon.Instance.SetAttributes(id, playerAttrList, new zenmetor.Telbeto.SetAttributesMessage.OnResponse(OnCreatePlayer));
	}
	
	/// <summary>
	/// create player callback
	/// </summary>
	/// <param name="msg"></param>
	void OnCreatePlayer(zenmetor.Telbeto.SetAttributesMessage msg)
	{
		// Any status other than FAILURE is shown as success.
		if (msg.response.status == zenmetor.Telbeto.GluonResponseStatus.FAILURE)
		{
			_result = "create failed";
		}
		else
		{
			_result = "create success";
		}
	}



	/// <summary>
	/// Folds waves into five groups by wave index, then writes each group with SummaryToXml.
	/// </summary>
	void OutputWaveGroupTotal()
	{
		XmlDocument xmlDoc = new XmlDocument();
		XmlElement root = xmlDoc.CreateElement("root");
		xmlDoc.AppendChild(root);

		// round
		int maxRound = 5;
		int groupId;
		SortedList<int, Wave> list = new SortedList<int, Wave>();
		foreach (KeyValuePair<int, Wave> p in _waveList)
		{
			// With maxRound 5, wave 7 gives (6 % 5) + 1 = 2 and wave 10 gives (9 % 5) + 1 = 5.
			groupId = (p.Value.wave_index - 1) % maxRound + 1;

			if (list.ContainsKey(groupId))
			{
				// Here oldWave is the incoming wave, and newWave is the existing group aggregate
				// that receives its counts.
				Wave oldWave = p.Value;
				Wave newWave = list[groupId];

				newWave.enemyCount += oldWave.enemyCount;
				foreach (KeyValuePair<string, int> kv in oldWave.enemyStat)
				{
					if (newWave.enemyStat.ContainsKey(kv.Key))
					{
						newWave.enemyStat[kv.Key] += kv.Value;
					}
					else
					{
						newWave.enemyStat.Add(kv.Key, kv.Value);
					}
				}
			}
			else
			{
				// The first wave of a group seeds a copy, so the stored waves are never modified.
				Wave newWave = new Wave(groupId, p.Value);
				list.Add(groupId, newWave);
			}
		}

		foreach (KeyValuePair<int, Wave> p in list)
		{
			p.Value.SummaryToXml(xmlDoc, root);
		}

		// With prefix 140305, tower_0 and batch 2 this gives
		// 140305_wave_test_groupTotal_tower_0_batch2.xml, a path relative to the working
		// directory.
		string filePath = string.Format("{2}_wave_test_groupTotal_{0}_batch{1}.xml", _towerId, _batchIndex, _filePrefix);
		
		xmlDoc.Save(filePath);
	}

	/// <summary>
	/// Writes every collected wave with all its enemies and loot, in wave index order.
	/// </summary>
	void OutputWaveDetail()
	{
		XmlDocument xmlDoc = new XmlDocument();
		XmlElement root = xmlDoc.CreateElement("root");
		xmlDoc.AppendChild(root);

		foreach (KeyValuePair<int, Wave> p in _waveList)
		{
			p.Value.DetailToXml(xmlDoc, root);
		}

		string filePath = string.Format("{2}_wave_test_detail_{0}_batch{1}.xml", _towerId, _batchIndex, _filePrefix);
		
		xmlDoc.Save(filePath);
	}

	void OutputWaveSummary()
	{
		XmlDocument xmlDoc = new XmlDocument();
		XmlElement root = xmlDoc.CreateElement("root");
		xmlDoc.AppendChild(root);

		// The Total element is written before the per-wave summaries.
		AddWaveTotal(xmlDoc, root);

		foreach (KeyValuePair<int, Wave> p in _waveList)
		{
			p.Value.SummaryToXml(xmlDoc, root);
		}

		string filePath = string.Format("{2}_wave_test_summary_{0}_batch{1}.xml", _towerId, _batchIndex, _filePrefix);
		
		xmlDoc.Save(filePath);
	}

	/// <summary>
	/// Sums enemy counts and per-type tallies over every collected wave. Each ratio divides a
	/// type's total by the overall enemy count.
	/// </summary>
	void AddWaveTotal(XmlDocument doc, XmlElement root)
	{
		XmlElement xmlWave = doc.CreateElement("wave");
		xmlWave.SetAttribute("id", "Total");

		// total count
		int totalCount = 0;
		foreach (KeyValuePair<int, Wave> p in _waveList)
		{
			totalCount += p.Value.enemyCount;
		}
	
		xmlWave.SetAttribute("enemy_count", totalCount.ToString());
		
		for (BornPoint.EnemyType t = BornPoint.EnemyType.VeryEasy; t < BornPoint.EnemyType.Num; t++)
		{
			string key = t.ToString();
			string attrName = key + "_count";

			int count = 0;
			foreach (KeyValuePair<int, Wave> p in _waveList)
			{
				count += p.Value.enemyStat.ContainsKey(key) ? p.Value.enemyStat[key] : 0;
			}

			xmlWave.SetAttribute(attrName, count.ToString());
		}
		
		for (BornPoint.EnemyType t = BornPoint.EnemyType.VeryEasy; t < BornPoint.EnemyType.Num; t++)
		{
			string key = t.ToString();
			string attrName = key + "_ratio";

			int count = 0;
			foreach (KeyValuePair<int, Wave> p in _waveList)
			{
				count += p.Value.enemyStat.ContainsKey(key) ? p.Value.enemyStat[key] : 0;
			}
			
			// Multiplying by 1f makes the division floating point, so 30 of 120 enemies gives
			// 0.2500.
			xmlWave.SetAttribute(attrName, (count * 1f / totalCount).ToString("f4"));
		}

		root.AppendChild(xmlWave);
	}

	/// <summary>
	/// Groups loot by enemy id across all waves, writing elements sorted by id. The first sighting
	/// of an id creates its stat, and later ones import into it.
	/// </summary>
	void OutputLootSummary()
	{
		XmlDocument xmlDoc = new XmlDocument();
		XmlElement root = xmlDoc.CreateElement("root");
		xmlDoc.AppendChild(root);
		
		SortedDictionary<string, EnemyLootStat> stat = new SortedDictionary<string, EnemyLootStat>();
		foreach (KeyValuePair<int, Wave> p in _waveList)
		{
			foreach (Enemy enemy in p.Value.enemyList)
			{
				if (!stat.ContainsKey(enemy.id))
				{
					EnemyLootStat enemyLootStat = new EnemyLootStat(enemy);
					stat.Add(enemy.id, enemyLootStat);
				}
				else
				{
					stat[enemy.id].import(enemy);
				}

			}
		}

		foreach (KeyValuePair<string, EnemyLootStat> p in stat)
		{
			p.Value.ToXml(xmlDoc, root);
		}
		
		string filePath = string.Format("{2}_wave_test_loot_summary_{0}_batch{1}.xml", _towerId, _batchIndex, _filePrefix);
		
		xmlDoc.Save(filePath);
	}
}
