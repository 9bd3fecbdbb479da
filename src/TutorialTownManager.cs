using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The town's tutorial steps (buying in the store, ...): each step's state on the class's profile, kept
/// in the save data (1 under way, which the step's screen reads to begin its own tutorial; 2 done), and
/// the step the town shows, with its arrow and tip, until the player does it.
/// </summary>
public class TutorialTownManager : MonoBehaviour
{
	public const string _town_equip_10 = "town_equip_10";
	public const string _town_buy_20 = "town_buy_20";
	public const string _town_map_30 = "town_map_30";
	public const string _town_quest_40 = "town_quest_40";
	public const string _town_quest_41 = "town_quest_41";
	public const string _town_skill_50 = "town_skill_50";
	public const string _town_starter_51 = "town_starter_51";
	public const string _town_quest_52 = "town_quest_52";
	public const string _town_fusion_60 = "town_fusion_60";
	public const string _town_quest_61 = "town_quest_61";
	public const string _town_evolution_70 = "town_evolution_70";
	public const string _town_gacha_80 = "town_gacha_80";
	public const string _town_nickName_90 = "town_nickName_90";

	private static readonly string[] STEPS = { _town_buy_20, _town_fusion_60 };

	public static TutorialTownManager Instance { get; private set; }

	/// <summary>The town screen while it is up, and whether it shows a step.</summary>
	public UITownHome _uITownHome;
	public bool _inTutorialFlag;

	private string _activeTutorial;

	void Awake()
	{
		Instance = this;
	}

	private static Dictionary<string, int> States
	{
		get { return PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._tutorialStates; }
	}

	private bool IsFinished(string step)
	{
		return PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetTutorialState(step) == 2;
	}

	public void TryFinishTutorialTown(string step)
	{
		States[step] = 2;
	}

	public bool IfAllTutorialHaveFinish()
	{
		foreach (string step in STEPS)
		{
			if (!IsFinished(step))
			{
				return false;
			}
		}
		return true;
	}

	public void InitTownCompoment(UITownHome town)
	{
		_uITownHome = town;
	}

	/// <summary>The town shows no step until CheckIfStartTutorial.</summary>
	public void ResetActiveTutorial()
	{
		_activeTutorial = null;
		_inTutorialFlag = false;
	}

	/// <summary>Shows the first step not finished yet on the town, unless one is showing.</summary>
	public void CheckIfStartTutorial()
	{
		if (_inTutorialFlag || _uITownHome == null)
		{
			return;
		}
		foreach (string step in STEPS)
		{
			if (!IsFinished(step))
			{
				_activeTutorial = step;
				_inTutorialFlag = true;
				States[step] = 1;
				_uITownHome.DoStartTutorialTown(step);
				return;
			}
		}
	}

	/// <summary>
	/// The step's tip ("IDS_TU_" and its id), and the mask that leaves only the button its arrow
	/// points at. The steps end on their screens' actions, not on an event.
	/// </summary>
	public TutorialTown GetTutorialTown(string tutorialId)
	{
		TutorialTown step = new TutorialTown();
		step._tipIds = "IDS_TU_" + tutorialId.ToUpperInvariant();
		step._isOpen = false;
		return step;
	}

	/// <summary>An event of the game: the step showing on the town ends if it waits for that event.</summary>
	public void FinishTutorialEvent(string param, TutorialEventType type)
	{
		if (!_inTutorialFlag || GetTutorialTown(_activeTutorial)._finishEvent != type)
		{
			return;
		}
		TryFinishTutorialTown(_activeTutorial);
		if (_uITownHome != null)
		{
			_uITownHome.DoFinishTutorialTown(_activeTutorial);
		}
		ResetActiveTutorial();
	}

	/// <summary>Saves the account after a step, the tutorials' states with it (and its upload).</summary>
	public void SaveAfterCompleteTutorial()
	{
		PlayerInfoManager.Singleton.SaveGameData();
	}
}
