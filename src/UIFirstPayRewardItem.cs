/*
 * Reward slot that shows one item id with its amount and opens an item detail when a press is
 * held. SetupItem chooses the icon, scale, count label, border and rarity background by item kind,
 * and stores the UIStoreGold controller. OnItemPressed arms a hold. Update adds real time while
 * the slot stays still and calls ShowItemDetail once the threshold is reached. Any movement counts
 * as a release, which closes an open detail through the controller.
 */
using UnityEngine;

public class UIFirstPayRewardItem : MonoBehaviour
{
	//------------------------
	// UI
	//------------------------
	//item border
	public UISprite _itemBorder;

	//item bkg
	public UISprite _itemBG;

	//item icon
	public UITexture _itemIcon;

	//value label
	public UILabel _valueLabel;

	//---------------------
	// Data
	//---------------------
	//press time threshold
	public float _pressTimeThreshold = 0.5f;

	//press distance offset threshold
	public float _pressDistOffsetThreshold = 0.001f;

	//store gold control
	private UIStoreGold _uiStoreGold;

	//Record item id.
	private string _itemId;

	//Flag the item has been pressed.
	private bool _pressed = false;

	//calculate the press time.
	private float _pressTime = 0f;

	//store original  pressed pos
	private Vector3 _pressPos;

	//Transform of this item.
	private Transform _thisT;

	//delta time calculator
	private float mRt, mTimeStart, mTimeDelta;

	/// <summary>
	/// Replaced in Awake by the icon's authored scale, so icons can be put back to it after a gem
	/// has set 60x60.
	/// </summary>
	private Vector3 _iconLocalScale = Vector3.one;

	#region Unity Lifecycle
	void Awake()
	{
		_thisT = transform;
		// Reads the icon reference in Awake, so _itemIcon must be assigned before the object
		// wakes.
		_iconLocalScale = _itemIcon.transform.localScale;
	}

	void Destroy()
	{
	}

	// Update is called once per frame
	void Update()
	{
		//delta time calculating
		mRt = Time.realtimeSinceStartup;
		// Uses real time, so the hold is timed even when Time.timeScale changes.
		mTimeDelta = mRt - mTimeStart;
		mTimeStart = mRt;
		// Caps one step at 1s: on the first frame mTimeStart is 0, so a start time of 30s would
		// otherwise count as a 30s hold.
		if (mTimeDelta > 1f)
			mTimeDelta = 1f;

		if (_pressed)
		{
			// Compares world positions, so scrolling the slot by 0.001 units or more cancels the
			// hold as a release.
			if (Vector3.Distance(_pressPos, _thisT.position) >=
				_pressDistOffsetThreshold)
			{
				OnItemReleased();
			}
			else
			{
				// At 60 fps each step adds about 0.0167s, so the 0.5s threshold is reached after
				// about 30 still frames.
				_pressTime += mTimeDelta;
				if (_pressTime >= _pressTimeThreshold)
				{
					//show detail
					_uiStoreGold.ShowItemDetail(_itemId, _thisT);
					// Clearing the flag stops both checks, so the detail opens once per hold.
					_pressed = false;
				}
			}
		}

	}
	#endregion

	/// <summary>
	/// Must run before any press is handled, because Update and OnItemReleased call the stored
	/// controller.
	/// </summary>
	public void SetupItem(string itemId, int amount, UIStoreGold ctrl)
	{
		_uiStoreGold = ctrl;
		_itemId = itemId;

		bool tokenFound = false;
		foreach (string tokenName in EW_CONST.k_token_names)
		{
			if (itemId == tokenName)
			{
				tokenFound = true;
				break;
			}
		}

        // The result is dereferenced in every branch, including "money" and "hard_currency", so
        // each id must resolve to item data.
        ItemData item = DataManager.Instance.GetItemData(itemId);
        _itemIcon.gameObject.SetActive(true);
        _valueLabel.gameObject.SetActive(true);

        // Tokens, drills and runes keep the authored icon scale, always show the count, and use
        // border style 4.
        if (tokenFound || item._type == ItemType.Drill || item._type == ItemType.Rune)
        {
            _itemIcon.mainTexture = UIUtils.LoadTexture(item);
            _itemIcon.transform.localScale = _iconLocalScale;
            _valueLabel.text = "x" + amount;

            //physical item, show border

            UIUtils.SetBorder(_itemBorder, 4, item._pvpPower > 0);
            _itemBG.spriteName = UIGlobalSettings._colorSprites[item._rareLevel];
        }
        else if (itemId == "money") //reward is money
        {
            // Money and hard currency hide the icon and show only the count over the rarity
            // background.
            _itemIcon.gameObject.SetActive(false);
            _valueLabel.text = "x" + amount;
            UIUtils.SetBorder(_itemBorder, 4, item._pvpPower > 0);
            _itemBG.spriteName = UIGlobalSettings._colorSprites[item._rareLevel];
        }
        else if (itemId == "hard_currency") //reward is Hard Currency
        {
            _itemIcon.gameObject.SetActive(false);
            _valueLabel.text = "x" + amount;
            UIUtils.SetBorder(_itemBorder, 4, item._pvpPower > 0);
            _itemBG.spriteName = UIGlobalSettings._colorSprites[item._rareLevel];
        }
        else
        {
            //common item
            _itemIcon.mainTexture = UIUtils.LoadTexture(item);
            if (item._type == ItemType.Drug)
            {
                _itemIcon.transform.localScale = _iconLocalScale;
                _valueLabel.text = "x" + amount;
                UIUtils.SetBorder(_itemBorder, 4, item._pvpPower > 0);
                _itemBG.spriteName = UIGlobalSettings._colorSprites[item._rareLevel];
            }
            else
            {
                if (item._type == ItemType.Gem)
                {
                    // Gem icons are forced to a 60x60 scale with border style 4, while other kinds
                    // get border style 0.
                    _itemIcon.transform.localScale = new Vector3(60f, 60f, 1f);
                    UIUtils.SetBorder(_itemBorder, 4, item._pvpPower > 0);
                }
                else
                {
                    _itemIcon.transform.localScale = _iconLocalScale;
                    UIUtils.SetBorder(_itemBorder, 0, item._pvpPower > 0);
                }

                // The count is shown only above one: an amount of 3 shows "x3", and an amount of 1
                // hides the label.
                if (amount > 1)
                {
                    _valueLabel.text = "x" + amount;
                }
                else
                {
                    _valueLabel.gameObject.SetActive(false);
                }
                _itemBG.spriteName = UIGlobalSettings._colorSprites[item._rareLevel];
            }
        }
	}

    private void OnItemPressed()
    {
        _pressed = true;
        // Stores the position that Update measures movement against; the hold time keeps its
        // current value.
        _pressPos = transform.position;
    }

    private void OnItemReleased()
    {
        // Resets the hold so the next press starts timing from zero.
        _pressed = false;
        _pressTime = 0f;
        // The detail is only closed when the controller reports that one is open.
        if (_uiStoreGold.DetailOpen)
        {
            _uiStoreGold.CloseLootItemDetail();
        }
    }
}
