/// <summary>Settings the screens share: the background sprite of each rarity.</summary>
public static class UIGlobalSettings
{
	public static readonly string[] _colorSprites = { "bg_white", "bg_green", "bg_blue", "bg_purple", "bg_orange" };
}
