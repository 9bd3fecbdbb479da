/// <summary>
/// One reward of a tournament: the item (or "money", "hard_currency"), how many, and the class it is
/// for ("all", or a class name in lower case: "mage", "warrior", "monk").
/// </summary>
public class TournamentReward
{
	public string _itemId;
	public string _itemCount;
	public string _itemClass;
}
