/// <summary>The player classes, in the order of the account's profiles.</summary>
public enum EW_PLAYER_CLASS
{
	CLASS_MAGE,
	CLASS_WARRIOR,
	CLASS_MONK,
}
