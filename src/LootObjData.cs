/// <summary>A drop of an enemy: the item id ("money" for soft currency) and how many.</summary>
[System.Serializable]
public class LootObjData
{
	public string _lootId;
	public int _lootCount;
}
