/// <summary>What an item shown in a cell is, for its border: gear (equipment and materials).</summary>
public enum ItemCategory
{
	Gear,
}
