/// <summary>
/// One reward of the invite code: the item and count given when Times friends have entered the code.
/// Index is its place in the list shown; State tells whether it is reached.
/// </summary>
public class InviteCodeRewardInfo
{
	public enum STATE
	{
		NONE,
		CURRENT,
		COMPLETED,
	}

	public int Index { get; set; }
	public string Desc { get; set; }
	public int Times { get; set; }
	public string RewardItemID { get; set; }
	public int RewardItemCount { get; set; }
	public STATE State { get; set; }

	public InviteCodeRewardInfo(int index, string desc, int times, string rewardItemId, int rewardItemCount, STATE state)
	{
		Index = index;
		Desc = desc;
		Times = times;
		RewardItemID = rewardItemId;
		RewardItemCount = rewardItemCount;
		State = state;
	}
}
