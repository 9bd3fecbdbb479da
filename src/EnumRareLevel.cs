/// <summary>Item rarity, from the commonest; max (and num) count the levels.</summary>
public enum EnumRareLevel
{
	white,
	green,
	blue,
	purple,
	orange,
	max,
	num = max,
}
