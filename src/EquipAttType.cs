/// <summary>The stats an item attribute can raise.</summary>
public enum EquipAttType
{
	attack,
	defense,
	hp,
	mp,
	critical,
}
