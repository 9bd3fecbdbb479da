/*
 * Shows one reward in a group and turns a long press into a detail popup. SetupItem picks a
 * display branch by id and item type: tokens, drills and runes; money; hard currency; drugs; and
 * all other items. OnItemPressed records the world position, and Update then adds up hold time
 * while the item stays put. It cancels the press if the item moves, for example when the panel is
 * dragged, and asks the controller to show the detail once the time threshold is reached.
 * OnItemReleased resets the press and closes an open detail.
 */
using UnityEngine;

public class UIStarterPackItem : MonoBehaviour {
    //gold,hc,squad token and cd key
    public GameObject _hcIcon;
    public GameObject _scIcon;
    //regular item
    public UISprite _itemBorder;
    public UISprite _itemBG;
    public UITexture _itemIcon;
    public UILabel _valueLabel;

    private UIStarterDailyBonus _uiStarterDailyBonusCtrl;
    private int _groupIndex;
    private string _itemId;

    /// <summary>
    /// _pressed is set by OnItemPressed and cleared either by release or once the detail has been
    /// shown.
    /// </summary>
    private bool _pressed = false;
    private float _pressTime = 0f;
    private Vector3 _pressPos;
    public float _pressTimeThreshold = 0.5f;
    /// <summary>
    /// Measured in world space and very small, so almost any drag of the panel cancels the press.
    /// </summary>
    public float _pressDistOffsetThreshold = 0.001f;
    private Transform _thisT;
    private Transform _groupT;
    
    /// <summary>
    /// Awake captures the prefab's icon scale so the branches can restore it after a Gem item set
    /// it to 60.
    /// </summary>
    private Vector3 _iconLocalScale = Vector3.one;

    private void Awake() {
        _thisT = transform;
        _iconLocalScale = _itemIcon.transform.localScale;
    }
    void Destroy()
    {
      
    }

	public void SetupItem(string itemId, int amount, int groupIndex, UIStarterDailyBonus ctrl, Transform groupT) {
        _uiStarterDailyBonusCtrl = ctrl;
        _groupIndex = groupIndex;
        _groupT = groupT;
        _itemId = itemId;

        bool isToken = false;
        // isToken becomes true on the first match in EW_CONST.k_token_names.
        foreach (var cItemId in EW_CONST.k_token_names) {
            if (itemId == cItemId) {
                isToken = true;
                break;
            }
        }

        ItemData item = DataManager.Instance.GetItemData(itemId);

        // Only the first matching branch runs. Every branch except the last always shows the
        // amount and uses border style 4.
        if (isToken || item._type == ItemType.Drill || item._type == ItemType.Rune) {
            _itemIcon.mainTexture = UIUtils.LoadTexture(item);
            _itemIcon.transform.localScale = _iconLocalScale;
            _hcIcon.SetActive(false);
            _scIcon.SetActive(false);
            _valueLabel.text = "x" + amount;
            UIUtils.SetBorder(_itemBorder, 4, for_pvp : item._pvpPower > 0);
            // The background sprite is chosen by indexing _colorSprites with the item's rarity
            // level.
            _itemBG.spriteName = UIGlobalSettings._colorSprites[item._rareLevel];
        }
        else if (itemId == "money") {
            // The currency branches hide the texture icon and show the soft or hard currency icon
            // instead.
            _itemIcon.gameObject.SetActive(false);
            _hcIcon.SetActive(false);
            _scIcon.SetActive(true);
            _valueLabel.text = "x" + amount;
            UIUtils.SetBorder(_itemBorder, 4, for_pvp : item._pvpPower > 0);
            _itemBG.spriteName = UIGlobalSettings._colorSprites[item._rareLevel];
        }
        else if (itemId == "hard_currency") {
            _itemIcon.gameObject.SetActive(false);
            _hcIcon.SetActive(true);
            _scIcon.SetActive(false);
            _valueLabel.text = "x" + amount;
            UIUtils.SetBorder(_itemBorder, 4, for_pvp : item._pvpPower > 0);
            _itemBG.spriteName = UIGlobalSettings._colorSprites[item._rareLevel];
        }
        else if (item._type == ItemType.Drug) {
            _itemIcon.mainTexture = UIUtils.LoadTexture(item);
            _itemIcon.transform.localScale = _iconLocalScale;
            _hcIcon.SetActive(false);
            _scIcon.SetActive(false);
            _valueLabel.text = "x" + amount;
            UIUtils.SetBorder(_itemBorder, 4, for_pvp : item._pvpPower > 0);
            _itemBG.spriteName = UIGlobalSettings._colorSprites[item._rareLevel];
        }
        else {
            _itemIcon.mainTexture = UIUtils.LoadTexture(item);
            // prevent gem icon distort
            if (item._type == ItemType.Gem) {
                // Gems get a fixed 60 by 60 scale, while other items get the captured scale back.
                _itemIcon.transform.localScale = new Vector3(60f,60f,1f);
                UIUtils.SetBorder(_itemBorder, 4, for_pvp : item._pvpPower > 0);
            }
            else {
                _itemIcon.transform.localScale = _iconLocalScale;
                UIUtils.SetBorder(_itemBorder, 0, for_pvp : item._pvpPower > 0);
            }
            _hcIcon.SetActive(false);
            _scIcon.SetActive(false);
            // An amount of 3 shows "x3", while an amount of 1 hides the label altogether.
            if (amount > 1) {
                _valueLabel.text = "x" + amount;
            }
            else {
                _valueLabel.gameObject.SetActive(false);
            }
            _itemBG.spriteName = UIGlobalSettings._colorSprites[item._rareLevel];
        }
    }

    private void Update() {
        if (_pressed) {
            // Moving at least the threshold since the press counts as a drag, so the press ends as
            // a release, which also closes an open detail.
            if (Vector3.Distance(_pressPos, _thisT.position) >= _pressDistOffsetThreshold) {
                OnItemReleased();
                return;
            }

            _pressTime += Time.deltaTime;
            // With the 0.5 second default this is about 30 frames at 60 fps. Clearing _pressed
            // shows the detail only once per press; _pressTime is reset only on release.
            if (_pressTime >= _pressTimeThreshold) {
                _uiStarterDailyBonusCtrl.ShowItemDetail(_itemId, _groupT, _groupIndex);
                _pressed = false;
            }
        }
    }

    /// <summary>
    /// Only the position is stored here; the hold time is counted in Update.
    /// </summary>
    private void OnItemPressed() {
        _pressed = true;
        _pressPos = this.transform.position;
    }

    /// <summary>
    /// Runs on a real release and on a drag cancel, and closes the detail only if one is open.
    /// </summary>
    private void OnItemReleased() {
        _pressed = false;
        _pressTime = 0f;
        
        if (_uiStarterDailyBonusCtrl.DetailOpen) {
            _uiStarterDailyBonusCtrl.CloseLootItemDetail();
        }
    }
}
