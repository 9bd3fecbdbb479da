using UnityEngine;

/// <summary>
/// One gacha in the gacha screen's list: its picture, name and the price of a draw, with its
/// promotion or first-of-the-day price; a tap enters it. Also the gacha's price rules, which the
/// gacha's own page shares.
/// </summary>
public class UIGachaItem : MonoBehaviour
{
	public UITexture _icon;
	public UILabel _name;
	public UILabel _price;
	/// <summary>The promotion or first-of-the-day offer, shown while one holds.</summary>
	public UILabel _discountText;

	private UIGacha _home;
	private GachaItem _gachaItem;

	public GachaItem Item
	{
		get { return _gachaItem; }
	}

	/// <summary>Whether the gacha's promotion window (Pacific time) holds now.</summary>
	public static bool IsPromotion(GachaItem gi)
	{
		if (string.IsNullOrEmpty(gi._promotionStartTime) || string.IsNullOrEmpty(gi._promotionEndTime))
		{
			return false;
		}
		return TimeUtils.IsBetweenTime(TimeUtils.GetPSTDateTime(), gi._promotionStartTime, gi._promotionEndTime);
	}

	/// <summary>The time the promotion has left, hh:mm:ss.</summary>
	public static string GetPromotionLeftTime(GachaItem gi)
	{
		return TimeUtils.GetSurplusTimeString1(TimeUtils.ConvertFromStringWithSplit(gi._promotionEndTime, " -:,"));
	}

	/// <summary>The part of the full price the promotion asks for a draw (count 1) or ten (count 10), e.g. 0.8.</summary>
	public static float GetPromotionDiscount(GachaItem gi, int count)
	{
		return count == 1 ? Part(gi._cost_1_hc_discount, gi._cost_1_hc) : Part(gi._cost_10_hc_discount, gi._cost_10_hc);
	}

	/// <summary>The promotion's text: its time left and the part of the price asked, e.g. "80%".</summary>
	public static string GetPromotionDiscountText(string leftTime, float discount)
	{
		return string.Format(Localization.instance.Get("IDS_GACHA_PROMOTION_DISCOUNT"), leftTime, Mathf.RoundToInt(discount * 100f) + "%");
	}

	/// <summary>
	/// Whether the first draw of that kind today (count 1 or 10) goes at its first-of-the-day price:
	/// the gacha has one and the player has not used it today.
	/// </summary>
	public static bool IsDailyDiscount(GachaItem gi, int count)
	{
		int price = count == 1 ? gi._1st_cost_1_hc : gi._1st_cost_10_hc;
		return price > 0 && PlayerInfoManager.Singleton.AccountProfile.HasGachaDiscount(gi._cost_10_itemId, count);
	}

	/// <summary>The part of the full price the first-of-the-day price asks, e.g. 0.5.</summary>
	public static float GetDailyDiscount(GachaItem gi, int count)
	{
		return count == 1 ? Part(gi._1st_cost_1_hc, gi._cost_1_hc) : Part(gi._1st_cost_10_hc, gi._cost_10_hc);
	}

	public static string GetDailyDiscountText(float discount)
	{
		return string.Format(Localization.instance.Get("IDS_GACHA_DAILY_DISCOUNT"), Mathf.RoundToInt(discount * 100f) + "%");
	}

	private static float Part(int price, int fullPrice)
	{
		return fullPrice > 0 ? (float)price / fullPrice : 1f;
	}

	public void setup(GachaItem gi, UIGacha home)
	{
		_gachaItem = gi;
		_home = home;
		_name.text = Localization.instance.Get(gi._nameIds);
		UIUtils.LoadTexture(_icon, "Assets/UI/bundle/Gacha/" + gi._iconName + ".png");
		_discountText.gameObject.SetActive(false);
		int tokens = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.getGachaTokenAmount(gi._cost_1_itemId);
		if (gi._cost_1_itemCount > 0 && (tokens >= gi._cost_1_itemCount || gi._cost_1_hc <= 0))
		{
			_price.text = string.Format(Localization.instance.Get("IDS_GACHA_PRICE_TOKEN"), gi._cost_1_itemCount, Localization.instance.Get(DataManager.Instance.GetItemData(gi._cost_1_itemId)._nameIds));
		}
		else if (IsPromotion(gi))
		{
			_price.text = string.Format(Localization.instance.Get("IDS_GACHA_PRICE_HC"), gi._cost_1_hc_discount);
			_discountText.text = GetPromotionDiscountText(GetPromotionLeftTime(gi), GetPromotionDiscount(gi, 1));
			_discountText.gameObject.SetActive(true);
		}
		else if (IsDailyDiscount(gi, 1))
		{
			_price.text = string.Format(Localization.instance.Get("IDS_GACHA_PRICE_HC"), gi._1st_cost_1_hc);
			_discountText.text = GetDailyDiscountText(GetDailyDiscount(gi, 1));
			_discountText.gameObject.SetActive(true);
		}
		else
		{
			_price.text = string.Format(Localization.instance.Get("IDS_GACHA_PRICE_HC"), gi._cost_1_hc);
		}
	}

	// A tap enters the gacha.
	void OnClick()
	{
		_home.EnterGacha(_gachaItem);
	}
}
