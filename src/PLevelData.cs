/// <summary>A level of a player class: the experience it takes to reach the next level.</summary>
[System.Serializable]
public class PLevelData
{
	public int _class;
	public int _level;
	public int _exp;
}
