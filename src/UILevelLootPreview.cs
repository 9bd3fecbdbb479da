/*
 * Fills a scrolling grid with one loot cell per valid entry of the level and difficulty currently
 * chosen on the world map. OnInitialize reads that choice and stops if no loot data exists for it.
 * Otherwise it empties the grid and rebuilds it. Cells get no parent screen, so holding one here
 * opens no detail.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILevelLootPreview : MonoBehaviour
{
    public GameObject lootItemPrefab;
    public UIGrid grid;
    public UIScrollBar scrollBar;

    // based on selected Board & Difficulty
    private string levelName;
    private int levelDifficulty;

    private Dictionary<string, LevelLootData> levelLootDataDict { get { return LevelManager.Singleton._levelLootData.dataDict; } }
    /// <summary>
    /// This property is looked up again on every access rather than cached.
    /// </summary>
    private LevelLootData curLevelLootData { get { return LevelManager.Singleton.GetLevelLootData(levelName, levelDifficulty); } }


    #region Unity Build_In
    void Awake()
    {
    }

	void OnDestroy()
	{
    }

    void Start()
    {
    }

    void Update()
    {
    }
    #endregion

    #region Init UI
    void OnInitialize()
    {
        levelName = WorldMapController.LevelName;
        levelDifficulty = WorldMapController.DifficultyLevel;

        // With no data, the grid keeps whatever children it already had.
        if (curLevelLootData == null)
            return;

        ClearLootGrid();
        RefreshLootGrid();
    }

    void ClearLootGrid()
    {
        // Children are copied out first, because detaching them while enumerating grid.transform
        // would change the collection being iterated.
        List<Transform> rmList = new List<Transform>();
        foreach (Transform trans in grid.transform)
        {
            rmList.Add(trans);
        }

        foreach (Transform trans in rmList)
        {
            // Detaching first takes the child out of the grid at once, since Unity destroys
            // objects only at the end of the frame.
            trans.parent = null;
            NGUITools.Destroy(trans.gameObject);
        }
    }

    void RefreshLootGrid()
    {
        foreach (LevelLootItemData levelLootItemData in curLevelLootData.lootItemDataDict.Values)
        {
            if (!levelLootItemData.Valid)
                continue;
            
            GameObject lootItemObj = NGUITools.AddChild(grid.gameObject, lootItemPrefab, true);
            UILevelLootItem lootItem = lootItemObj.GetComponent<UILevelLootItem>();
            lootItemObj.name = "loot_item_" + levelLootItemData.itemID;
            lootItem.SetData(levelLootItemData, null);
        }

        grid.Reposition();
        // The scroll bar returns to the start of the rebuilt list.
        scrollBar.scrollValue = 0;
    }
    #endregion

    #region UI Event Handlers
    void OnBackBtnClicked()
    {
        UIManager.Instance.CloseUI("LevelLootPreview");
    }
    #endregion
}
