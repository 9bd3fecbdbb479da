using System.Collections.Generic;

/// <summary>The names of the player attributes the game asks the server for.</summary>
public static class GluonPlayerAttributes
{
	/// <summary>What is shown of a player looked up: guild, last login, and each class's level and gear score.</summary>
	public static List<string> GetAttributesForSearch()
	{
		return new List<string> { EWPlayerInfo.ATTR_GUILD_NAME, EWPlayerInfo.ATTR_LOGIN_TIME, EWPlayerInfo.ATTR_PROFILE };
	}
}
