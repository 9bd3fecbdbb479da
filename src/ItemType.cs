/// <summary>The kinds of items.</summary>
public enum ItemType
{
	NONE,
	EQUIPMENT,
	Drill,
	Drug,
	Rune,
	Gem,
	Token,
	ITEMTYPE_CHARACTER,
}
