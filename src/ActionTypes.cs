/// <summary>
/// The player's actions that a tournament can score; the name is what a request sends as its
/// "vp_action".
/// </summary>
public enum ActionTypes
{
	FUSION,
}
