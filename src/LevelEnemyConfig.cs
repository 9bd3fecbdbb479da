/// <summary>The enemies a level places on its map (the map editor's data; the maps are not in the project).</summary>
[System.Serializable]
public class LevelEnemyConfig
{
}
