/// <summary>The level states the character selection asks about, as EW_LEVEL_STATE values.</summary>
public static class ELevelState
{
	/// <summary>A level opened to the player: unlocked, or passed.</summary>
	public const EW_LEVEL_STATE Opened = EW_LEVEL_STATE.NEW_UNLOCK;
}
