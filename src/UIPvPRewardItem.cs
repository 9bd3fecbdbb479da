/*
 * Sets up one row of a PvP reward list from a TournamentReward, its AP threshold and the row's
 * state (reached, next or still to come). SetData picks one of five layouts by reward kind: token,
 * drill or rune items; the "money" soft currency; "hard_currency"; drug items; or any other item.
 * Each layout shows or hides the icon, currency icons, border and background. It then tints the
 * row's labels by state.
 */
using zenmetor.Telbeto;
using UnityEngine;

public class UIPvPRewardItem : MonoBehaviour
{
    public GameObject _reachIcon;
    public GameObject _markIcon;
    public UILabel _apLabel;
    public GameObject _hcIcon;
    public GameObject _scIcon;
    public UISprite _itemBorder;
    public UISprite _itemBG;
    public UITexture _itemIcon;
    public UILabel _valueLabel;
    public UILabel _itemNameLabel;
    public GameObject _bgSprite;
    public GameObject _nextIcon;

    public Color _reachedColor;
    public Color _nextColor;
    public Color _futureColor;

    public void SetData(bool isShowAp, bool isReached, bool isNext, int ap, TournamentReward tr, int index)
    {
        // The "{0,16:X}" format writes the index in hex, right-aligned in 16 characters padded
        // with spaces (26 gives "              1A"). Names of non-negative indices therefore
        // compare in the same order as the indices.
        gameObject.name = string.Format("{0,16:X}", index);

        _reachIcon.SetActive(isShowAp && isReached);
        // The reach icon marks reached rows and the mark icon marks rows neither reached nor next,
        // so a next row shows neither of them; the next icon below does not depend on isShowAp.
        _markIcon.SetActive(isShowAp && (!isReached && !isNext));
        _apLabel.gameObject.SetActive(isShowAp);
        _nextIcon.gameObject.SetActive(isNext);
        if (isShowAp)
        {
            _apLabel.text = ap.ToString() + "AP:";
        }

        var isToken = false;
        // A linear scan of the token name list; tokens share the drill and rune layout whatever
        // their item type.
        foreach (var name in EW_CONST.k_token_names)
        {
            if (tr._itemId == name)
            {
                isToken = true;
                break;
            }
        }

        // The item lookup runs before any branch, even for the "money" and "hard_currency" ids,
        // because the first condition reads its type.
        var itemdata = DataManager.Instance.GetItemData(tr._itemId);
        if (isToken || itemdata._type == ItemType.Drill || itemdata._type == ItemType.Rune)
        {
            _itemIcon.mainTexture = UIUtils.LoadTexture(itemdata);
            _hcIcon.SetActive(false);
            _scIcon.SetActive(false);
            _itemNameLabel.gameObject.SetActive(false);

            _valueLabel.text = "x" + tr._itemCount;
            // Style 4 here and style 0 in the generic branch are passed as they stand; the last
            // argument says whether the item has any PvP power.
            UIUtils.SetBorder(_itemBorder, 4, itemdata._pvpPower > 0);
            // The rare level indexes the colour sprite array directly, so it must lie within that
            // array's range.
            _itemBG.spriteName = UIGlobalSettings._colorSprites[itemdata._rareLevel];
        }
        else if (tr._itemId == "money")
        {
            // Both currency layouts, like the drug layout, hide the item icon, border and
            // background and show only a currency icon or texture plus the amount.
            _itemIcon.gameObject.SetActive(false);
            _hcIcon.SetActive(false);
            _scIcon.SetActive(true);
            _itemNameLabel.gameObject.SetActive(false);

            _valueLabel.text = "x" + tr._itemCount;
            _itemBorder.gameObject.SetActive(false);
            _itemBG.gameObject.SetActive(false);
        }
        else if (tr._itemId == "hard_currency")
        {
            _itemIcon.gameObject.SetActive(false);
            _hcIcon.SetActive(true);
            _scIcon.SetActive(false);
            _itemNameLabel.gameObject.SetActive(false);

            _valueLabel.text = "x" + tr._itemCount;
            _itemBorder.gameObject.SetActive(false);
            _itemBG.gameObject.SetActive(false);
        }
        else if (itemdata._type == ItemType.Drug)
        {
            _itemIcon.mainTexture = UIUtils.LoadTexture(itemdata);
            _hcIcon.SetActive(false);
            _scIcon.SetActive(false);
            _itemNameLabel.gameObject.SetActive(false);

            _valueLabel.text = "x" + tr._itemCount;
            _itemBorder.gameObject.SetActive(false);
            _itemBG.gameObject.SetActive(false);
        }
        else
        {
            _itemIcon.mainTexture = UIUtils.LoadTexture(itemdata);
            _hcIcon.SetActive(false);
            _scIcon.SetActive(false);
            _itemNameLabel.text = Localization.instance.Get(itemdata._nameIds);
            var count = 0;
            // A count that does not parse leaves count at 0, so the amount is hidden as for a count
            // of 1.
            int.TryParse(tr._itemCount, out count);
            // The amount shows only above one: "3" gives "x3", while "1" hides the value label.
            if (count > 1)
            {
                _valueLabel.text = "x" + tr._itemCount;
            }
            else
            {
                _valueLabel.gameObject.SetActive(false);
            }

            UIUtils.SetBorder(_itemBorder, 0, itemdata._pvpPower > 0);
            _itemBG.spriteName = UIGlobalSettings._colorSprites[itemdata._rareLevel];
        }

        // Even rows hide the background sprite. The method never re-enables it, and it never
        // re-enables any other object it hides.
        if (index % 2 == 0)
        {
            _bgSprite.SetActive(false);
        }

        // GetComponentsInChildren without includeInactive skips hidden labels. Next takes
        // precedence over reached, so a row flagged both is drawn in the next colour.
        var labels = gameObject.GetComponentsInChildren<UILabel>();
        foreach (var label in labels)
        {
            var color = _reachedColor;
            if (isNext)
            {
                color = _nextColor;
            }
            else if (!isReached)
            {
                color = _futureColor;
            }

            label.color = color;
        }
    }
}
