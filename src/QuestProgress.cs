using System.Collections.Generic;

/// <summary>A quest the player is on: whether it was seen, and the progress of each target.</summary>
public class QuestProgress
{
	public int quest_id;
	public bool viewed;
	public List<QuestTargetProgress> target_progress_list = new List<QuestTargetProgress>();
}
