using UnityEngine;

/// <summary>Settings the screens share: the background sprite and the text colour of each rarity.</summary>
public class UIGlobalSettings
{
	/// <summary>The text colours, in rarity order, then the legend colour of special rewards.</summary>
	public enum COLOR_ENUM
	{
		COLOR_WHITE,
		COLOR_GREEN,
		COLOR_BLUE,
		COLOR_PURPLE,
		COLOR_ORANGE,
		COLOR_LEGEND,
	}

	private static readonly UIGlobalSettings _instance = new UIGlobalSettings();
	public static UIGlobalSettings Instance { get { return _instance; } }

	public static readonly string[] _colorSprites = { "bg_white", "bg_green", "bg_blue", "bg_purple", "bg_orange" };

	/// <summary>A colour for each COLOR_ENUM value.</summary>
	public Color[] _colors =
	{
		new Color(1f, 1f, 1f),
		new Color(0.3f, 0.9f, 0.3f),
		new Color(0.3f, 0.6f, 1f),
		new Color(0.75f, 0.4f, 1f),
		new Color(1f, 0.6f, 0.1f),
		new Color(1f, 0.85f, 0.2f),
	};

	public Color GetColorByEnum(COLOR_ENUM colorEnum)
	{
		return _colors[(int)colorEnum];
	}

	/// <summary>The colour of a rarity (EnumRareLevel), which COLOR_ENUM follows.</summary>
	public Color GetColorByEnum(int rareLevel)
	{
		return GetColorByEnum((COLOR_ENUM)rareLevel);
	}
}
