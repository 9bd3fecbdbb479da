using zenmetor.Telbeto;

/// <summary>The custom game server reply statuses the game tests for: Continue means it went through.</summary>
public static class CGSStatusCode
{
	public const GluonResponseStatus Continue = GluonResponseStatus.SUCCESS;
}
