/// <summary>The player's invite code: whether invites are on, the code, and its uses so far and left.</summary>
public class InviteCodeInfo
{
	public bool SwtichOn { get; set; }
	public bool HasCode { get; set; }
	public string Code { get; set; }
	public int UseTimes { get; set; }
	public int RemainTimes { get; set; }
}
