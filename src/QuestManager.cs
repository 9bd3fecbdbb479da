using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using zenmetor.Telbeto;

/// <summary>
/// Counts the player's progress toward each kind of quest target, and holds the quests the player
/// is on, as the server keeps them (the player's "quests" attribute).
/// </summary>
public class QuestManager : MonoBehaviour
{
	private const string ATTR_QUESTS = "quests";

	public static QuestManager instance { get; private set; }

	/// <summary>Whether the quests have come from the server.</summary>
	public bool HasSyncedWithServer { get; private set; }

	/// <summary>Counts the quests as not yet come from the server, so they are taken again.</summary>
	public void ResetSyncTime()
	{
		HasSyncedWithServer = false;
	}

	private readonly Dictionary<QuestTargetType, int> _progress = new Dictionary<QuestTargetType, int>();
	private readonly List<QuestProgress> _quests = new List<QuestProgress>();

	void Awake()
	{
		instance = this;
	}

	/// <summary>Adds amount to the progress of that kind of target (target names which one, if any).</summary>
	public void UpdateQuests(QuestTargetType type, object target, int amount)
	{
		int progress;
		_progress.TryGetValue(type, out progress);
		_progress[type] = progress + amount;
	}

	/// <summary>
	/// Takes the player's quests from the server (the attribute as AccountProfile.GetArrayListFromList
	/// writes them), then calls back whether or not they came.
	/// </summary>
	public void CheckToActivateQuests(Action onDone)
	{
		Gluon.Instance.GetAttributes(Gluon.Instance.playerInfo.playerId, new List<string> { ATTR_QUESTS }, delegate(GetAttributesMessage message)
		{
			if (message.succeeded)
			{
				Hashtable quests = message.response.attributes.Count == 0 ? null : Zenmetor.Utils.EW3Json.jsonDecode(message.response.attributes[0].value) as Hashtable;
				AccountProfile.FillQuestProgressList(_quests, quests);
				HasSyncedWithServer = true;
			}
			if (onDone != null)
			{
				onDone();
			}
		});
	}

	/// <summary>The quests whose targets are all reached, waiting for their rewards to be claimed.</summary>
	public int GetCompletedQuestCount()
	{
		return _quests.FindAll(quest => quest.target_progress_list.TrueForAll(target => target.actual_amount >= target.required_amount)).Count;
	}

	/// <summary>The quests the player has not looked at yet.</summary>
	public int GetNewQuestCount()
	{
		return _quests.FindAll(quest => !quest.viewed).Count;
	}
}
