using UnityEngine;

/// <summary>
/// The world map screen: a cell for each level on the map (0, the campaign: the levels' config, those
/// available), with its state on the player's profile. A tap on a cell picks its level at the first
/// difficulty and opens the level's screen over the map (which refuses a locked one); the cell's loot
/// button shows what the level may drop; back goes to the town.
/// </summary>
public class WorldMapHome : MonoBehaviour
{
	public UIGrid _grid;
	public GameObject _levelPrefab;

	void OnInitialize()
	{
		foreach (LevelData level in LevelManager.Singleton.LevelsConfig._levels)
		{
			if (!level._available)
			{
				continue;
			}
			GameObject cell = NGUITools.AddChild(_grid.gameObject, _levelPrefab);
			cell.name = level._level;
			cell.transform.Find("Name").GetComponent<UILabel>().text = Localization.instance.Get(level._levelNameIDS);
			cell.transform.Find("State").GetComponent<UILabel>().text = LevelManager.Singleton.GetLevelState(level._level).ToString();
		}
		_grid.Reposition();
	}

	private static void PickLevel(string levelName)
	{
		WorldMapController.LevelName = levelName;
		WorldMapController.DifficultyLevel = 0;
	}

	void OnLevelClick(GameObject cell)
	{
		PickLevel(cell.name);
		UIManager.Instance.OpenUI("EnterLevel");
	}

	void OnLootClick(GameObject button)
	{
		PickLevel(button.transform.parent.name);
		UIManager.Instance.OpenUI("LevelLootPreview");
	}

	void OnBack()
	{
		UIManager.Instance.CloseUI("WorldMapHome");
		UIManager.Instance.OpenUI("TownHome");
	}
}
