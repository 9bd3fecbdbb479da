/// <summary>Constants the game shares.</summary>
public static class EW_CONST
{
	/// <summary>The gacha token items, counted on the profile rather than in the inventory.</summary>
	public static readonly string[] k_token_names = { "token_wood", "token_iron", "token_gold" };

	/// <summary>The largest currency amount the screens show; a larger balance shows as this.</summary>
	public const int MAX_CURRENCY_VALUE_FOR_DISPLAY = 9999999;

	/// <summary>The player classes' names, by role index (EW_PLAYER_CLASS order).</summary>
	public static readonly string[] ROLE_NAMES = { "Mage", "Warrior", "Monk" };

	/// <summary>The localization keys of the player classes' names, by role index.</summary>
	public static readonly string[] ROLE_NAME_KEYS = { "IDS_CLASS_MAGE", "IDS_CLASS_WARRIOR", "IDS_CLASS_MONK" };

	/// <summary>The localization keys of the difficulty levels' names, by difficulty (0 the first).</summary>
	public static readonly string[] k_difficulty_level_names = { "IDS_DIFFICULTY_NORMAL", "IDS_DIFFICULTY_HARD", "IDS_DIFFICULTY_HELL" };
}
