using UnityEngine;
using System.Collections.Generic;

/// <summary>Counts the player's progress toward each kind of quest target.</summary>
public class QuestManager : MonoBehaviour
{
	public static QuestManager instance { get; private set; }

	private readonly Dictionary<QuestTargetType, int> _progress = new Dictionary<QuestTargetType, int>();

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

	public int GetProgress(QuestTargetType type)
	{
		int progress;
		return _progress.TryGetValue(type, out progress) ? progress : 0;
	}
}
