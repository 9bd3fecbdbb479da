using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>Helpers for the item widgets: their icons, borders, attribute lines and rune socket.</summary>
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

	/// <summary>A rune's icon, as its item shows it.</summary>
	public static void LoadRuneTexture(UITexture texture, ItemData runeItemData)
	{
		LoadTexture(texture, runeItemData);
	}

	/// <summary>The art at the asset path; not in the project, so a blank texture named after the file.</summary>
	public static void LoadTexture(UITexture texture, string path)
	{
		texture.mainTexture = new Texture { name = Path.GetFileNameWithoutExtension(path) };
	}

	public static void UnloadTexture(UITexture texture)
	{
		texture.mainTexture = null;
	}

	/// <summary>The border of an item: PvP items have their own.</summary>
	public static void SetBorder(UISprite border, int style, bool for_pvp)
	{
		border.spriteName = for_pvp ? "border_pvp" : "border_" + style;
	}

	/// <summary>The border of an item cell by what the item is: PvP items have their own.</summary>
	public static void SetBorder(UISprite border, ItemCategory category, ItemType type, bool for_pvp)
	{
		border.spriteName = for_pvp ? "border_pvp" : "border_" + category.ToString().ToLower() + "_" + type.ToString().ToLower();
	}

	/// <summary>A battle's time as minutes and seconds, "mm:ss" (whole seconds, the fraction dropped).</summary>
	public static string GetBattleTimerString(float seconds)
	{
		int whole = Mathf.Max(0, (int)seconds);
		return string.Format("{0:00}:{1:00}", whole / 60, whole % 60);
	}

	/// <summary>Whether the item is equipment made for PvP (it has PvP power).</summary>
	public static bool IsPvpEquipment(ItemData itemData)
	{
		return itemData != null && itemData._type == ItemType.EQUIPMENT && itemData._pvpPower > 0;
	}

	/// <summary>The screen's width, which the store screens fit their lists to.</summary>
	public static int GetScreenWidth()
	{
		return Screen.width;
	}

	/// <summary>Only equipment evolves.</summary>
	public static bool IsCanEvolution(ItemType type)
	{
		return type == ItemType.EQUIPMENT;
	}

	/// <summary>
	/// One line a label, in order; lines beyond the labels are not shown, and the labels left over
	/// are emptied and hidden.
	/// </summary>
	public static void DrawText(UILabel[] labels, List<string> lines)
	{
		for (int i = 0; i < labels.Length; ++i)
		{
			bool used = i < lines.Count;
			labels[i].text = used ? lines[i] : string.Empty;
			labels[i].gameObject.SetActive(used);
		}
	}

	/// <summary>
	/// One line a label, in order; lines beyond the labels go on the last label on new lines, and
	/// the labels left over are emptied and hidden.
	/// </summary>
	public static void DrawTextChangeLine(UILabel[] labels, List<string> lines)
	{
		for (int i = 0; i < labels.Length; ++i)
		{
			if (i < lines.Count)
			{
				bool last = i == labels.Length - 1;
				labels[i].text = last ? string.Join("\n", lines.GetRange(i, lines.Count - i).ToArray()) : lines[i];
				labels[i].gameObject.SetActive(true);
			}
			else
			{
				labels[i].text = string.Empty;
				labels[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Shows the item's socket when it has one, and in it the icon of its rune when one is
	/// socketed; the label, when given, gets the rune's attributes.
	/// </summary>
	public static void RefreshRune(ItemInventory itemInventory, GameObject socket, UITexture runeIcon, UILabel runeAttribute = null)
	{
		socket.SetActive(itemInventory._socketState > 0);
		bool hasRune = itemInventory._socketState == 2;
		runeIcon.gameObject.SetActive(hasRune);
		runeIcon.mainTexture = hasRune ? LoadTexture(DataManager.Instance.GetItemData(itemInventory._runeItemId)) : null;
		if (runeAttribute != null)
		{
			runeAttribute.text = itemInventory.GetRuneAttributeString();
		}
	}
}
