using UnityEngine;

/// <summary>
/// One cell of the gacha screen: an item the gacha can give, or gave, with its icon, rarity, count
/// and score against the item worn in its slot; a question mark for a secret one. A tap shows it.
/// </summary>
public class UIGachaItemHandle : MonoBehaviour
{
	public UITexture _icon;
	public UISprite _rareBg;
	public UILabel _name;
	public UILabel _count;
	/// <summary>Its score at the last fusion level, and how much more (or less) that is than the worn item's.</summary>
	public UILabel _score;
	public GameObject _question;
	/// <summary>The mark of the ten-draw's featured item.</summary>
	public GameObject _hitMark;
	public UIGachaHandler _parentUI;

	private GachaItemShowData _data;

	public void setup(GachaItemShowData data)
	{
		_data = data;
		_question.SetActive(data._isQuestion);
		_hitMark.SetActive(data._isHit || data._isHit2);
		bool known = !data._isQuestion && data._item != null && data._item._type != ItemType.NONE;
		_icon.gameObject.SetActive(known);
		_name.gameObject.SetActive(known);
		_count.gameObject.SetActive(known && data._count > 1);
		_score.gameObject.SetActive(known && data._max > 0);
		if (!known)
		{
			_icon.mainTexture = null;
			_rareBg.spriteName = "rare_bg_question";
			return;
		}
		_icon.mainTexture = data._tex;
		_rareBg.spriteName = "rare_bg_" + Mathf.Clamp(data._item._rareLevel, 0, (int)EnumRareLevel.max - 1);
		_name.text = Localization.instance.Get(data._item._nameIds);
		_count.text = "x" + data._count;
		_score.text = data._max + " (" + (data._compareMax >= 0 ? "+" : string.Empty) + data._compareMax + ")";
	}

	// A tap shows the item in the detail panel (a question mark shows the secret reward's panel).
	void OnClick()
	{
		if (_data == null || _parentUI == null)
		{
			return;
		}
		_parentUI.ShowItemDetail(_data._isQuestion ? null : _data._item);
	}
}
