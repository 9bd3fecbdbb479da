/// <summary>A level of a player class, as the classes' level list holds it.</summary>
[System.Serializable]
public class PLevelData
{
	public int _class;
	public int _level;
}
