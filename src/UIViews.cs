/*
 * Builds each named UI screen in code rather than loading it. Build makes an inactive root, finds
 * the name in a table of builder actions and runs the matching one. Builders add the screen's
 * scripts and point prefab fields at objects kept under one shared inactive holder. They call
 * Fill, which uses reflection to give each empty public GameObject, Transform, Component or array
 * field a new child named after the field, then regroup those children under their panels and wire
 * buttons to send messages. Fill keeps any field that is already set, so a builder assigns what it
 * wants kept before calling Fill on that field's owner.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The screens that UIManager opens, by name: each entry builds the screen as its prefab would, on an
/// inactive root, with the prefabs its fields hold. A name with no entry is a blank placeholder.
/// </summary>
public static partial class UIViews
{
	/// <summary>
	/// Built by a collection initializer, which calls Add for each entry, so a repeated key throws
	/// while the class is first initialized. Short builders sit inline as lambdas and longer ones
	/// are methods below. Keys are matched exactly and are case-sensitive.
	/// </summary>
	private static readonly Dictionary<string, Action<GameObject>> _views = new Dictionary<string, Action<GameObject>>
	{
		{ "FPSMem", BuildFPSMem },
		{ "Instantiation", ui => ui.AddComponent<Instantiation>().brick = Prefab("Brick").transform },
		{ "AllocateTest", ui => ui.AddComponent<AllocateTest>().cubePrefab = Prefab("Cube", typeof(PhotonView)).transform },
		{ "AllocateSerialize", BuildAllocateSerialize },
		{ "TestAuthenticate", ui => ui.AddComponent<TestAuthenticate>() },
		{ "CGS", ui => ui.AddComponent<CGS>() },
		{ "CgsTest", ui => ui.AddComponent<CgsTest>()._itemDataList = new[] { Resources.Load<ItemDataList>("ItemDataList") } },
		{ "DynamicAssets", ui => Resources.Load<DynamicAssetLoader>("DynamicAssetLoader").LoadAllAssets(ui.transform) },
		{ "Mailbox", BuildMailbox },
		{ "ReadMail_Friend", BuildReadMail },
		{ "DeleteMail", BuildDeleteMail },
		{ "SocialFriend", BuildFriends },
		{ "UIGift", BuildGift },
		{ "Store", BuildStore },
		{ "StoreGold", BuildStoreGold },
		{ "FirstPayEvtTip", BuildFirstPayTip },
		{ "Inventory", BuildInventory },
		{ "Gacha", BuildGacha },
		{ "TownHome", BuildTownHome },
		{ "StarterDailyBonus", BuildStarterDailyBonus },
		{ "TierSpenderHc", BuildTierSpenderHc },
		{ "ScoreBoard", BuildScoreBoard },
		{ "Guild", BuildGuild },
		{ "UITownChat", BuildTownChat },
		{ "TownPlayer", BuildTownPlayer },
		{ "UIRaidBossMain", BuildRaidBossMain },
		{ "UISelectBoss", BuildSelectBoss },
		{ "UIRaidBossBattleSummary", BuildRaidBossBattleSummary },
		{ "SoulStore", BuildSoulStore },
		{ "UIGoogleGifting", BuildGoogleGifting },
		{ "UIPvPEnter", BuildPvPEnter },
		{ "PhotonServerSelect", BuildPhotonServerSelect },
		{ "UIPvPBattleSummary", BuildPvPBattleSummary },
		{ "HUDPvP", BuildHUDPvP },
		{ "WorldMapHome", BuildWorldMapHome },
		{ "EnterLevel", BuildEnterLevel },
		{ "LevelLootPreview", BuildLevelLootPreview },
		{ "BattleSummary", BuildBattleSummary },
		{ "BattleRewardsUI", BuildBattleRewards },
		{ "UISurvivalMode", BuildSurvivalMode },
	};

	/// <summary>
	/// The holder is made on the first Prefab call and shared by every prefab of every screen. The
	/// truth test uses Unity's object check, so a holder that has been destroyed is made again.
	/// </summary>
	private static GameObject _prefabs;

	/// <summary>The screen's root, inactive until its opener places it.</summary>
	public static GameObject Build(string name)
	{
		// The root is switched off before any builder adds scripts, so those scripts wait to wake
		// until the opener activates the screen.
		var ui = new GameObject(name);
		ui.SetActive(false);
		Action<GameObject> build;
		// A name missing from the table still gets a root, just with nothing on it.
		if (_views.TryGetValue(name, out build))
		{
			build(ui);
		}
		return ui;
	}

	/// <summary>
	/// An object out of the scene that Instantiate copies: it lies under an inactive holder, so it runs
	/// nothing itself. Missing art is a blank object.
	/// </summary>
	private static GameObject Prefab(string name, params Type[] components)
	{
		// Each prefab keeps its own active flag on. Only the holder is off, so a copy made outside
		// it is active as soon as its new parent is.
		if (!_prefabs)
		{
			_prefabs = new GameObject("Prefabs");
			_prefabs.SetActive(false);
		}
		// No name lookup is done, so each call makes a new object even when one of that name
		// already exists.
		var prefab = new GameObject(name);
		prefab.transform.parent = _prefabs.transform;
		foreach (Type component in components)
		{
			prefab.AddComponent(component);
		}
		return prefab;
	}

	/// <summary>
	/// Gives each empty widget field of the script a blank child of that name holding the widget, as
	/// the prefab's children would: a GameObject, a component (filled in turn), or an array of them.
	/// </summary>
	public static void Fill(Component script)
	{
		Fill(script, script.gameObject, 2);
	}

	/// <summary>
	/// Depth limits recursion. Fill(script) starts at 2, a component field is filled at one level
	/// less, and arrays are handled only while depth is above 0. Trace: a screen at 2 fills a panel
	/// component at 1, which fills its own widgets at 0, which get children but no fields of their
	/// own.
	/// </summary>
	private static void Fill(object owner, GameObject go, int depth)
	{
		// Only public instance fields are seen, so private or serialized-private fields stay as
		// the class leaves them.
		foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			Type type = field.FieldType;
			// A field that is already set is kept, except an array: its empty slots are still
			// filled, and an empty array is replaced.
			if (field.GetValue(owner) != null && !type.IsArray)
			{
				continue;
			}
			// GameObject and Transform fields get a bare child and never recurse, so they do not
			// use up depth.
			if (type == typeof(GameObject))
			{
				field.SetValue(owner, Child(go, field.Name));
			}
			else if (type == typeof(Transform))
			{
				field.SetValue(owner, Child(go, field.Name).transform);
			}
			else if (typeof(Component).IsAssignableFrom(type))
			{
				// An array type is not a Component, so arrays always fall through to the next
				// branch. Fields of other types, such as numbers, strings, colours or lists, are
				// left as they are.
				field.SetValue(owner, Widget(go, field.Name, type, depth));
			}
			else if (type.IsArray && depth > 0 && !type.GetElementType().IsValueType && type.GetElementType() != typeof(string))
			{
				field.SetValue(owner, WidgetArray(go, field.Name, type.GetElementType(), (Array)field.GetValue(owner), depth));
			}
		}
	}

	private static Component Widget(GameObject parent, string name, Type type, int depth)
	{
		// Child adds the field's own type, so the component found is exactly that type and not a
		// subclass.
		Component widget = Child(parent, name, type).GetComponent(type);
		// Widgets deriving from UIWidget, such as labels and sprites, are not filled further, so
		// their public settings stay at the class defaults.
		if (depth > 0 && !(widget is UIWidget))
		{
			Fill(widget, widget.gameObject, depth - 1);
		}
		return widget;
	}

	// The array's empty slots (three when it has none): objects, widgets, or plain records whose
	// widget fields get children of their own.
	private static Array WidgetArray(GameObject parent, string name, Type elementType, Array array, int depth)
	{
		// Trace: an unset or zero-length field named _tabs becomes three slots with children
		// _tabs0, _tabs1 and _tabs2. A preset new GameObject[4] keeps its length and gets four
		// children.
		if (array == null || array.Length == 0)
		{
			array = Array.CreateInstance(elementType, 3);
		}
		for (int i = 0; i < array.Length; i++)
		{
			// Slots that are already set are kept, and their children are not made again.
			if (array.GetValue(i) != null)
			{
				continue;
			}
			if (elementType == typeof(GameObject))
			{
				array.SetValue(Child(parent, name + i), i);
			}
			else if (elementType == typeof(Transform))
			{
				array.SetValue(Child(parent, name + i).transform, i);
			}
			else if (typeof(Component).IsAssignableFrom(elementType))
			{
				array.SetValue(Widget(parent, name + i, elementType, depth - 1), i);
			}
			else
			{
				// A plain record needs a public parameterless constructor. Its own fields are
				// filled onto a child named for its slot, one level shallower.
				object record = Activator.CreateInstance(elementType);
				Fill(record, Child(parent, name + i), depth - 1);
				array.SetValue(record, i);
			}
		}
		return array;
	}

	/// <summary>Makes the object a button that sends functionName to target when tapped.</summary>
	private static void Button(GameObject button, GameObject target, string functionName)
	{
		// An object that already has a UIButtonMessage has its target and function overwritten
		// rather than getting a second one.
		UIButtonMessage message = button.GetComponent<UIButtonMessage>() ?? button.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = functionName;
	}

	// A prefab of the item: the script on its root, its widgets filled.
	private static T ItemPrefab<T>(string name) where T : Component
	{
		// The script is added while the prefab lies under the inactive holder, so it does not
		// wake, and Fill gives it its widgets before any copy is made.
		T item = Prefab(name, typeof(T)).GetComponent<T>();
		Fill(item);
		return item;
	}

	private static void BuildMailbox(GameObject ui)
	{
		var mailbox = ui.AddComponent<UIMailbox>();
		mailbox._mailItemPrefab = ItemPrefab<UIMailItem>("MailItem");
		// The delete button targets the item's own object. When Instantiate copies the item,
		// references inside the copied hierarchy point into the copy, so each row's button
		// messages its own row.
		Button(mailbox._mailItemPrefab._deleteButton, mailbox._mailItemPrefab.gameObject, "OnClickDeleteMail");
		// The item prefab is assigned before this call, so Fill keeps it instead of making a blank
		// _mailItemPrefab child under the screen.
		Fill(mailbox);
		Button(Child(ui, "Back"), ui, "OnClickBack");
	}

	private static void BuildReadMail(GameObject ui)
	{
		var read = ui.AddComponent<UIMailReadHandler>();
		Fill(read);
		Button(Child(read._friendButtons, "Accept"), ui, "OnClickAcceptAdd");
		Button(Child(read._friendButtons, "Decline"), ui, "OnClickDecline");
		// Fill puts every widget directly under the screen. Moving them under their group object
		// means switching the group on or off takes its buttons with it.
		foreach (GameObject button in new[] { read._giftClaimBtn, read._giftDeleteBtn, read._systemButtonMessage.gameObject, read._systemButtonLabel.gameObject })
		{
			button.transform.parent = read._systemButtons.transform;
		}
		Button(read._giftClaimBtn, ui, "OnClickDeleteGiftMail");
		Button(read._giftDeleteBtn, ui, "OnClickDelete");
		Button(read._systemButtonMessage.gameObject, ui, "OnClickBackToMailbox");
		read._guildYes.transform.parent = read._guildButtons.transform;
		read._guildNo.transform.parent = read._guildButtons.transform;
		Button(read._guildYes.gameObject, ui, "OnClickAcceptGuild");
		Button(read._guildNo.gameObject, ui, "OnClickDeclineGuild");
		// If _attachItems started empty, Fill made three attachment items, and all of them move
		// under the attachment object.
		foreach (UIMailAttachItem item in read._attachItems)
		{
			item.transform.parent = read._attachment.transform;
		}
		Button(Child(ui, "Back"), ui, "OnClickBackToMailbox");
	}

	private static void BuildDeleteMail(GameObject ui)
	{
		ui.AddComponent<UIMailDeleteHandler>();
		Button(Child(ui, "OK"), ui, "OnClickOK");
		Button(Child(ui, "Cancel"), ui, "OnClickCancel");
		// The checkbox starts unchecked and reports its changes to the screen root through
		// OnActivateWarn.
		var warn = Child(ui, "DontWarnAgain", typeof(UICheckbox)).GetComponent<UICheckbox>();
		warn.isChecked = false;
		warn.eventReceiver = ui;
		warn.functionName = "OnActivateWarn";
	}

	private static void BuildFriends(GameObject ui)
	{
		var friends = ui.AddComponent<UIFriendsHandler>();
		// Both item prefabs are set before Fill, so Fill keeps them.
		friends._friendCellPrefab = ItemPrefab<UIFriendCell>("FriendCell");
		friends._rewardItemPrefab = ItemPrefab<UIInviteCodeRewardItem>("InviteReward");
		Fill(friends);
		Button(Child(ui, "Back"), ui, "OnClickBack");
	}

	private static void BuildGift(GameObject ui)
	{
		var gift = ui.AddComponent<UIGift>();
		gift._giftItemPrefab = ItemPrefab<UIGiftItem>("GiftItem");
		// These components are added to objects Fill has already made for the prefab's fields, so
		// copies of the row carry them.
		gift._giftItemPrefab._buyButton.gameObject.AddComponent<UIButtonMessage>();
		gift._giftItemPrefab._webTexture.gameObject.AddComponent<UITexture>();
		Fill(gift);
		Button(Child(ui, "Back"), ui, "OnClickBack");
	}

	/// <summary>Makes each object a button whose script wires its own target and function.</summary>
	private static void Buttons(params GameObject[] buttons)
	{
		foreach (GameObject button in buttons)
		{
			button.AddComponent<UIButtonMessage>();
		}
	}

	// A store row: its buy button, and the first-pay rewards it may show.
	private static GameObject StoreItemPrefab(UIStoreItem.STORE_ITEM_TYPE itemType)
	{
		GameObject prefab = Prefab("StoreItem", typeof(UIStoreItem));
		var item = prefab.GetComponent<UIStoreItem>();
		item._itemType = itemType;
		// The first-pay reward prefab lies under the shared holder, not under the row, so copying
		// a row does not copy it.
		item._firstPayEvtPrefab = ItemPrefab<UIFirstPayRewardItem>("FirstPayReward").gameObject;
		Fill(item);
		// Buttons adds UIButtonMessage with no target, so the row's script must set the target
		// itself.
		Buttons(item._buyButton);
		// The tutorial's arrow lies two levels under its row, whose collider the row moves to the front;
		// it shows when the tutorial points at the row.
		item._tutorialArrow.transform.parent = Child(prefab, "Tutorial").transform;
		item._tutorialArrow.SetActive(false);
		return prefab;
	}

	private static UITopPanel TopPanel(GameObject ui)
	{
		var top = Child(ui, "TopPanel", typeof(UITopPanel)).GetComponent<UITopPanel>();
		Fill(top);
		// The panel is found only through its child object; callers here do not keep the return
		// value.
		Buttons(top._freeButton, top._scButton, top._hcButton);
		return top;
	}

	private static void BuildStore(GameObject ui)
	{
		var store = ui.AddComponent<UIStore>();
		// Each store screen makes its own row prefab, so STORE and IAP rows never share one
		// object.
		store._uiStoreItem = StoreItemPrefab(UIStoreItem.STORE_ITEM_TYPE.STORE);
		Fill(store);
		TopPanel(ui);
		Buttons(store._backButton, store._gachaButton);
		// Each filter button gets a numbered function; index 0 sends OnFilter1, so three default
		// slots send OnFilter1 to OnFilter3.
		for (int i = 0; i < store._filterButtons.Length; i++)
		{
			Button(store._filterButtons[i], ui, "OnFilter" + (i + 1));
		}
		Button(store._ad1, ui, "OnAD1Press");
		Button(store._ad2, ui, "OnAD2Press");
		Button(store._moreGame, ui, "OnMoreGames");
		store._tutorialColliderMask.transform.parent = Child(ui, "Tutorial").transform;
		foreach (GameObject tip in store._tutorialTips)
		{
			Child(tip, "Text", typeof(UILabel));
		}
	}

	private static void BuildStoreGold(GameObject ui)
	{
		var gold = ui.AddComponent<UIStoreGold>();
		gold._uiStoreItem = StoreItemPrefab(UIStoreItem.STORE_ITEM_TYPE.IAP);
		Fill(gold);
		TopPanel(ui);
		Buttons(gold._hcButton, gold._tokenButton, gold._backButton, gold._blankButton, gold._AD1, gold._AD2, gold._uiStoreGold);
		// Each tab gets a Page child of its own, and all tabs share one array of the whole group,
		// which includes the tab itself.
		foreach (TabButton tab in gold._tabs)
		{
			tab._page = Child(tab.gameObject, "Page");
			tab._others = gold._tabs;
		}
		// Fill(gold) has already filled the detail panel's fields. ItemDetail reads _progressBar
		// and _stars, so it needs them set first.
		ItemDetail(gold._itemDetailPanel);
	}

	// The item detail panel: its progress bar's fill and its stars under a row of their own.
	private static void ItemDetail(UIInventoryDetail detail)
	{
		// The progress bar's foreground is a new sprite under the bar, so the fill is drawn by
		// that sprite.
		detail._progressBar.foreground = Child(detail._progressBar.gameObject, "Foreground", typeof(UISprite)).transform;
		Transform stars = Child(detail.gameObject, "Stars").transform;
		// Each star moves under one Stars row and gets its own alpha tween.
		foreach (UISprite star in detail._stars)
		{
			star.transform.parent = stars;
			star.gameObject.AddComponent<TweenAlpha>();
		}
	}

	private static void BuildFirstPayTip(GameObject ui)
	{
		Fill(ui.AddComponent<UIFirstPayEvtPopup>());
		Button(Child(ui, "BuyHC"), ui, "OnClickBuyHC");
		Button(Child(ui, "Close"), ui, "OnClose");
	}

	// The inventory list, with the fusion panel on an inactive child: each add slot is a button
	// with its texture, flashing icon and rarity background.
	private static void BuildInventory(GameObject ui)
	{
		var inventory = ui.AddComponent<UIInventory>();
		inventory._itemPrefab = ItemPrefab<UIInventoryItem>("InventoryItem");
		// Fusion starts switched off inside the inactive screen. Assigning it to _fusion before
		// the final Fill(inventory) keeps Fill from making a second one.
		GameObject panel = Child(ui, "Fusion");
		panel.SetActive(false);
		var fusion = panel.AddComponent<UIFusion>();
		inventory._fusion = fusion;
		Fill(fusion);
		fusion._tutorialColliderMask.transform.parent = Child(panel, "Tutorial").transform;
		foreach (GameObject tip in fusion._tutorialTips)
		{
			Child(tip, "Text", typeof(UILabel));
		}
		// Every add slot sends OnClickAddButton to the fusion panel, so the slots are told apart
		// only by what the panel's script reads.
		foreach (GameObject slot in fusion._addButtons)
		{
			Button(slot, panel, "OnClickAddButton");
			slot.AddComponent<UIImageButton>();
			Child(slot, "Texture", typeof(UITexture));
			Child(slot, "Icon", typeof(UISprite), typeof(UIAlphaFlash));
			Child(slot, "RareBg", typeof(UISprite));
		}
		Button(fusion._fusionButton, panel, "OnClickFusionButton");
		Button(fusion._inventoryButton, panel, "OnClickBackButton");
		fusion._fusionProgressBar.foreground = Child(fusion._fusionProgressBar.gameObject, "Foreground", typeof(UISprite)).transform;
		GameObject evoPanel = Child(ui, "Evolution");
		var evolution = evoPanel.AddComponent<UIEvolution>();
		inventory._evolutionPanel = evoPanel;
		// Five colours, so any index into this list must stay within 0 to 4.
		evolution._rareColorList = new[] { Color.white, new Color(0f, 1f, 0f), new Color(0f, 0.5f, 1f), new Color(0.6f, 0.2f, 0.8f), new Color(1f, 0.5f, 0f) };
		evolution.blinkingStar = Child(evoPanel, "BlinkingStar", typeof(UISprite), typeof(TweenAlpha));
		evolution.animationStarList = Child(evoPanel, "AnimationStarList", typeof(UIEvolutionStarList));
		// The star list is filled on its own first. Since blinkingStar and animationStarList are
		// already set, Fill(evolution) keeps them.
		Fill(evolution.animationStarList.GetComponent<UIEvolutionStarList>());
		Fill(evolution);
		evolution.whiteBoardTweener.gameObject.AddComponent<UISprite>();
		evolution.tutorialColliderMask.transform.parent = Child(evoPanel, "Tutorial").transform;
		// The plus buttons are numbered from 1: index 0 sends OnButtonPlusClick1.
		for (int i = 0; i < evolution.matAddButtons.Length; i++) Button(evolution.matAddButtons[i], evoPanel, "OnButtonPlusClick" + (i + 1));
		Button(evolution.buttonBack.gameObject, evoPanel, "OnBackButtonClick");
		// The buy-all button sits under the discounted buy-all object, so hiding that object hides
		// it too.
		evolution.buttonBuyAll.transform.parent = evolution.discountBtnBuyAll.transform;
		Button(evolution.buttonBuyAll.gameObject, evoPanel, "OnBtnClickedBuyAll");
		Button(evolution.buttonEvolve, evoPanel, "OnButtonEvolutionClick");
		// Each widget is moved by its transform, so labels, sprites and plain objects are handled
		// the same way.
		foreach (Component widget in new Component[] { evolution.buyMaterialIcon, evolution.buyMaterialName, evolution.buyMaterialDescription, evolution.buyMaterialAmount, evolution.buyMaterialBG, evolution.btnGoToLevel, evolution.nodeSingleNormalPrice.transform, evolution.nodeSingleDiscountPrice.transform, evolution.nodeSingleDiscount.transform })
			widget.transform.parent = evolution.buyMaterialPanel.transform;
		Button(evolution.btnGoToLevel.gameObject, evoPanel, "OnButtonGoToLevelClick");
		Button(Child(evolution.buyMaterialPanel, "Buy"), evoPanel, "OnButtonBuyMissingMaterialClick");
		Button(Child(evolution.buyMaterialPanel, "Cancel"), evoPanel, "OnButtonCancelBuyMissingMaterialClick");
		GameObject combinePanel = Child(ui, "CombineRune");
		var combine = combinePanel.AddComponent<UIInventoryCombineRune>();
		inventory._combineRune = combine;
		Fill(combine);
		// These are added after Fill, which already gave each field its object, so these buttons
		// must set their own target.
		Buttons(combine._hcButton.gameObject, combine._scButton.gameObject, combine._successConfirmButton.gameObject, combine._failedConfirmButton.gameObject, combine._failedMakeOfferingButton.gameObject);
		foreach (Component widget in new Component[] { combine._leftAtt, combine._leftCount, combine._leftBG, combine._leftIcon, combine._rightAtt, combine._rightCount, combine._rightBG, combine._rightIcon, combine._hcButton, combine._hcNeeded, combine._hcTips, combine._scButton, combine._scNeeded, combine._scTips, combine._combineEffect.transform })
			widget.transform.parent = combine._combineRunePanel.transform;
		Button(Child(combine._combineRunePanel, "Close"), combinePanel, "OnClickClose");
		foreach (Component widget in new Component[] { combine._successRuneName, combine._successRuneIcon, combine._successRuneBG, combine._successRuneAtt, combine._successConfirmButton })
			widget.transform.parent = combine._combineRuneSuccessPanel.transform;
		foreach (Component widget in new Component[] { combine._failedTips, combine._failedTokenIcon, combine._failedConfirmButton, combine._failedMakeOfferingButton })
			widget.transform.parent = combine._combineRuneFailedPanel.transform;
		// Made, filled and given its star row before the final Fill(inventory), which then keeps
		// it. It starts hidden.
		inventory._detailPanel = Child(ui, "Detail", typeof(UIInventoryDetail)).GetComponent<UIInventoryDetail>();
		Fill(inventory._detailPanel);
		ItemDetail(inventory._detailPanel);
		// A separate five-colour list from the evolution one, with the same 0 to 4 index range.
		inventory._detailPanel._nameColor = new[] { Color.white, new Color(0f, 1f, 0f), new Color(0f, 0.5f, 1f), new Color(0.6f, 0.2f, 0.8f), new Color(1f, 0.5f, 0f) };
		inventory._detailPanel.gameObject.SetActive(false);
		// Runs last, after every sub-panel and prefab field is set, so Fill only adds what is
		// still empty.
		Fill(inventory);
		Button(Child(ui, "Back"), ui, "OnBack");
	}

	// The gacha: the boxes on the home page, the page that opens one or ten of a box, and the result.
	private static void BuildGacha(GameObject ui)
	{
		var gacha = ui.AddComponent<UIGacha>();
		gacha._gachaItemPrefab = ItemPrefab<UIGachaItem>("GachaItem");
		// The choice page starts off, and its handler waits to wake until both the screen and the
		// page are active.
		GameObject page = Child(ui, "Choice");
		page.SetActive(false);
		var handler = page.AddComponent<UIGachaHandler>();
		gacha._gachaHandler = handler;
		// The home screen and the handler point at each other, so each can reach the other
		// directly.
		handler._gachaHome = gacha;
		// The loot prefab points at the handler inside the screen. That handler lies outside the
		// copied hierarchy, so every copy of the loot item keeps pointing at the same handler.
		var loot = Prefab("GachaLootItem", typeof(UIGachaItemHandle)).GetComponent<UIGachaItemHandle>();
		loot._parentUI = handler;
		Fill(loot);
		handler._gachaItemPrefab = loot.gameObject;
		handler._ShowCountPerGrid = 6;
		// Four empty slots are set before Fill(handler), which keeps the length and fills
		// _effects0 to _effects3.
		handler._effects = new GameObject[4];
		handler._leftAnchor = Child(page, "_leftAnchor", typeof(UIAnchor)).transform;
		handler.detailUICtrl = Child(page, "Detail", typeof(UIInventoryDetail)).GetComponent<UIInventoryDetail>();
		Fill(handler.detailUICtrl);
		ItemDetail(handler.detailUICtrl);
		Fill(handler);
		handler.detailUICtrl.transform.parent = handler._nodeDetail.transform;
		Button(Child(handler._nodeDetail, "Close"), page, "CloseItemDetail");
		// The list nodes go under offset Transforms that Fill made, so moving an offset moves its
		// list.
		handler.list1_node.transform.parent = handler.list1NodeOffset;
		handler.list10_node.transform.parent = handler.list10NodeOffset;
		Child(handler.list1_node, "Grid", typeof(UIGrid));
		Child(handler.list10_node, "Grid", typeof(UIGrid));
		handler._openAll.transform.parent = handler._buyAll.transform;
		foreach (Component widget in new Component[] { handler._buyAllCount, handler._buyAllText, handler._buyAllIcon }) widget.transform.parent = handler._buyAll.transform;
		Button(handler._backBtn.gameObject, page, "OnClickBack");
		Button(handler._open1.gameObject, page, "OnOpen1");
		Button(handler._open10.gameObject, page, "OnOpen10");
		Button(handler._openAll.gameObject, page, "OnOpenAll");
		Button(handler._openActivity.gameObject, page, "OnOpenActivity");
		// The tween gets a sprite on its object; it reports OnAlphaOver to the page when it
		// finishes, and starts switched off.
		handler._alphaTween.gameObject.AddComponent<UISprite>();
		handler._alphaTween.eventReceiver = page;
		handler._alphaTween.callWhenFinished = "OnAlphaOver";
		handler._alphaTween.gameObject.SetActive(false);
		// The tabs are set before Fill(gacha) so it keeps them, then moved under the home panel
		// once Fill has made that panel.
		gacha._tabGear = Child(ui, "TabGear", typeof(UICheckbox)).GetComponent<UICheckbox>();
		gacha._tabRune = Child(ui, "TabRune", typeof(UICheckbox)).GetComponent<UICheckbox>();
		Fill(gacha);
		gacha._grid.transform.parent = gacha._homePanel.transform;
		gacha._tabGear.transform.parent = gacha._homePanel.transform;
		gacha._tabRune.transform.parent = gacha._homePanel.transform;
		Button(Child(gacha._homePanel, "Back"), ui, "OnClickBack");
		gacha._resultGrid.transform.parent = gacha._resultPanel.transform;
		Button(Child(gacha._resultPanel, "Close"), ui, "OnClickCloseResult");
	}

	// The starter bonus: a group of pack items for each of the seven days, and the item detail.
	private static void BuildStarterDailyBonus(GameObject ui)
	{
		var bonus = ui.AddComponent<UIStarterDailyBonus>();
		Fill(bonus);
		// _detailUICtrl and _nodeDetail come from Fill(bonus) just above, so this line must follow
		// it.
		bonus._detailUICtrl.transform.parent = bonus._nodeDetail.transform;
		ItemDetail(bonus._detailUICtrl);
		// One prefab is shared by all seven day groups.
		GameObject packItem = ItemPrefab<UIStarterPackItem>("StarterPackItem").gameObject;
		for (int day = 1; day <= 7; day++)
		{
			GameObject go = Child(ui, "Day" + day);
			// The group is added while its day is off. Switching the day back on afterwards only
			// sets its own flag, and the screen root is still inactive, so the group still waits
			// for the screen.
			go.SetActive(false);
			var group = go.AddComponent<UIStarterGroup>();
			group._itemPrefab = packItem;
			Fill(group);
			group._dragPanel.gameObject.AddComponent<UIPanel>();
			group._itemGrid.transform.parent = group._dragPanel.transform;
			group._claimBtnObj.AddComponent<UIImageButton>();
			Button(group._claimBtnObj, go, "OnTapCailm");
			go.SetActive(true);
			// Fill does not create lists, so _groupItemList must already exist on the script. The
			// days are added in order Day1 to Day7.
			bonus._groupItemList.Add(group);
		}
		Button(Child(ui, "Back"), ui, "OnClose");
	}

	// The tiered spender campaign: its reward rows in a dragged panel, the banner and the web page.
	private static void BuildTierSpenderHc(GameObject ui)
	{
		var spender = ui.AddComponent<UITierSpenderHc>();
		var row = ItemPrefab<UITierRewardItem>("TierRewardItem");
		// Renames the object Fill named _apLabel, so copies of the row carry the name ApLabel.
		row._apLabel.name = "ApLabel";
		row._reachedColor = Color.white;
		row._nextColor = new Color(1f, 1f, 0f);
		row._futureColor = new Color(0.5f, 0.5f, 0.5f);
		spender._rewardPrefab = row.gameObject;
		Fill(spender);
		// The grid moves from the screen root into the draggable panel, so dragging the panel
		// scrolls the rows.
		GameObject panel = Child(ui, "RewardPanel", typeof(UIPanel), typeof(UIDraggablePanel));
		spender._rewardGrid.transform.parent = panel.transform;
		spender._topBanner.gameObject.AddComponent<UITexture>();
		Button(Child(ui, "Back"), ui, "OnClose");
	}

	// The town: its counters and tips, the tool bar that slides out, and a button for each place.
	private static void BuildTownHome(GameObject ui)
	{
		var town = ui.AddComponent<UITownHome>();
		// Eight preset slots make Fill create _arrow0 to _arrow7, which the tool loop and the
		// nickname then take as parents.
		town._arrow = new GameObject[8];
		var hud = Child(ui, "TierSpenderHcHud", typeof(UITierSpenderHcHud)).GetComponent<UITierSpenderHcHud>();
		Fill(hud);
		// The number effect is attached to the HC level label and told to drive that same label.
		hud._lvLabelChangeEff = hud._hcLvLabel.gameObject.AddComponent<NumberIncreaseEffect>();
		hud._lvLabelChangeEff._label = hud._hcLvLabel;
		hud._defaultCircleSpName = "hc_circle";
		hud._maxLvCircleSpName = "hc_circle_max";
		town._tierSpenderHcHud = hud;
		Fill(town);
		// The top bar is filled so its widgets exist, but it is not kept in any field here.
		Fill(Child(ui, "BattleTopBar", typeof(HUDBattleTopBar)).GetComponent<HUDBattleTopBar>());
		Child(ui, "Anchor(left)");
		Buttons(town._giftButton, town._monthCardButton);
		town._contextIcon.transform.parent = Child(ui, "Context").transform;
		// Context was made on the line above and is the context icon's parent, so the button is
		// its sibling under Context.
		Button(Child(town._contextIcon.transform.parent.gameObject, "ContextButton"), ui, "OnOpenTournament");
		Child(town._contextIcon.gameObject, "Icon", typeof(UISprite));
		// Tapping the tool-bar toggle plays a 400-unit leftward offset on the bar and reports
		// OnExtendToolsFinished to the screen when done.
		var slide = Child(ui, "ExtendTools", typeof(MyUIButtonPlayAnimation)).GetComponent<MyUIButtonPlayAnimation>();
		slide.target = town._offsetTransform;
		slide.offset = new Vector3(-400f, 0f, 0f);
		slide.eventReceiver = ui;
		slide.callWhenFinished = "OnExtendToolsFinished";
		// The tool bar's buttons, each with its arrow for the tutorials.
		string[,] tools =
		{
			{ "Button(WorldMap)", "OnStartBattle" }, { "Button(Inventory)", "OnInventoryButton" },
			{ "Button(Store)", "OnStoreButton" }, { "Button(Skills)", "OnOpenSkills" },
			{ "Button(Quest)", "OnQuestButtonClick" }, { "Button(Gacha)", "OnClickGacha" },
			{ "Button(DailyBonus)", "OnTapDailBonus" }, { "Button(Mail)", "OnOpenMailbox" },
			{ "Button(Social)", "OnClickOpenSocial" }, { "Button(Guild)", "OnClickOpenGuild" },
			{ "Button(Leaderboard)", "OnOpenLeaderboard" },
		};
		// Buttons are created under the bar's offset transform, so they slide with it.
		for (int i = 0; i < tools.GetLength(0); i++)
		{
			GameObject button = Child(town._offsetTransform.gameObject, tools[i, 0]);
			Button(button, ui, tools[i, 1]);
			// Only the first seven tools, WorldMap to DailyBonus, take an arrow, using _arrow0 to
			// _arrow6.
			if (i < 7)
			{
				town._arrow[i].transform.parent = button.transform;
			}
		}
		// The eighth arrow, _arrow7, goes to the nickname instead of a tool.
		town._arrow[7].transform.parent = town._playerNickname.transform;
		// Find matches the exact child names the loop just made, so a renamed tools entry would
		// leave these icons without their button as parent.
		town._guildButtonIcon.transform.parent = town._offsetTransform.Find("Button(Guild)");
		town._leaderboardButtonIcon.transform.parent = town._offsetTransform.Find("Button(Leaderboard)");
		town._tutorialColliderMask.transform.parent = town._tutorialPanel.transform;
		foreach (GameObject tip in town._townTips)
		{
			Button(tip, ui, "OnCloseTips");
		}
		// Fill does not create lists, so _tipPosList must already exist. The two entries use
		// TipPosition0 and TipPosition1.
		for (int i = 0; i < 2; i++)
		{
			town._tipPosList.Add(new UITownHome.EventTipPositon { _tipTf = Child(ui, "TipPosition" + i).transform });
		}
		Button(town._dailyBonusBtnObj, ui, "OnTapDailBonus");
		Button(town._tierSpenderHcBtnObj, ui, "OnTapTierSpenderUI");
		Button(town._raidBossBtnObj, ui, "OnBtnClickedRaidBoss");
		Button(town._gachaEvtTipObj, ui, "OnOpenEventGacha");
		// The PvP and survival buttons, each under its lock icon, which takes the tap while it shows.
		ModeButton(ui, "Button(PvP)", town._pvpModeLockIcon, "OnOpenPvPMode");
		ModeButton(ui, "Button(Survival)", town._survivalModeLockIcon, "OnOpenSurvivalMode");
	}

	private static void ModeButton(GameObject ui, string name, GameObject lockIcon, string functionName)
	{
		// Both the button and its lock icon send the same function to the screen, so a tap reaches
		// the screen whether or not the lock is shown.
		GameObject button = Child(ui, name);
		Button(button, ui, functionName);
		Button(lockIcon, ui, functionName);
		lockIcon.transform.parent = button.transform;
	}

	// A child of that name; its scripts are added once it is under the parent, so that they wake
	// with the screen.
	private static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		// Like Prefab, this always makes a new object, so two calls with one name under one parent
		// give two siblings.
		var child = new GameObject(name);
		child.transform.parent = parent.transform;
		foreach (Type component in components)
		{
			child.AddComponent(component);
		}
		return child;
	}

	// The sampler: the checker, its three sources, the console store, and the web store where the
	// GAME_FPSMEM_URL setting names an address.
	private static void BuildFPSMem(GameObject ui)
	{
		ui.AddComponent<FPSMemDataBase>();
		ui.AddComponent<FPSMemDataPlatform>();
		ui.AddComponent<FPSMemDataScene>();
		ui.AddComponent<FPSMemStoreConsole>();
		var web = ui.AddComponent<FPSMemStoreWeb>();
		// With the setting unset the value is null, which IsNullOrEmpty treats like an empty
		// address, so the web store is switched off.
		web.WebStoreAddress = Environment.GetEnvironmentVariable("GAME_FPSMEM_URL");
		web.enabled = !string.IsNullOrEmpty(web.WebStoreAddress);
	}

	// This peer's view and another's copy of it with the same view id, which reads what the first writes.
	private static void BuildAllocateSerialize(GameObject ui)
	{
		// The loop runs twice: Mine with health 100 and isMine true, then Remote with health 0 and
		// isMine false. Both use view id 1 and observe their own AllocateSerialize.
		foreach (bool mine in new[] { true, false })
		{
			GameObject go = Child(ui, mine ? "Mine" : "Remote", typeof(AllocateSerialize), typeof(PhotonView));
			go.GetComponent<AllocateSerialize>().currentHealth = mine ? 100 : 0;
			var view = go.GetComponent<PhotonView>();
			view.viewID = 1;
			view.isMine = mine;
			view.observed = go.GetComponent<AllocateSerialize>();
		}
	}
}
