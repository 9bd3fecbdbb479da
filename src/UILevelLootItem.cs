/*
 * Shows one loot cell (an item's icon, count, and either a currency or a rarity frame) and opens a
 * detail view when the cell is held. SetData stores the loot entry and the owning level screen,
 * then RefreshUI hides every node and turns back on only those that fit the item. OnItemPressed
 * starts a hold and Update times it: if the cell moves, OnItemReleased drops the hold, and if the
 * hold lasts long enough the parent is asked once for the detail view.
 */
using UnityEngine;

public class UILevelLootItem : MonoBehaviour
{
    // items
    public UILabel _lbl_desc;
    public UILabel _lbl_count;    
    public GameObject _node_equip;
    public GameObject _node_currency;
    public GameObject _node_equipFrame;
    public GameObject _node_itemFrame;
    public UISprite _icon_sc;
    public UISprite _icon_hc;
    public UITexture _txtr_item;
    public UISprite _bg_itemRarity;
    public UISprite _bg_material;
    public UISprite _border;    

    /// <summary>
    /// Set only by SetData. RefreshUI reads its itemCount, so SetData must run before any refresh.
    /// </summary>
    private LevelLootItemData levelLootItemData = null;
    public ItemData itemData = null;

    private UIEnterLevel parentUI = null;

    private bool pressed = false;
    private float pressTime = 0;
    public float pressTimeThreshold = 0.5f;  // pressed longer than this time to consider pressed
    private Vector3 pressPos;
    public float pressDistOffsetThreshold = 0.001f; // treat as not pressed when distance is longer than this


    #region Unity Build_In
    void Awake()
    {
    }

	void OnDestroy()
	{
    }

    void Start()
    {
    }

    void Update()
    {
        if (pressed)
        {
            // The cell's world position is compared with where the press began. A move of the
            // threshold or more counts as a drag, not a hold, and ends the press.
            if(Vector3.Distance(pressPos, transform.position) >= pressDistOffsetThreshold)
            {
                OnItemReleased();
            }
            else
            {
                pressTime += Time.deltaTime;
                // With the default 0.5 s threshold at 60 fps, this is about 30 frames. Clearing
                // pressed afterwards means the detail is requested only once per hold.
                if(pressTime >= pressTimeThreshold)
                {
                    parentUI.ShowILoottemDetail(this);
                    pressed = false;
                }
            }
        }
    }
    #endregion

    #region OnUIMessage
    /// <summary>
    /// parentUI may be null, as the loot preview passes it. In that case presses never start a
    /// hold.
    /// </summary>
    public void SetData(LevelLootItemData levelLootItemData, UIEnterLevel parentUI)
    {
        this.levelLootItemData = levelLootItemData;
        this.itemData = levelLootItemData.itemData;
        this.parentUI = parentUI;

        RefreshUI();
    }

    /// <summary>
    /// Every node is hidden first, so only the branch below decides what is visible, whatever an
    /// earlier item left on.
    /// </summary>
    void RefreshUI()
    {
        // root node
        _node_equip.SetActive(false);
        _node_currency.SetActive(false);

        // level node
        _node_equipFrame.SetActive(false);
        _node_itemFrame.SetActive(false);

        // sprites
        _icon_hc.gameObject.SetActive(false);
        _icon_sc.gameObject.SetActive(false);
        _lbl_count.gameObject.SetActive(false);
        _lbl_desc.gameObject.SetActive(false);

        // _txtr_item
        _txtr_item.mainTexture = null;
        UIUtils.LoadTexture(_txtr_item, itemData);

        _lbl_count.text = "x" + levelLootItemData.itemCount;
        // The count shows only above one: a count of 1 hides "x1", and a count of 3 shows "x3".
        _lbl_count.gameObject.SetActive(levelLootItemData.itemCount > 1);

        // currencies
        if (itemData._id == "money")
        {
            _node_currency.SetActive(true);
            _icon_sc.gameObject.SetActive(true);
        }
        else if (itemData._id == "hard_currency")
        {
            _node_currency.SetActive(true);
            _icon_hc.gameObject.SetActive(true);
        }

        // equips and materials
        else
        {
            _node_equip.SetActive(true);
            _node_equipFrame.SetActive(true);

            // _rareLevel indexes _colorSprites, so it must be within that array's range.
            _bg_itemRarity.spriteName = UIGlobalSettings._colorSprites[itemData._rareLevel];
            _bg_itemRarity.color = UIGlobalSettings.Instance.GetColorByEnum(itemData._rareLevel);
            _bg_itemRarity.gameObject.SetActive(true);           
            _lbl_desc.text = Localization.instance.Get(itemData._descriptionIds);
            _lbl_desc.gameObject.SetActive(true);

            UIUtils.SetBorder(_border, ItemCategory.Gear, itemData._type, UIUtils.IsPvpEquipment(itemData));
        }
    }
    #endregion

    #region UI Event Handlers
    void OnItemClicked()
    {

    }

    void OnItemPressed()
    {
        // A cell with no level screen over it (the loot preview's) has no detail to show.
        pressed = parentUI != null;
        // The start position is kept so Update can detect the cell moving during the hold.
        pressPos = transform.position;
    }

    void OnItemReleased()
    {
        pressed = false;
        pressTime = 0;

        // A release closes the detail only when one is open.
        if(parentUI != null && parentUI.detailOpen)
            parentUI.CloseLootItemDetail();
    }
    #endregion
}
