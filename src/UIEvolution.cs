/*
 * Runs the item evolution screen: it shows an item beside its next-level result and the three
 * materials the evolution needs, lets the player buy missing materials singly or all at once, and
 * plays the evolution sequence. Init must run first, to store the inventory root and name colours.
 * ShowItem then sets _currentInventoryItem, which every later method reads, and fills the displays
 * in an order where each step sets flags the next one reads. RequirementsMet reads _canEvolve,
 * _reachMaxFusionLevel, _sufficientMatCount and _sufficientSC to gate the evolve button. Evolving
 * and buying each start a GameManager request and poll CGSStatus every frame until it is no longer
 * busy, then refresh the inventory and the material counts. A tutorial step above zero makes all
 * materials count as present, sets the evolve cost to zero and skips the requirement checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AJavaTools;

/// <summary>
/// The icon, label and effect fields are scene references, so each must be assigned or the first
/// method that touches it throws.
/// </summary>
public class UIEvolution : MonoBehaviour
{
    public UITexture baseIcon;
    public UISprite baseIconBG;
    public UISprite baseIconBorder;
    public UILabel baseName;
    public UILabel baseFusionLevel;
    public GameObject baseItemMask;
    public GameObject baseItemDisappearEffect;
    public GameObject blinkingStar;
    
    /// <summary>
    /// Filled by UIUtils.DrawText from GetAttributesForEvolution_1, so it shows the item's current
    /// attributes.
    /// </summary>
    public UILabel[] baseAttributes = new UILabel[4];

    public GameObject baseSocket;
    public UITexture baseRuneIcon;

    public UITexture resultIcon;
    public UISprite resultIconBG;
    public UISprite resultIconBorder;
    public UILabel resultName;
    public UILabel resultFusionLevel;
    public GameObject resultItemMask;
    /// <summary>
    /// Filled from GetAttributesForEvolution_2, so it shows the attributes after evolution.
    /// </summary>
    public UILabel[] resultAttributes = new UILabel[4];
    public GameObject resultSocket;
    public UITexture resultRuneIcon;
    
    public TweenAlpha whiteBoardTweener;    
    
    /// <summary>
    /// The material arrays are indexed 0 to 2, in step with evoData._needList.
    /// UpdateMaterialsDisplay writes indices 0 to 2 of each, so each array needs at least three
    /// elements.
    /// </summary>
    public UITexture[] matIcons;
    public UILabel[] matAmountLabels;
    public UISprite[] matItemBGs;
    public GameObject[] matAddButtons;
    /// <summary>
    /// Its text comes from the localized IDS_COINS_NEEDED format, filled with an optional red
    /// colour tag and the cost.
    /// </summary>
    public UILabel coinsNeeded;
    
    public GameObject skeletonActivatedEffect1;
    public GameObject skeletonActivatedEffect2;

    /// <summary>
    /// The ready effects, lines and disappear effects are switched per material in
    /// UpdateMaterialsDisplay and during the evolve animation.
    /// </summary>
    public GameObject[] readyEffects1;
    public GameObject[] readyEffects2;

    public GameObject[] readyEffectLines;

    public GameObject[] matDisappearEffects;
    public GameObject finishEffect;

    public UIImageButton buttonBack;
	public UIImageButton buttonBuyAll;
    /// <summary>
    /// Rebuilt on every UpdateMaterialsDisplay call. It is the body of the Buy All confirmation:
    /// one coloured line per missing purchasable material, then the required-gems line.
    /// </summary>
    protected string _buyAllInfo = string.Empty;
    public GameObject buttonEvolve;

    /// <summary>
    /// Shown only while some purchasable material is short and no material comes from
    /// "RefreshShop".
    /// </summary>
    public UIBtnDiscount discountBtnBuyAll;

    /// <summary>
    /// Set from IsCanEvolution in UpdateItemDisplay and read in step 2 of UpdateMaterialsDisplay
    /// and by RequirementsMet.
    /// </summary>
    private bool _canEvolve = false;
    /// <summary>
    /// Shares the detail panel's _nameColor array, taken in Init, and is indexed by
    /// DisplayRareLevel.
    /// </summary>
    private Color[] _nameColors;

    private UIInventory _inventoryRoot;
    private UIInventoryItem _currentInventoryItem;
 
    //buy material UI
    public GameObject buyMaterialPanel;
    public GameObject bgBlack;
    public UITexture buyMaterialIcon;
    public UILabel buyMaterialName;
    public UILabel buyMaterialDescription;
    public UILabel buyMaterialAmount;

    public GameObject nodeSingleNormalPrice;
    public GameObject nodeSingleDiscountPrice;
    public UILabel singleNormalPrice;
    public UILabel singleDiscountPrice;
    public UILabel singleOrgPrice;
    public UISprite buyMaterialBG;
    public UIImageButton btnGoToLevel;
    public GameObject nodeSingleDiscount;
    public UILabel lblSIngleDiscount;

    /// <summary>
    /// Indexed by a material's _rareLevel to tint its slot background and the buy panel background.
    /// </summary>
    public Color[] _rareColorList;

    /// <summary>
    /// Buy All prices, set in UpdateMaterialsDisplay. ShowBuyMaterialWindow declares locals with
    /// the same names, which hide these fields there.
    /// </summary>
    int orgPrice = 0;
    int nowPrice = 0;

    /// <summary>
    /// True only when the fusion level equals the level count. RequirementsMet refuses to evolve
    /// until it is true.
    /// </summary>
    private bool _reachMaxFusionLevel = false;
    private bool _finalCanEvolve = false;
    private bool _sufficientSC = false;
    /// <summary>
    /// Number of the three needed materials counted as present; it must reach 3 for evolution.
    /// </summary>
    private int _sufficientMatCount = 0;

    /// <summary>
    /// Set when the single-buy panel opens. Read by BuyMissingMaterial and OnButtonGoToLevelClick,
    /// and cleared by OnButtonCancelBuyMissingMaterialClick.
    /// </summary>
    private ItemData _currentMissingMaterialData;
    private int _currentMissingMaterialAmount = 0;

    /// <summary>
    /// Set while the evolve request and animation run, so OnBack ignores the back key until
    /// ClientEvolve or a failed request clears it.
    /// </summary>
    public bool _blockBackKey = false;

	public GameObject animationStarList;
	
    // tutorial
    // 當教學步驟大於零時，表示有教學在進行中
    // 1 = 指引玩家按繼承
    
    int _tutorialStep = 0;
    /// <summary>
    /// The parent of this mask is the root that BeginStep1 shows and CloseTutorial hides.
    /// </summary>
    public GameObject tutorialColliderMask;
    public GameObject[] tutorialTips;
    public GameObject[] tutorialsArrows;

    /// <summary>
    /// Must run before ShowItem. UpdateItemPropertiesDisplay indexes _nameColors, and the evolve
    /// and buy paths call back into _inventoryRoot.
    /// </summary>
    public void Init(UIInventory uiInventory)
    {
        _inventoryRoot = uiInventory;

        // Takes the name colours from the inventory's detail panel, so item names here use the
        // same rarity colours.
        UIInventoryDetail detailPanel = uiInventory._detailPanel.GetComponent<UIInventoryDetail>();
        _nameColors = detailPanel._nameColor;

        buyMaterialPanel.SetActive(false);
        bgBlack.SetActive(false);
        animationStarList.SetActive(false);
        buttonBack.gameObject.SetActive(true);
		// Hidden until UpdateMaterialsDisplay decides whether a Buy All is possible.
		discountBtnBuyAll.gameObject.SetActive( false );
		whiteBoardTweener.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Order matters. The tutorial must start before UpdateMaterialsDisplay, because _tutorialStep
    /// changes the counts and cost it shows. UpdateItemDisplay must come before it too, because it
    /// sets _canEvolve, which step 2 reads.
    /// </summary>
    public void ShowItem(UIInventoryItem item)
    {
        if (BackKeyManager.Instance)
        {
            // Registers OnBack for the device back key, together with this method's name and the
            // line number from the current stack frame.
            BackKeyManager.Instance.Push(this, gameObject, OnBack, System.Reflection.MethodBase.GetCurrentMethod().Name, new System.Diagnostics.StackFrame(0, true).GetFileLineNumber());
        }
        
        TryStartTutorial();

        _currentInventoryItem = item;
        UpdateItemDisplay();
        UpdateItemPropertiesDisplay();
        UpdateMaterialsDisplay();
    }

    private void UpdateItemDisplay()
    {
        UIInventoryItem currentItem = _currentInventoryItem;

        // Resets the screen to its pre-evolution layout, which also clears effects left over from
        // an earlier evolution.
        SetBaseObjectStatus(true);

        baseIcon.mainTexture = UIUtils.LoadTexture(currentItem.ObservedItem.ItemData);
        // The result icon reuses the base texture. SetBaseObjectStatus(true) dims it to grey until
        // evolution finishes.
        resultIcon.mainTexture = baseIcon.mainTexture;

        _canEvolve = currentItem.ObservedItem.IsCanEvolution();

            // The result border shows the next evolution level, so an item at level 2 gets a level
            // 3 border on the result side.
            UIUtils.SetBorder(baseIconBorder, currentItem.ObservedItem._evolutionLevel, UIUtils.IsPvpEquipment(currentItem.ObservedItem.ItemData));
            UIUtils.SetBorder(resultIconBorder, currentItem.ObservedItem._evolutionLevel + 1, UIUtils.IsPvpEquipment(currentItem.ObservedItem.ItemData));

        // Copies the sprite of the first active background among the item's first five, so the
        // item's list entry needs at least five backgrounds. If none is active, both background
        // sprites keep their previous names.
        for (int i = 0; i < 5; ++i)
        {
            UISprite curObj = currentItem._backgrounds[i];
            if (curObj.gameObject.activeSelf)
            {
                baseIconBG.spriteName = curObj.spriteName;
                resultIconBG.spriteName = curObj.spriteName;

                break;
            }
        }
    }

    /// <summary>
    /// Fills names, fusion-level text, attributes and rune sockets for both sides, and sets
    /// _reachMaxFusionLevel for RequirementsMet.
    /// </summary>
    private void UpdateItemPropertiesDisplay()
    {        
        ItemInventory itemInventory = _currentInventoryItem.ObservedItem;

        // cur
        int rareLevel = itemInventory.DisplayRareLevel;
        baseName.text = Localization.instance.Get(itemInventory.ItemData._nameIds);
        // rareLevel must be a valid index into _nameColors.
        baseName.color = _nameColors[rareLevel];

        resultName.text = baseName.text;
        resultName.color = _nameColors[rareLevel];

        // Exact equality: at fusion level 5 of 5 this is true, at 4 of 5 it is false.
        _reachMaxFusionLevel = itemInventory._fusionLevel == DataManager.Instance.GetFusionLevelCount(itemInventory);
        baseFusionLevel.text = string.Format("{0} {1}/{2}", Localization.instance.Get("IDS_FUSION_LEVEL"), itemInventory._fusionLevel.ToString(), DataManager.Instance.GetFusionLevelCount(itemInventory));
        // The result side always shows 0 over the fusion-level count from GetNextFusionLevelCount,
        // for example "0/6".
        resultFusionLevel.text = string.Format("{0} 0/{1}", Localization.instance.Get("IDS_FUSION_LEVEL"), DataManager.Instance.GetNextFusionLevelCount(itemInventory));

        List<string> attributes;

            attributes = itemInventory.GetAttributesForEvolution_1();
            UIUtils.DrawText(baseAttributes, attributes);
        
        // The same rune is drawn on both sides, since both calls pass the same itemInventory.
        UIUtils.RefreshRune(itemInventory, baseSocket, baseRuneIcon);

        attributes = itemInventory.GetAttributesForEvolution_2();
        UIUtils.DrawText(resultAttributes, attributes);
        UIUtils.RefreshRune(itemInventory, resultSocket, resultRuneIcon);
    }
    
    /// <summary>
    /// Any inventory of 200 or more entries counts as full. The player sees a message, and callers
    /// abandon the purchase when this returns true.
    /// </summary>
    public bool CheckIfInventoryFull()
    {
        PlayerInventory playerInventory = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._playerInventory;
        
        if (playerInventory._inventory.Count >= 200)
        {
            string title = Localization.instance.Get("IDS_INVENTORY_FULL_TITLE");

			UIMessageBoxManager.Instance.ShowMessageBox(title, string.Empty, MB_TYPE.MB_OK, null, true);
            return true;
        }
        return false;
    }
   	
	/// <summary>
	/// A full inventory stops the purchase. A "RefreshShop" material sends the player towards the
	/// soul store instead of buying. Otherwise the player confirms _buyAllInfo.
	/// </summary>
	private void OnBtnClickedBuyAll()
	{
		if (CheckIfInventoryFull())
		{
			return;
		}
		
		if(HasFeatherGemInMaterials() == true)
		{
			string title = Localization.instance.Get("IDS_TIP_GET_GEM_FEATHER");
			UIMessageBoxManager.Instance.ShowMessageBox(title, string.Empty, MB_TYPE.MB_OKCANCEL, new UIMessageBox.OnClickCallback(OnBuyFeatherMat), true);
		}
		else
		{
			UIMessageBoxManager.Instance.ShowMessageBox( _buyAllInfo, Localization.instance.Get("IDS_BUTTON_BUY_ALL"), MB_TYPE.MB_YESNO, new UIMessageBox.OnClickCallback(OnBuyAllMat), true );
		}
	}

    /// <summary>
    /// Only a YES answer starts the purchase; any other button does nothing.
    /// </summary>
    public void OnBuyAllMat(ID_BUTTON buttonID)
    {
        if (buttonID == ID_BUTTON.ID_YES)
        {
            StartCoroutine(BuyAllMaterial());
        }
    }

	/// <summary>
	/// True when any of the first three needed materials has _levelName "RefreshShop". Such
	/// materials are routed to the soul store and never bought here.
	/// </summary>
	private bool HasFeatherGemInMaterials()
	{
		bool result = false;
		
		ItemInventory itemInventory = _currentInventoryItem.ObservedItem;
		PlayerInventory playerInventory = PlayerInfoManager.Singleton._accountProfile.CurPlayerProfile._playerInventory;
		ItemData itemData = itemInventory.ItemData;
        // Looks up the evolution rule by item level, rarity and current evolution level; the code
        // goes on to read its first three needs.
        EvolutionData evoData = DataManager.Instance.CurEvolutionDataList.FindMatch(itemData._level, itemData._rareLevel, itemInventory._evolutionLevel);
		
		for (int i = 0; i < 3; i++)
		{
			EvolutionUpgradeNeed needItem = evoData._needList[i];
			
			ItemData itemDataNeed = DataManager.Instance.GetItemData(needItem._itemId);
			
			if(itemDataNeed._levelName == "RefreshShop")
			{
				result = true;
				break;
			}
			else
			{
				continue;
			}
		}
		
		return result;
	}
	
    /// <summary>
    /// Recomputes the state of the three material slots, the Buy All price and message, and the
    /// coin cost. It is also the completion callback for purchases, so it runs again after each
    /// buy.
    /// </summary>
    public void UpdateMaterialsDisplay()
    {
        ItemInventory itemInventory = _currentInventoryItem.ObservedItem;
        PlayerInventory playerInventory = PlayerInfoManager.Singleton._accountProfile.CurPlayerProfile._playerInventory;
        ItemData itemData = itemInventory.ItemData;
        EvolutionData evoData = DataManager.Instance.CurEvolutionDataList.FindMatch(itemData._level, itemData._rareLevel, itemInventory._evolutionLevel);
        
        // The role picks the role-specific icon path for each material.
        int role = PlayerInfoManager.Singleton.AccountProfile._curRole;

        // Reset here because the loop below counts sufficient materials from zero on each refresh.
        _sufficientMatCount = 0;
        int costSCRest = 0;			//需要资源进行"一键补全"，但是玩家金币不够时消耗该变量，用来提示玩家
        // Starts with a newline so the first material line sits below the box's first line.
        _buyAllInfo = "\n";
		
		discountBtnBuyAll.gameObject.SetActive( true );
        // step 1
        for (int i = 0; i < 3; i++)
        {
            EvolutionUpgradeNeed needItem = evoData._needList[i];
            ItemData itemDataNeed = DataManager.Instance.GetItemData(needItem._itemId);

            string iconPath = itemDataNeed.GetIconPath(role);
            // Loaded as Texture2D; if the loaded asset is not a texture, the slot gets null.
            matIcons[i].mainTexture = Zenmetor.AssetBundles.AssetBundles.Load(iconPath) as Texture2D;

			StoreData storeData = StoreDataManager.Instance.GetStoreData(needItem._itemId);
			int invItemCount = playerInventory.GetItemCount(itemDataNeed);

			// Only materials that are sold in the store and are short go into the Buy All list and
			// price.
			if (storeData != null && invItemCount < needItem._count)
			{
				Color color = UIInventory.Instance.GetRareColor(itemDataNeed._rareLevel);

				// Packs the rarity colour into a 24-bit RGB integer. For r=1, g=0.5, b=0 this
				// gives (255<<16)+(127<<8)+0, printed by {0:X6} as the tag "[FF7F00]".
				int _ownerColor = ((int)(color.r * 255f) << 16) + ((int)(color.g * 255f) << 8) + (int)(color.b * 255f);
				// For a need of 5 with 2 owned, the line reads "[colour]Name X3" with a newline.
				string missInfo = string.Format("[{0:X6}]{1} X{2}\n", _ownerColor, Localization.instance.Get(itemDataNeed._nameIds), needItem._count - invItemCount);
				
				_buyAllInfo += missInfo;
				// Adds shortfall times the store's _hardCurrency price. Three missing at 20 each
				// add 60.
				costSCRest += (needItem._count - invItemCount) * storeData._normalInfo._hardCurrency;
			}
			
			storeData = null;

            matAmountLabels[i].gameObject.SetActive(true);
            matItemBGs[i].gameObject.SetActive(true);

            matItemBGs[i].color = _rareColorList[itemDataNeed._rareLevel];

            // During the tutorial every slot counts as sufficient, and its label shows the full
            // need, for example "5/5", whatever the player owns.
            if (invItemCount >= needItem._count || _tutorialStep > 0)
            {
				int count = _tutorialStep > 0 ? needItem._count : invItemCount;
				
                _sufficientMatCount++;
                readyEffects2[i].SetActive(false);
                matAddButtons[i].SetActive(false);
                // The "[00ff00]" and "[ff0000]" prefixes are NGUI colour tags that make the count
                // green when enough is owned and red when it is short.
                matAmountLabels[i].text = string.Format("[00ff00]{0}/{1}", count, needItem._count);
            }
            else
            {
                readyEffects2[i].SetActive(false);
                // The plus button is shown only for short slots; it opens ShowBuyMaterialWindow
                // for that index.
                matAddButtons[i].SetActive(true);
                matAmountLabels[i].text = string.Format("[ff0000]{0}/{1}", invItemCount, needItem._count);
            }

            readyEffectLines[i].SetActive(false);
            readyEffects1[i].SetActive(false);
        }

		StoreDiscountData discountEvo = StoreDataManager.Instance.GetValidDiscountDataByUIType("evolution_all");
		
		if(costSCRest > 0 && _buyAllInfo != string.Empty)
		{
			discountBtnBuyAll.gameObject.SetActive( true );
			
			orgPrice = costSCRest;
			
			if(discountEvo != null)
			{
				// Applies the discount multiplier and truncates: 60 × 0.8 gives 48, and 1 × 0.5
				// gives 0, which is raised to 1 so a discounted Buy All never costs nothing.
				nowPrice = (int)(orgPrice * discountEvo.discount);
				if (nowPrice == 0)
				{
					nowPrice = 1;
				}
			}
			
			
			string requireGemMessage = Localization.instance.Get("IDS_MSG_REQUIRE_GEMS");
			
			// The required-gems line shows the discounted price when a discount applies, otherwise
			// the full price.
			_buyAllInfo += "\n" + String.Format(requireGemMessage, discountEvo != null ? nowPrice : orgPrice);
			
			// The button gets both the discount data and the undiscounted price to build its own
			// display.
			discountBtnBuyAll.SetData(discountEvo, orgPrice);
		}
		else
		{
			// Nothing purchasable is missing, so Buy All is hidden.
			discountBtnBuyAll.gameObject.SetActive( false );
		}
		
		
		// Runs last so it overrides the visibility set above whenever a material comes from
		// "RefreshShop".
		if(HasFeatherGemInMaterials() == true)
		{
			discountBtnBuyAll.gameObject.SetActive( false );
		}
		
        // step 2
        _finalCanEvolve = _canEvolve && _sufficientMatCount >= 3 && !(PlayerInfoManager.Singleton._accountProfile.SoftCurrency < evoData._costSc);

        buttonEvolve.SetActive(true);

		// 教程时免罪恶值
		int cost = _tutorialStep > 0 ? 0 : evoData._costSc;
		
		// With the tutorial cost of 0 this is always true; otherwise SoftCurrency must be at least
		// _costSc.
		_sufficientSC = PlayerInfoManager.Singleton._accountProfile.SoftCurrency >= cost;
		
		// An empty first argument leaves the cost in the label's normal colour; "[ff0000]" turns
		// it red when SoftCurrency is short.
		coinsNeeded.text = String.Format(Localization.instance.Get("IDS_COINS_NEEDED"), _sufficientSC ? string.Empty : "[ff0000]", cost);
    }

    /// <summary>
    /// true lays out the screen before evolution (base item visible, result dimmed and masked);
    /// false lays it out after (base hidden, finish effect shown, result at full colour).
    /// </summary>
    private void SetBaseObjectStatus(bool state)
    {
        baseName.gameObject.SetActive(state);
        baseIcon.gameObject.SetActive(state);
        baseIconBG.gameObject.SetActive(state);
        baseIconBorder.gameObject.SetActive(state);
        baseFusionLevel.gameObject.SetActive(state);
        baseItemMask.SetActive(!state);
        baseRuneIcon.gameObject.SetActive(state);

        baseSocket.SetActive(state);

        // The star is placed past the last earned evolution star, moving 12.1 right per level. At
        // level 2 its offset is (-12.2 + 24.2, 51.5, -5) from the border. Reset restarts its
        // blink.
        if (_currentInventoryItem.ObservedItem.IsCanEvolution())
        {
            blinkingStar.transform.localPosition = baseIconBorder.transform.localPosition + new Vector3(-12.2f, 51.5f, -5f) + Vector3.right * 12.1f * _currentInventoryItem.ObservedItem._evolutionLevel;
            blinkingStar.GetComponent<TweenAlpha>().Reset();
            blinkingStar.SetActive(true );
        }
        else
        {
            blinkingStar.SetActive(false);
        }

        // The disappear effects are cleared only when going back to the pre-evolution layout. The
        // false case leaves them as the animation set them.
        if (state)
        {
            baseItemDisappearEffect.SetActive(false);
        }

        resultItemMask.SetActive(state);

        finishEffect.SetActive(!state);

        if (state)
        {
            // A grey of 0.2 dims the result icon as a preview until evolution completes.
            resultIcon.color = new Color(0.2f, 0.2f, 0.2f);
        }
        else
        {
            resultIcon.color = Color.white;
        }

        skeletonActivatedEffect1.SetActive(false);
        skeletonActivatedEffect2.SetActive(false);

        foreach (UITexture icon in matIcons)
        {
            icon.gameObject.SetActive(state);
        }

        // The material disappear effects are likewise cleared only when returning to the
        // pre-evolution layout.
        if (state)
        {
            foreach (GameObject effect in matDisappearEffects)
            {
                effect.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Each plus handler passes the 0-based slot index of its material.
    /// </summary>
    private void OnButtonPlusClick1()
    {
        ShowBuyMaterialWindow(0);
    }

    private void OnButtonPlusClick2()
    {
        ShowBuyMaterialWindow(1);
    }

    private void OnButtonPlusClick3()
    {
        ShowBuyMaterialWindow(2);
    }
    
    /// <summary>
    /// RequirementsMet shows its own message when it fails. The back key is blocked before the
    /// coroutine starts, so it cannot close the screen mid-request.
    /// </summary>
    private void OnButtonEvolutionClick()
    {
        SoundManager.Instance.PlaySoundEffect("button_normal");

        if (RequirementsMet)
        {
			_blockBackKey = true;
            StartCoroutine(StartEvolveProcess());
        }
    }
    
    /// <summary>
    /// A getter with side effects: the first failed check shows its message and returns false, so
    /// check order decides which message the player sees. During the tutorial every check is
    /// skipped.
    /// </summary>
    private bool RequirementsMet
    {
        get
        {
            if (_tutorialStep > 0)
            {
                return true;
            }
            
            if (!_reachMaxFusionLevel)
            {
                string msg = Localization.instance.Get("IDS_MAX_FUSION_LEVEL_NEEDED");
                UIMessageBoxManager.Instance.ShowMessageBox(msg, string.Empty, MB_TYPE.MB_OK, null, true);
                return false;
            }
            
            if (_sufficientMatCount < 3)
            {
                string msg = Localization.instance.Get("IDS_INSUFFICIENT_MATERIALS");
                UIMessageBoxManager.Instance.ShowMessageBox(msg, string.Empty, MB_TYPE.MB_OK, null, true);
                return false;
            }

            // Unlike the other checks, this one offers a YES/NO box whose YES goes to
            // OnSCNotEnough.
            if (!_sufficientSC)
            {
                string msg = Localization.instance.Get("IDS_SC_NOT_ENOUGH");
				 UIMessageBoxManager.Instance.ShowMessageBox(msg, string.Empty, MB_TYPE.MB_YESNO, new UIMessageBox.OnClickCallback(OnSCNotEnough), true);
                return false;
            }

            if (!_canEvolve)
            {
                string msg = Localization.instance.Get("IDS_CANNOT_EVOLVE");
                UIMessageBoxManager.Instance.ShowMessageBox(msg, string.Empty, MB_TYPE.MB_OK, null, true);
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// On YES, asks the inventory root to handle the currency purchase, with BuyCallback as its
    /// completion callback.
    /// </summary>
    private void OnSCNotEnough(ID_BUTTON buttonID)
    {
        if(buttonID == ID_BUTTON.ID_YES)
        {
            _inventoryRoot.OnScButton(BuyCallback);
        }
    }

    /// <summary>
    /// Redraws the materials so the coin label and _sufficientSC reflect the new balance.
    /// </summary>
    private void BuyCallback()
    {
        UpdateMaterialsDisplay();
    }
    
    /// <summary>
    /// Hides the controls, sends the evolve request (flagged as tutorial when a step is active) and
    /// waits for the result. On success it plays a timed effect sequence of 0.5, 0.5, 1, 0.6, 0.5,
    /// 0.4 and 0.3 seconds (3.8 s in all) before the finish layout and ClientEvolve.
    /// </summary>
    private IEnumerator StartEvolveProcess()
    {
        buttonEvolve.SetActive(false);
        buttonBack.gameObject.SetActive(false);
		discountBtnBuyAll.gameObject.SetActive(false);

        SoundManager.Instance.PlaySoundEffect("Evolving");

        GameManager.Instance.EvolveItem(_currentInventoryItem.ObservedItem._inventoryPos, _tutorialStep > 0);

        // Checks the request status once per frame until it is no longer busy.
        while (GameManager.Instance.CGSStatus == EnumCGSStatus.busy)
        {
            yield return null;
        }

        // On failure the controls hidden above and the back key work again and no animation plays.
        if (GameManager.Instance.CGSStatus == EnumCGSStatus.result_error)
        {
            _blockBackKey = false;
            KontagentManager.Instance.TrackUpdateItem("EVOLUTION_EVOLUTION_FAILED", _currentInventoryItem.ObservedItem._evolutionLevel, _currentInventoryItem.ObservedItem.ItemData._kontagentId, _currentInventoryItem.ObservedItem._evolutionLevel);
            buttonEvolve.SetActive(true);
            buttonBack.gameObject.SetActive(true);
			discountBtnBuyAll.gameObject.SetActive(true);
            
            yield break;
        }

        // The rate-app prompt is armed only outside the tutorial and shown at the end of the
        // sequence.
        if (_tutorialStep == 0)
        {
            GameManager._showRateApp = true;
        }

        TryFinishTutorial();

        KontagentManager.Instance.TrackUpdateItem("EVOLUTION_EVOLUTION_SUCCESSFUL", _currentInventoryItem.ObservedItem._evolutionLevel, _currentInventoryItem.ObservedItem.ItemData._kontagentId, _currentInventoryItem.ObservedItem._evolutionLevel);

        // Clears the request status after the result has been read, so the next request starts
        // fresh.
        GameManager.Instance.ResetCGSStatus();

        Evolve_ShowBaseItemDisappearEffect();
        // Each wait lets the effect just triggered play before the next stage starts.
        yield return new WaitForSeconds(0.5f);

        Evolve_BaseItemDisappear();
        Evolve_ShowMaterialDisappearEffect();
        yield return new WaitForSeconds(0.5f);

        Evolve_MaterialsDisappear();
        Evolve_ShowMaterialLines();
        yield return new WaitForSeconds(1f);

        Evolve_ShowSkeletonActivatedEffect1();
        yield return new WaitForSeconds(0.6f);

        Evolve_ShowSkeletonActivatedEffect2();
        yield return new WaitForSeconds(0.5f);

        skeletonActivatedEffect1.SetActive(false);
        // The 0.4 s wait matches the white screen's 0.4 s fade-in, so the screen is fully white
        // when the skeleton effect and lines are turned off.
        Evolve_ShowWhiteScreen();
        yield return new WaitForSeconds(0.4f);
        
        skeletonActivatedEffect2.SetActive(false);

        foreach (GameObject go in readyEffectLines)
        {
            go.SetActive(false);
        }
        Evolve_WhiteScreenFadeOut();
        yield return new WaitForSeconds(0.3f);
        // The 0.2 s fade-out has finished within the 0.3 s wait, so the board can be hidden.
        whiteBoardTweener.gameObject.SetActive(false);
		
		animationStarList.SetActive(true);
		// Initialises the star list with the item's _evolutionLevel as read at this point.
		animationStarList.GetComponent<UIEvolutionStarList>().Init(_currentInventoryItem.ObservedItem._evolutionLevel);
        
        if (GameManager._showRateApp)
        {
            GameManager.Instance.ShowRateApp(GameManager.RateAppPoint.AT_EVOLUTION);
        }
		
        // Calls SetBaseObjectStatus(false), which shows the finish effect and the result icon at
        // full colour, then hides the per-slot widgets.
        Evolve_ShowFinishEffect();
        
        // Finishes the client side: quest progress, inventory refresh and releasing the back key.
        ClientEvolve();
    }

    private void Evolve_ShowBaseItemDisappearEffect()
    {
        baseItemDisappearEffect.SetActive(true);
    }

    private void Evolve_BaseItemDisappear()
    {
        baseIcon.gameObject.SetActive(false);
    }

    private void Evolve_ShowMaterialDisappearEffect()
    {
        foreach (GameObject effect in matDisappearEffects)
        {
            effect.SetActive(true);
        }
    }

    private void Evolve_MaterialsDisappear()
    {
        foreach (UITexture tex in matIcons)
        {
            tex.gameObject.SetActive(false);
        }
    }

    private void Evolve_ShowSkeletonActivatedEffect1()
    {
        skeletonActivatedEffect1.SetActive(true);
    }

    private void Evolve_ShowSkeletonActivatedEffect2()
    {
        skeletonActivatedEffect2.SetActive(true);
    }

    /// <summary>
    /// Despite its name, this turns every readyEffects1 object off.
    /// </summary>
    private void Evolve_ShowMaterialReadyEffects()
    {
        foreach (GameObject effect in readyEffects1)
        {
            effect.SetActive(false);
        }
    }

    private void Evolve_ShowMaterialLines()
    {
        foreach (GameObject effect in readyEffectLines)
        {
            effect.SetActive(true);
        }
    }

    /// <summary>
    /// Sets the tween to fade 0 to 1 over 0.4 s. Reset is called after enabling, so the tween
    /// restarts from 'from' even if it ran before.
    /// </summary>
    private void Evolve_ShowWhiteScreen()
    {
        whiteBoardTweener.gameObject.SetActive(true);
        whiteBoardTweener.from = 0f;
        whiteBoardTweener.to = 1f;
        whiteBoardTweener.duration = 0.4f;
        whiteBoardTweener.enabled = true;
        whiteBoardTweener.Reset();
    }

    /// <summary>
    /// Reuses the same tween in reverse, 1 to 0 over 0.2 s. The board stays active until the
    /// coroutine hides it.
    /// </summary>
    private void Evolve_WhiteScreenFadeOut()
    {
        whiteBoardTweener.from = 1f;
        whiteBoardTweener.to = 0f;
        whiteBoardTweener.duration = 0.2f;
        whiteBoardTweener.enabled = true;
        whiteBoardTweener.Reset();
    }

    /// <summary>
    /// Hides every per-material widget so that only the evolved result remains visible.
    /// </summary>
    private void Evolve_ShowFinishEffect()
    {
        SetBaseObjectStatus(false);

        foreach (GameObject effect in readyEffects2)
        {
            effect.SetActive(false);
        }

        foreach (GameObject effect in readyEffects1)
        {
            effect.SetActive(false);
        }

        foreach (GameObject effect in readyEffectLines)
        {
            effect.SetActive(false);
        }

        foreach (GameObject effect in matAddButtons)
        {
            effect.SetActive(false);
        }

        foreach (UILabel label in matAmountLabels)
        {
            label.gameObject.SetActive(false);
        }

        foreach (UISprite sp in matItemBGs)
        {
            sp.gameObject.SetActive(false);
        }

        blinkingStar.SetActive(false);
    }

    /// <summary>
    /// Runs after a successful animation: plays the finish sound, adds one to evolution_up quests
    /// keyed by the level string, refreshes the inventory root and releases the back key.
    /// </summary>
    private void ClientEvolve()
    {
        SoundManager.Instance.PlaySoundEffect("Evolve_finish");

        // quest updc
        QuestManager.instance.UpdateQuests(QuestTargetType.evolution_up,
                                           _currentInventoryItem.ObservedItem._evolutionLevel.ToString(), 1);
        
        buttonBack.gameObject.SetActive(true);

        _inventoryRoot.UpdateScAndHc();
        _inventoryRoot.UpdateScrollList(false);
        _inventoryRoot.RefreshScrollList();
        
        _blockBackKey = false;

        // The achievement counter is updated only on builds where Properties.IsBuildGoogle() is
        // true.
        if (Properties.IsBuildGoogle())
        {
            AndroidAchievementsManager.Instance.UpdateEvolutionCount();
        }
    }

    /// <summary>
    /// A full inventory stops here. A "RefreshShop" material opens the soul-store prompt. Any other
    /// material fills the single-buy panel with name, shortfall and price, and registers its own
    /// back-key entry.
    /// </summary>
    private void ShowBuyMaterialWindow(int matIndex)
    {
        if (CheckIfInventoryFull())
        {
            return;
        }

        UIInventoryItem currentItem = _currentInventoryItem;
        EvolutionData evoData = DataManager.Instance.CurEvolutionDataList.FindMatch(currentItem.ObservedItem.ItemData._level, currentItem.ObservedItem.ItemData._rareLevel, currentItem.ObservedItem._evolutionLevel);

        PlayerInventory playerInventory = PlayerInfoManager.Singleton._accountProfile.CurPlayerProfile._playerInventory;
        // Starts as the full need and is reduced by the owned count below.
        int missingAmount = evoData._needList[matIndex]._count;
        _currentMissingMaterialData = DataManager.Instance.GetItemData(evoData._needList[matIndex]._itemId);
        
        if(_currentMissingMaterialData._levelName == "RefreshShop")
        {
            string title = Localization.instance.Get("IDS_TIP_GET_GEM_FEATHER");
            UIMessageBoxManager.Instance.ShowMessageBox(title, string.Empty, MB_TYPE.MB_OKCANCEL, new UIMessageBox.OnClickCallback(OnBuyFeatherMat), true);
        }
        else
        {
            buyMaterialName.text = Localization.instance.Get(_currentMissingMaterialData._nameIds);
		    buyMaterialDescription.text = Localization.instance.Get(_currentMissingMaterialData._descriptionIds);

		    int actualAmount = playerInventory.GetItemCount(_currentMissingMaterialData);
		    // For a need of 5 with 2 owned, 3 are bought.
		    _currentMissingMaterialAmount = missingAmount - actualAmount;
		    
		    buyMaterialIcon.mainTexture = matIcons[matIndex].mainTexture;
		    buyMaterialAmount.text = "x" + _currentMissingMaterialAmount.ToString();
            buyMaterialBG.color = _rareColorList[_currentMissingMaterialData._rareLevel];
            
            // Falls back to a unit price of 100 when the material has no store entry.
            int unitPrice = 100;
		    StoreData storeDataForPrice = StoreDataManager.Instance.GetStoreData(_currentMissingMaterialData._id);
		    if (storeDataForPrice != null)
		    {
		        unitPrice = storeDataForPrice._normalInfo._hardCurrency;
		    }
		    else
		    {
		        
		    }
		    
		    int orgPrice = unitPrice * _currentMissingMaterialAmount;
            
            int nowPrice = orgPrice;

            StoreDiscountData discountEvo = StoreDataManager.Instance.GetValidDiscountDataByUIType("evolution_single");
			
			// 3 missing at 20 each is 60; with a 0.75 discount this becomes 45. Any zero result is
			// shown as 1.
			nowPrice = discountEvo != null ? (int)(orgPrice * discountEvo.discount) : orgPrice;
		    
            if (nowPrice == 0)
    		{
    			nowPrice = 1;
    		}
		    
            // Both price nodes are hidden first, then exactly one is shown, depending on whether a
            // discount applies.
            nodeSingleDiscountPrice.SetActive(false);
            nodeSingleNormalPrice.SetActive(false);
            
		    if (discountEvo != null)
		    {
		        nodeSingleDiscountPrice.SetActive(true);
		        singleDiscountPrice.text = nowPrice.ToString();
		        singleOrgPrice.text = orgPrice.ToString();
		    }
		    else
		    {
		        nodeSingleNormalPrice.SetActive(true);
		        singleNormalPrice.text = nowPrice.ToString();
		    }

            nodeSingleDiscount.SetActive(discountEvo != null);
            if (discountEvo != null)
		    {
                // Fills the discount banner with the remaining time and the multiplier as a
                // percent; 0.75 shows as "75%".
                lblSIngleDiscount.text = string.Format(Localization.instance.Get("IDS_GACHA_PROMOTION_DISCOUNT"), discountEvo.RemainTimeStr, Mathf.RoundToInt(discountEvo.discount * 100f) + "%");
		    }
		    
            // The back-key entry is pushed only when the buy panel opens.
            if (BackKeyManager.Instance)
            {
                BackKeyManager.Instance.Push(this, gameObject, OnButtonCancelBuyMissingMaterialClick, System.Reflection.MethodBase.GetCurrentMethod().Name, new System.Diagnostics.StackFrame(0, true).GetFileLineNumber());
            }
		    buyMaterialPanel.SetActive(true);
            bgBlack.SetActive(true);

            // The go-to-level button is shown only when LevelManager's _ItemToLootLevelEnabled is
            // set.
            btnGoToLevel.gameObject.SetActive(LevelManager.Singleton._ItemToLootLevelEnabled);

            // Hidden while the panel is open; OnButtonCancelBuyMissingMaterialClick restores them.
            buttonBack.gameObject.SetActive(false);
			discountBtnBuyAll.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Closes the panel, restores the back button, shows Buy All unless a "RefreshShop" material is
    /// involved, and clears the stored missing-material data. The purchase coroutines also call it
    /// to restore the screen.
    /// </summary>
    private void OnButtonCancelBuyMissingMaterialClick()
    {
        // Pops the buy panel's own entry only: a purchase's click has popped it already, and Buy
        // All opens no panel.
        if (BackKeyManager.Instance && BackKeyManager.Instance.Top()._onBack == (BackKeyManager.BackDelegate)OnButtonCancelBuyMissingMaterialClick)
        {
            BackKeyManager.Instance.Pop();
        }
        
        buyMaterialPanel.SetActive(false);
        bgBlack.SetActive(false);
        
        buttonBack.gameObject.SetActive(true);
		
		if(HasFeatherGemInMaterials() == true)
		{
			discountBtnBuyAll.gameObject.SetActive(false);
		}
		else
		{
			discountBtnBuyAll.gameObject.SetActive(true);
		}
		
        _currentMissingMaterialAmount = 0;
        _currentMissingMaterialData = null;
    }

    /// <summary>
    /// Pops the panel's back-key entry and starts the purchase. The panel itself closes only when
    /// BuyMissingMaterial completes successfully.
    /// </summary>
    private void OnButtonBuyMissingMaterialClick()
    {
        if (BackKeyManager.Instance)
        {
            BackKeyManager.Instance.Pop();
        }
        
        StartCoroutine(BuyMissingMaterial());
    }

    /// <summary>
    /// Reads the level name and difficulty before the cancel call clears
    /// _currentMissingMaterialData. Travel is allowed when the level is at least FINISHED for that
    /// difficulty or is NEW_UNLOCK; otherwise an error box is shown.
    /// </summary>
    private void OnButtonGoToLevelClick()
    {
        string levelName = _currentMissingMaterialData._levelName;
        int difficulty = _currentMissingMaterialData._levelDifficulty;
        EW_LEVEL_STATE levelState = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetLevelState(levelName, difficulty);
        if (levelState >= EW_LEVEL_STATE.FINISHED || LevelManager.Singleton.GetLevelState(levelName) == EW_LEVEL_STATE.NEW_UNLOCK)
        {
            // The world map reads these static fields when EnterLevel opens.
            WorldMapController.LevelName = levelName;
            WorldMapController.DifficultyLevel = difficulty;
            OnButtonCancelBuyMissingMaterialClick();
            UIManager.Instance.CloseUI("Inventory");
            UIManager.Instance.OpenUI("EnterLevel", null);
        }
        else
        {
            string title = Localization.instance.Get("IDS_GOTOLEVEL_ERROR");
            string msg = Localization.instance.Get("IDS_GOTOLEVEL_FAIL_REASON");
            UIMessageBoxManager.Instance.ShowMessageBox(msg, title, MB_TYPE.MB_OK, null, true);
        }
    }
    
    /// <summary>
    /// Buys the shortfall of all three materials in one request. If any of the three lacks a store
    /// entry, it stops before spending anything.
    /// </summary>
    private IEnumerator BuyAllMaterial()
    {
        int hcOld = PlayerInfoManager.Singleton.AccountProfile.HardCurrency;
        
        List<StoreData> storeDatas = new List<StoreData>();
        Cost itemCost = new Cost();

        UIInventoryItem item = _currentInventoryItem;
        EvolutionData evoData = DataManager.Instance.CurEvolutionDataList.FindMatch(item.ObservedItem.ItemData._level, item.ObservedItem.ItemData._rareLevel, item.ObservedItem._evolutionLevel);
        PlayerInventory playerInventory = PlayerInfoManager.Singleton._accountProfile.CurPlayerProfile._playerInventory;
        
        // 获取需要购买物品（包括数量为0的物品）
        for (int i = 0; i < 3; ++i)
        {
            EvolutionUpgradeNeed needItem = evoData._needList[i];
            StoreData data = StoreDataManager.Instance.GetStoreData(needItem._itemId);
            if (data != null)
            {
                storeDatas.Add(data);
            }
            else
            {
                yield break;
            }
        }
        
        // 获取需要购买物品对应的数量
        int[] amounts = new int[3];
        for (int i = 0; i < evoData._needList.Count; ++i)
        {
            int needAmount = evoData._needList[i]._count;
            ItemData missData = DataManager.Instance.GetItemData(evoData._needList[i]._itemId);
            int actualAmount = playerInventory.GetItemCount(missData);
            needAmount -= actualAmount;
            // A surplus is clamped to zero: a need of 5 with 7 owned gives -2, stored as 0.
            if (needAmount < 0)
            {
                needAmount = 0;
            }
            amounts[i] = needAmount;
        }
        
		StoreDiscountData discountData = StoreDataManager.Instance.GetValidDiscountDataByUIType("evolution_all");
		
		// Without an active "evolution_all" discount the plain price check is used, otherwise the
		// discounted one. Either fills itemCost, which the not-enough popup shows.
		bool enoughHC = discountData == null ? UIStoreItem.HaveEnoughScAndHc(storeDatas, itemCost, amounts) : UIStoreItem.HaveEnoughHCDiscount(storeDatas, itemCost, amounts, discountData.discount);
		
        if (enoughHC)
        {
            // UpdateMaterialsDisplay is passed as the completion callback, so the slots refresh
            // when the purchase finishes.
            GameManager.Instance.BuyItems(storeDatas, amounts, GameManager.EnumBuyItemType.evolution_material, "evolution_all", UpdateMaterialsDisplay);
        }
        else
        {
            GameManager.Instance.ShowNotEnoughPopup(itemCost);
            yield break;
        }

        while (GameManager.Instance.CGSStatus == EnumCGSStatus.busy)
        {
            yield return null;
        }
        
        if (GameManager.Instance.CGSStatus == EnumCGSStatus.result_error)
        {
            yield break;
        }
        
        int hcDiff = hcOld - PlayerInfoManager.Singleton.AccountProfile.HardCurrency; 
        
        // Reports spend per material as the sale or normal unit price times the amount bought, for
        // example 3 at 20 gives 60. Any discount is not applied to these figures.
        for(int i = 0; i < storeDatas.Count; i++)
        {
            ItemData materialItemData = DataManager.Instance.GetItemData(storeDatas[i]._normalInfo._itemID);
            
            int hcOfThisItem = 0;
            if(storeDatas[i].IsOnSale()){
                hcOfThisItem = storeDatas[i]._normalInfo._dissountHardCurrency * amounts[i];
            }else{
                hcOfThisItem = storeDatas[i]._normalInfo._hardCurrency * amounts[i];
            }
            KontagentManager.Instance.TrackEvolutionMaterial("HC_SINK", "Evolution", materialItemData._kontagentId, _currentInventoryItem.ObservedItem.ItemData._kontagentId, hcOfThisItem);
        }
        
        amounts = null;
        storeDatas.Clear();
        storeDatas = null;
        
        // Restores the back and Buy All buttons and clears single-buy state, then refreshes
        // currency, the list and the material slots.
        OnButtonCancelBuyMissingMaterialClick();
        _inventoryRoot.UpdateScAndHc();
        _inventoryRoot.UpdateScrollList(false);
        _inventoryRoot.RefreshScrollList();
        UpdateMaterialsDisplay();

        buttonBack.isEnabled = true;
    }

    /// <summary>
    /// The handler registered in ShowItem; it does nothing while evolution is running.
    /// </summary>
    public void OnBack()
    {
        if (!_blockBackKey)
        {
            OnBackButtonClick();
        }
    }
    
    /// <summary>
    /// Only OK opens the soul store, after marking evolution as the reason it was opened.
    /// </summary>
    public void OnBuyFeatherMat(ID_BUTTON buttonID)
    {
        if (buttonID == ID_BUTTON.ID_OK)
        {
            UISoulStore._openSource = UISoulStore.OpenSourceType.OpenSourceEvolution;
            UIManager.Instance.OpenUI("SoulStore", null);
        }
    }
    
    /// <summary>
    /// Public entry to the Buy All confirmation. Unlike OnBtnClickedBuyAll, it does not check for
    /// "RefreshShop" materials.
    /// </summary>
    public void BuyAllMat()
    {
        if (CheckIfInventoryFull())
        {
            return;
        }

        UIMessageBoxManager.Instance.ShowMessageBox(_buyAllInfo, Localization.instance.Get("IDS_BUTTON_BUY_ALL"), MB_TYPE.MB_YESNO, new UIMessageBox.OnClickCallback(OnBuyAllMat), true);
    }
    
    /// <summary>
    /// Buys _currentMissingMaterialAmount of the material chosen in ShowBuyMaterialWindow, with the
    /// "evolution_single" discount when one is active. On a missing store entry, insufficient funds
    /// or a failed request it ends early and the panel stays open.
    /// </summary>
    private IEnumerator BuyMissingMaterial()
    {
        int hcOld = PlayerInfoManager.Singleton.AccountProfile.HardCurrency;
        
        // 获得道具数据
        StoreData storeData = StoreDataManager.Instance.GetStoreData(_currentMissingMaterialData._id);
        
        if (storeData == null)
        {
            yield break;
        }
        
		StoreDiscountData storeDataDiscount = StoreDataManager.Instance.GetValidDiscountDataByUIType("evolution_single");
		
        Cost itemCost = new Cost();
        
        bool enoughHC = storeDataDiscount == null ? UIStoreItem.HaveEnoughScAndHc(storeData, itemCost, _currentMissingMaterialAmount) : UIStoreItem.HaveEnoughHCDiscount(storeData, itemCost, storeDataDiscount.discount, _currentMissingMaterialAmount);
        
        if (enoughHC)
        {
			GameManager.Instance.BuyItem(storeData, _currentMissingMaterialAmount,
                                         GameManager.EnumBuyItemType.evolution_material, "evolution_single", UpdateMaterialsDisplay);
        }
        else
        {
            GameManager.Instance.ShowNotEnoughPopup(itemCost);
            yield break;
        }
        
        while (GameManager.Instance.CGSStatus == EnumCGSStatus.busy)
        {
            yield return null;
        }
        
        if (GameManager.Instance.CGSStatus == EnumCGSStatus.result_error)
        {
            yield break;
        }
        
        // The reported spend is the actual balance change: 500 before and 455 after gives 45.
        int hcDiff = hcOld - PlayerInfoManager.Singleton.AccountProfile.HardCurrency;
        ItemData materialItemData = DataManager.Instance.GetItemData(storeData._normalInfo._itemID);
        KontagentManager.Instance.TrackEvolutionMaterial("HC_SINK", "Evolution", materialItemData._kontagentId, _currentInventoryItem.ObservedItem.ItemData._kontagentId, hcDiff);
        
        OnButtonCancelBuyMissingMaterialClick();
        _inventoryRoot.UpdateScAndHc();
        _inventoryRoot.UpdateScrollList(false);
        _inventoryRoot.RefreshScrollList();
        UpdateMaterialsDisplay();
        buttonBack.isEnabled = true;
    }
	
    /// <summary>
    /// Pops the entry pushed by ShowItem, returns the inventory to preview mode and ends any
    /// running tutorial.
    /// </summary>
    private void OnBackButtonClick()
    {
        if (BackKeyManager.Instance)
        {
            BackKeyManager.Instance.Pop();
        }
        
        _inventoryRoot.OnEnterPreviewFromEvolution();
        _inventoryRoot.RefreshScrollList();

        TryFinishTutorial();
    }

    /// <summary>
    /// Clears any earlier tutorial state first, then starts step 1 only when the evolution tutorial
    /// state is 1.
    /// </summary>
    private void TryStartTutorial()
    {
        CloseTutorial();
        
        int tutoState = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetTutorialState(TutorialTownManager._town_evolution_70);

        if (tutoState == 1)
        {
            BeginStep1();            
        }
    }

    private void BeginStep1()
    {
        tutorialColliderMask.transform.parent.gameObject.SetActive(true);
        
        _tutorialStep = 1;
        
        CloseTipsAndArrows();
        
        tutorialTips[0].SetActive(true);
        tutorialsArrows[0].SetActive(true);

        // CloseTipsAndArrows calls this with false, -15f and -80f for every arrow's parent.
        Utils.ChangeColliderZPos(tutorialsArrows[0].transform.parent.gameObject, true, 0f, -80f);
    }

    /// <summary>
    /// Returns early when no tutorial step is active.
    /// </summary>
    private void TryFinishTutorial()
    {
        if (_tutorialStep == 0)
        {
            // 如果步驟為0，則不做任何事
            return;
        }
        
        CloseTutorial();
    }

    /// <summary>
    /// Hides every tip and arrow and calls ChangeColliderZPos on each arrow's parent with false,
    /// -15f and -80f.
    /// </summary>
    private void CloseTipsAndArrows()
    {
        foreach (GameObject go in tutorialsArrows)
        {
            go.SetActive(false);
            Utils.ChangeColliderZPos(go.transform.parent.gameObject, false, -15f, -80f);
        }

        foreach (GameObject go in tutorialTips)
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Setting the step to 0 makes later UpdateMaterialsDisplay calls use real counts and the real
    /// coin cost again.
    /// </summary>
    private void CloseTutorial()
    {
        _tutorialStep = 0;
        CloseTipsAndArrows();
        tutorialColliderMask.transform.parent.gameObject.SetActive(false);
    }
}
