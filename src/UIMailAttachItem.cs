/*
 * Shows one mail attachment slot. setupItem looks up the item's data, writes the count as "x" plus
 * the number, picks the background sprite by rarity level, flags the border when PvP power is
 * above zero, and swaps the icon texture, which OnDestroy releases.
 */
using UnityEngine;

public class UIMailAttachItem : MonoBehaviour {
    public UISprite     _bg;
    public UITexture    _icon;
    public UILabel      _count;
    public UISprite     _itemBorder;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void setupItem(string id, int count)
    {
        ItemData itemData = DataManager.Instance.GetItemData(id);
        _count.text = "x" + count;
        _bg.spriteName = UIGlobalSettings._colorSprites[itemData._rareLevel];
        UIUtils.SetBorder(_itemBorder, 0, itemData._pvpPower > 0);
        // The previous icon is released before loading because the read screen reuses these slots
        // for every mail.
        UIUtils.UnloadTexture(_icon);
        UIUtils.LoadTexture(_icon, itemData);
    }

    void OnDestroy()
    {
        UIUtils.UnloadTexture(_icon);
    }
}
