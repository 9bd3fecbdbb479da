/// <summary>
/// The game modes by their world-map names: the story is the single-player game
/// (GameManager.EW_GAME_MODE.SINGLE).
/// </summary>
public static class WMGameMode
{
	public const GameManager.EW_GAME_MODE Story = GameManager.EW_GAME_MODE.SINGLE;
}
