/// <summary>Constants the game shares.</summary>
public static class EW_CONST
{
	/// <summary>The gacha token items, counted on the profile rather than in the inventory.</summary>
	public static readonly string[] k_token_names = { "token_wood", "token_iron", "token_gold" };

	/// <summary>The player classes' names, by role index (EW_PLAYER_CLASS order).</summary>
	public static readonly string[] ROLE_NAMES = { "Mage", "Warrior", "Monk" };
}
