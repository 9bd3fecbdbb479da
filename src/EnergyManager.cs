using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using zenmetor.Telbeto;

/// <summary>
/// The player's energy of each type ("normal" for the levels, "pvp", "tower" for the survival
/// mode), kept by the server: a point fills every next_point seconds up to max_point, and levels
/// spend it. The counters here follow the server's last answer and fill on as time goes.
/// </summary>
public class EnergyManager : MonoBehaviour
{
	/// <summary>One type's energy: its points, its most, the seconds a point takes and those spent on the next.</summary>
	public class EnergyCounter
	{
		public int energy_value;
		public int max_point;
		public float next_point;
		public float timer;
	}

	/// <summary>What a level costs: the energy type and the points, by difficulty.</summary>
	public class LevelEnergyInfo
	{
		public string[] energyType;
		public int[] energyCost;
	}

	public static EnergyManager Instance { get; private set; }

	private readonly Dictionary<string, EnergyCounter> _counters = new Dictionary<string, EnergyCounter>();

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		foreach (EnergyCounter counter in _counters.Values)
		{
			if (counter.energy_value >= counter.max_point)
			{
				counter.timer = 0;
				continue;
			}
			counter.timer += Time.deltaTime;
			while (counter.timer >= counter.next_point && counter.next_point > 0 && counter.energy_value < counter.max_point)
			{
				counter.timer -= counter.next_point;
				counter.energy_value++;
			}
		}
	}

	/// <summary>The type's counter, or null when the server has not told of it.</summary>
	public EnergyCounter GetEnergyCounter(string energyType)
	{
		EnergyCounter counter;
		return energyType != null && _counters.TryGetValue(energyType, out counter) ? counter : null;
	}

	/// <summary>Asks the server for the counters again.</summary>
	public void UpdateEnergyStorage()
	{
		Utils.CustomGameServerMessage("{\"messageType\":\"energy\",\"op_type\":\"get_energy\"}", GameManager.Instance.CGSID, delegate(CustomGameServerMessageMessage cgsmm)
		{
			if (cgsmm.succeeded)
			{
				SetEnergyStorage(Decode(cgsmm));
			}
		});
	}

	/// <summary>
	/// Asks the server what the level costs; callback gets it on the answer (null for a level that
	/// costs no energy, or when the server could not answer, whose error is shown). The counters are
	/// brought up to date with it.
	/// </summary>
	public void GetLevelEnergyInfo(string levelName, Action<LevelEnergyInfo> callback)
	{
		Hashtable request = new Hashtable();
		request["messageType"] = "energy";
		request["op_type"] = "level_info";
		request["level"] = levelName;
		Utils.CustomGameServerMessage(Zenmetor.Utils.EW3Json.jsonEncode(request), GameManager.Instance.CGSID, delegate(CustomGameServerMessageMessage cgsmm)
		{
			LevelEnergyInfo info = null;
			if (cgsmm.succeeded)
			{
				Hashtable reply = Decode(cgsmm);
				SetEnergyStorage(reply);
				Hashtable level = reply["level"] as Hashtable;
				if (level != null)
				{
					ArrayList types = (ArrayList)level["energy_type"];
					ArrayList costs = (ArrayList)level["energy_cost"];
					info = new LevelEnergyInfo();
					info.energyType = new string[types.Count];
					info.energyCost = new int[costs.Count];
					for (int i = 0; i < types.Count; i++)
					{
						info.energyType[i] = (string)types[i];
					}
					for (int i = 0; i < costs.Count; i++)
					{
						info.energyCost[i] = Convert.ToInt32(costs[i]);
					}
				}
			}
			else
			{
				UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(Utils.GetCGSErrorCode(cgsmm.response.payload));
			}
			if (callback != null)
			{
				callback(info);
			}
		});
	}

	/// <summary>
	/// Asks the server to start the level at the difficulty, which spends what it costs; done hears
	/// whether it did (a refusal's error, such as too little energy, is shown).
	/// </summary>
	public void StartLevel(string levelName, int difficulty, Action<bool> done)
	{
		Hashtable request = new Hashtable();
		request["messageType"] = "energy";
		request["op_type"] = "start_level";
		request["level"] = levelName;
		request["difficulty"] = difficulty;
		Utils.CustomGameServerMessage(Zenmetor.Utils.EW3Json.jsonEncode(request), GameManager.Instance.CGSID, delegate(CustomGameServerMessageMessage cgsmm)
		{
			if (cgsmm.succeeded)
			{
				SetEnergyStorage(Decode(cgsmm));
			}
			else
			{
				UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(Utils.GetCGSErrorCode(cgsmm.response.payload));
			}
			if (done != null)
			{
				done(cgsmm.succeeded);
			}
		});
	}

	/// <summary>Fills the type up for hc on the server; done hears whether it did.</summary>
	public void Refill(string energyType, Action<bool> done)
	{
		Hashtable request = new Hashtable();
		request["messageType"] = "energy";
		request["op_type"] = "refill";
		request["type"] = energyType;
		Utils.CustomGameServerMessage(Zenmetor.Utils.EW3Json.jsonEncode(request), GameManager.Instance.CGSID, delegate(CustomGameServerMessageMessage cgsmm)
		{
			if (cgsmm.succeeded)
			{
				Hashtable reply = Decode(cgsmm);
				SetEnergyStorage(reply);
				GameManager.Instance.ParseCommonReward(reply);
			}
			else
			{
				UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(Utils.GetCGSErrorCode(cgsmm.response.payload));
			}
			if (done != null)
			{
				done(cgsmm.succeeded);
			}
		});
	}

	/// <summary>Takes the counters of a server reply's "energy" ({type: {"value", "max", "next_point", "timer"}}).</summary>
	public void SetEnergyStorage(Hashtable reply)
	{
		Hashtable energy = reply == null ? null : reply["energy"] as Hashtable;
		if (energy == null)
		{
			return;
		}
		foreach (DictionaryEntry entry in energy)
		{
			Hashtable data = (Hashtable)entry.Value;
			EnergyCounter counter = GetEnergyCounter((string)entry.Key);
			if (counter == null)
			{
				counter = new EnergyCounter();
				_counters[(string)entry.Key] = counter;
			}
			counter.energy_value = Convert.ToInt32(data["value"]);
			counter.max_point = Convert.ToInt32(data["max"]);
			counter.next_point = Convert.ToSingle(data["next_point"]);
			counter.timer = Convert.ToSingle(data["timer"]);
		}
	}

	private static Hashtable Decode(CustomGameServerMessageMessage cgsmm)
	{
		return Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload as string) as Hashtable;
	}
}
