using UnityEngine;

/// <summary>Helpers for the item widgets: their icons and borders.</summary>
public static class UIUtils
{
	/// <summary>The item's icon; the art is not in the project, so a blank texture named after it.</summary>
	public static Texture LoadTexture(ItemData itemData)
	{
		return new Texture { name = "icon_" + itemData._id };
	}

	public static void LoadTexture(UITexture texture, ItemData itemData)
	{
		texture.mainTexture = LoadTexture(itemData);
	}

	public static void UnloadTexture(UITexture texture)
	{
		texture.mainTexture = null;
	}

	/// <summary>The border of an item: PvP items have their own.</summary>
	public static void SetBorder(UISprite border, int style, bool forPvp)
	{
		border.spriteName = forPvp ? "border_pvp" : "border_" + style;
	}
}
