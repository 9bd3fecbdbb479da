using System;

/// <summary>
/// One gacha of the gacha screen: the group its items are drawn from, and what one draw and ten
/// draws cost, in tokens or hard currency, with their promotion and first-of-the-day prices.
/// </summary>
[Serializable]
public class GachaItem
{
	public string _id;
	/// <summary>The tab of the gacha screen that lists it: "gear" or "rune".</summary>
	public string _category;
	public string _nameIds;
	/// <summary>Its picture: Assets/UI/bundle/Gacha/(name).png.</summary>
	public string _iconName;
	/// <summary>The id the analytics events name it by.</summary>
	public string _kontagentId;
	/// <summary>The group its draws come from, which the gacha also shows.</summary>
	public string _chase_group;
	/// <summary>The group of the featured item of its ten-draw, and of the mystery reward; "0" for none.</summary>
	public string _hitGroup = "0";
	public string _hitGroup2 = "0";
	/// <summary>The token a draw takes, and the icon shown for it.</summary>
	public string _cost_1_itemId;
	public int _cost_1_itemCount;
	public string _cost_10_itemId;
	public int _cost_10_itemCount;
	public string _cost_itemIcon;
	/// <summary>Its hard currency prices; 0 when it is paid in tokens only.</summary>
	public int _cost_1_hc;
	public int _cost_10_hc;
	public int _cost_10_sc;
	/// <summary>The prices within the promotion window, "yyyy-MM-dd HH:mm:ss" Pacific time (empty for none).</summary>
	public int _cost_1_hc_discount;
	public int _cost_10_hc_discount;
	public string _promotionStartTime = string.Empty;
	public string _promotionEndTime = string.Empty;
	/// <summary>The prices of the first draw of each kind a day (0 for none).</summary>
	public int _1st_cost_1_hc;
	public int _1st_cost_10_hc;
	/// <summary>Its token is hard currency itself: no token count is shown.</summary>
	public bool _isHCToken;
}
