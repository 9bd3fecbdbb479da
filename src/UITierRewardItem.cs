/*
 * Fills one row of a tiered reward list: an optional ap value with reached, next and future
 * markers, the reward's icon and amount, and label tints by tier state. The reward id picks the
 * layout. Tokens, drills and runes get an icon, an amount and a bordered rarity background.
 * "money" and "hard_currency" show only the soft or hard currency icon with the amount, and drugs
 * show an icon and amount with no border. Other items show an icon and name, with the amount only
 * when it is above one.
 */
using UnityEngine;

public class UITierRewardItem : MonoBehaviour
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


    public void SetData(bool isShowAp, bool isReached, bool isNext, int ap, TieredSpenderHcManager.TieredSpenderHcRewardItem tr, int index)
    {
        // The object is named after the index as uppercase hexadecimal, right-aligned in a
        // 16-character field. For example, index 26 becomes 14 spaces followed by "1A".
        this.gameObject.name = string.Format("{0,16:X}", index);

        // With isShowAp false all markers and the ap label are hidden. Otherwise exactly one
        // marker shows, unless both flags are true: the reached icon when reached, the next icon
        // when next, and the mark icon when neither.
        _reachIcon.SetActive(isShowAp && isReached);
        _markIcon.SetActive(isShowAp && !isReached && !isNext);
        _apLabel.gameObject.SetActive(isShowAp);
        _nextIcon.gameObject.SetActive(isNext && isShowAp);

        if (isShowAp)
        {
            _apLabel.text = ap.ToString();
        }

        bool _isToken = false;
        // The reward counts as a token when its id equals any entry in EW_CONST.k_token_names.
        foreach (string tokenStr in EW_CONST.k_token_names)
        {
            if (tr._rewardItemId == tokenStr)
            {
                _isToken = true;
                break;
            }
        }

        // Item data is fetched before branching; the money and hard-currency branches do not read
        // it.
        ItemData item = DataManager.Instance.GetItemData(tr._rewardItemId);
        _itemIcon.gameObject.SetActive(true);
        _valueLabel.gameObject.SetActive(true);
        if (_isToken || item._type == ItemType.Drill || item._type == ItemType.Rune)
        {
            //Drills/Rune
            _itemIcon.mainTexture = UIUtils.LoadTexture(item);
            _hcIcon.SetActive(false);
            _scIcon.SetActive(false);
            _itemNameLabel.gameObject.SetActive(false);
            _valueLabel.text = "x" + tr._amount;
            UIUtils.SetBorder(_itemBorder, 4, item._pvpPower > 0.0f);
            // _rareLevel indexes the shared colour sprite table to pick the background.
            _itemBG.spriteName = UIGlobalSettings._colorSprites[item._rareLevel];
        }
        else if (tr._rewardItemId == "money")
        {
            //Money
            _itemIcon.gameObject.SetActive(false);
            _hcIcon.SetActive(false);
            _scIcon.SetActive(true);
            _itemNameLabel.gameObject.SetActive(false);
            _valueLabel.text = "x" + tr._amount;
            _itemBorder.gameObject.SetActive(false);
            _itemBG.gameObject.SetActive(false);
        }
        else if (tr._rewardItemId == "hard_currency")
        {
            //HC
            _itemIcon.gameObject.SetActive(false);
            _hcIcon.SetActive(true);
            _scIcon.SetActive(false);
            _itemNameLabel.gameObject.SetActive(false);
            _valueLabel.text = "x" + tr._amount;
            _itemBorder.gameObject.SetActive(false);
            _itemBG.gameObject.SetActive(false);
        }
        else if (item._type == ItemType.Drug)
        {
            //Drug
            _itemIcon.mainTexture = UIUtils.LoadTexture(item);
            _hcIcon.SetActive(false);
            _scIcon.SetActive(false);
            _itemNameLabel.gameObject.SetActive(false);
            _valueLabel.text = "x" + tr._amount;
            _itemBorder.gameObject.SetActive(false);
            _itemBG.gameObject.SetActive(false);
        }
        else
        {
            //others
            _itemIcon.mainTexture = UIUtils.LoadTexture(item);
            _hcIcon.SetActive(false);
            _scIcon.SetActive(false);
            _itemNameLabel.text = Localization.instance.Get(item._nameIds);

            int amount = tr._amount;
            // An amount of 1 or less hides the value label; an amount of 3 shows "x3".
            if (amount > 1)
            {
                _valueLabel.text = "x" + tr._amount;
            }
            else
            {
                _valueLabel.gameObject.SetActive(false);
            }

            UIUtils.SetBorder(_itemBorder, 0, item._pvpPower > 0.0f);
            _itemBG.spriteName = UIGlobalSettings._colorSprites[item._rareLevel];
        }


        // Even indices hide the row background, which alternates the rows; nothing here turns it
        // back on.
        if (index % 2 == 0)
        {
            _bgSprite.SetActive(false);
        }

        // Every label except the one named "ApLabel" is tinted. Next takes precedence over
        // reached, so isReached and isNext both true give _nextColor. Neither flag gives
        // _futureColor, and reached alone keeps _reachedColor.
        foreach (UILabel label in this.gameObject.GetComponentsInChildren<UILabel>())
        {
            if (label.name == "ApLabel")
            {
                continue;
            }

            Color clr = _reachedColor;

            if (isNext)
            {
                clr = _nextColor;
            }
            else if (!isReached)
            {
                clr = _futureColor;
            }

            label.color = clr;
        }
    }
}
