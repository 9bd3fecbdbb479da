/// <summary>One target of a quest: what is counted, how many so far and how many are needed.</summary>
public class QuestTargetProgress
{
	public QuestTargetType target_type;
	public string target_id;
	public int actual_amount;
	public int required_amount;
	public string target_var1;
}
