using UnityEngine;

/// <summary>Draws the portrait of a player's hero; the art is not in the project, so a blank of its name.</summary>
public class HeroIconRenderer
{
	private static HeroIconRenderer _singleton;

	public static HeroIconRenderer Singleton
	{
		get { return _singleton ?? (_singleton = new HeroIconRenderer()); }
	}

	public Texture GetIconByPlayerInfo(EWPlayerInfo info)
	{
		return new Texture { name = "hero_" + (EW_PLAYER_CLASS)info._class + "_" + info.CurrentLevel };
	}
}
