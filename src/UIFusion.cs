/*
 * Drives the item fusion screen: the player fills up to UIInventory.MAX_FUSION_ITEMS material
 * slots for the current item, the screen totals the XP and soft-currency cost they give, and the
 * fusion button sends a request to the game server. EnterFusion sets the current item and resets
 * every slot, FusionReady fills the slots and previews the level gain, and DoFusion picks the
 * tutorial or the normal request. A successful reply snapshots the old item and starts
 * HandleFusion, which animates, copies the server's level and XP onto the item and resets.
 * _tutorialStep moves a guided tutorial through the add and fusion buttons.
 */
using AJavaTools;
using Zenmetor.Plugins.ASocial;
using Zenmetor.Utils;
using zenmetor.Telbeto;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;

public class UIFusion : MonoBehaviour
{
	/// <summary>
	/// Full-screen mask that SetMaskAll shows, hides or fades.
	/// </summary>
	public GameObject _blackMaskAll;
	/// <summary>
	/// One button per material slot. Awake reads the children named Texture, Icon and RareBg from
	/// each one, so every entry must be assigned and must have those children.
	/// </summary>
	public GameObject[] _addButtons = new GameObject[UIInventory.MAX_FUSION_ITEMS];
	public UITexture _currentTexture;
	public UISprite _currentRareBg;
	public GameObject _fusionButton;
	public GameObject _inventoryButton;
	public UILabel _fusionInfomation;
	public UILabel _fusionInfomation2;
	public Transform _rotateAnchor;
	public GameObject _blackMask;
	/// <summary>
	/// Index 0 is spawned on each slot while fusing, index 1 on the current item while fusing, and
	/// index 2 on the current item when fusing ends.
	/// </summary>
	[HideInInspector]
	public GameObject[] _particlePrefabs = new GameObject[3];
	/// <summary>
	/// Seconds that FusionAnimation spins _rotateAnchor before snapping it back.
	/// </summary>
	public float _rotateTime = 3f;
	/// <summary>
	/// Degrees per second subtracted from the anchor's z angle each frame.
	/// </summary>
	public float _rotateSpeed = 5f;
	private float _rotTimer;
	private UITexture[] _fusionTexture = new UITexture[UIInventory.MAX_FUSION_ITEMS];
	private GameObject[] _addIcons = new GameObject[UIInventory.MAX_FUSION_ITEMS];
	private UISprite[] _rareIcons = new UISprite[UIInventory.MAX_FUSION_ITEMS];
	/// <summary>
	/// Chosen materials in slot order: slot i shows _fusionItems[i], and slots past Count show the
	/// plus icon.
	/// </summary>
	private List<UIInventoryItem> _fusionItems = new List<UIInventoryItem>();
	/// <summary>
	/// Recomputed by UpdateFusionInfo, replaced by the server's xp_sum on success, then used up to
	/// zero by AddXpAnimation.
	/// </summary>
	private int _totalXp;
	/// <summary>
	/// Soft-currency cost of the current selection, compared against the balance in DoFusion.
	/// </summary>
	private int _totalSc;
	/// <summary>
	/// Levels the selection would add, from GetLevelUp; it drives the "up" suffix and the attribute
	/// preview.
	/// </summary>
	private int _levelUp;
	private UIInventoryItem _currentItem;
	private UIInventory _uiInventory;
	public UILabel _itemName;
	public UILabel _fusionLevel;
	public UILabel _fusionProgressValue;
	public UISlider _fusionProgressBar;
	public UIAlphaFlash _progressBarFlash;
	public UILabel _fusionLevel_max;
	public UILabel[] _attributes = new UILabel[7];
	public UILabel[] _attributes_max = new UILabel[5];
	/// <summary>
	/// Copy of the item taken before the animation changes it, handed to the result screen.
	/// </summary>
	private ItemInventory _oldItemInventory;
	/// <summary>
	/// Set when the fusion button is pressed; cleared by ResetFusion or by a server error that
	/// carries a code.
	/// </summary>
	public bool _blockBackKey;
	/// <summary>
	/// Set while a normal fusion request is pending, so repeated presses of the fusion button are
	/// ignored.
	/// </summary>
	private bool _isFusing;
	/// <summary>
	/// Request arguments kept in fields because the handler registered with ConnectManager takes no
	/// parameters.
	/// </summary>
	private int _send_fusionPos;
	private ArrayList _send_fusionList;
	/// <summary>
	/// Item state decoded from the server reply. If the reply lists several items, the last one is
	/// kept. HandleFusion copies its level and XP onto the current item.
	/// </summary>
	private ItemInventory _fusionItemInventory;
	private GameObject[] _particleObjs = new GameObject[UIInventory.MAX_FUSION_ITEMS];
	private GameObject[] _particleOnFusionItem = new GameObject[2];
	public GameObject _tutorialColliderMask;
	public GameObject _backArrow;
	public GameObject _fusionArrow;
	public GameObject _addArrow;
	/// <summary>
	/// Tutorial progress: 0 means no tutorial is shown. BeginStep4 sets 4, the add button moves 4
	/// to 5, and BeginStep12 acts only when the step is 11.
	/// </summary>
	public int _tutorialStep;
	public GameObject[] _tutorialTips = new GameObject[3];
	public int LevelUp
	{
		get
		{
			return this._levelUp;
		}
	}
	public UIInventoryItem CurrentItem
	{
		get
		{
			return this._currentItem;
		}
	}
	public UIInventory UIInventory
	{
		get
		{
			return this._uiInventory;
		}
		set
		{
			this._uiInventory = value;
		}
	}
	/// <summary>
	/// hideMask wins over activeMask. Otherwise the tween's start colour is forced first, so the
	/// fade always runs over 1 second from alpha 0 to 0.8 when activating, or from 0.8 to 0 when
	/// not.
	/// </summary>
	public void SetMaskAll(bool activeMask, bool hideMask)
	{
		if (hideMask)
		{
			this._blackMaskAll.gameObject.SetActive(false);
		}
		else
		{
			this._blackMaskAll.gameObject.SetActive(true);
			if (activeMask)
			{
				TweenColor tween = this._blackMaskAll.GetComponent<TweenColor>();
				if (tween != null)
				{
					tween.color = new Color(0f, 0f, 0f, 0f);
				}
				TweenColor.Begin(this._blackMaskAll, 1f, new Color(0f, 0f, 0f, 0.8f));
			}
			else
			{
				TweenColor tween = this._blackMaskAll.GetComponent<TweenColor>();
				if (tween != null)
				{
					tween.color = new Color(0f, 0f, 0f, 0.8f);
				}
				TweenColor.Begin(this._blackMaskAll, 1f, new Color(0f, 0f, 0f, 0f));
			}
		}
	}
	/// <summary>
	/// Routes every slot button, the fusion button and the inventory button to methods on this
	/// object by name, and caches each slot's texture, plus icon and rarity sprite.
	/// </summary>
	private void Awake()
	{
		for (int i = 0; i < UIInventory.MAX_FUSION_ITEMS; i++)
		{
			this._addButtons[i].GetComponent<UIButtonMessage>().target = base.gameObject;
			this._addButtons[i].GetComponent<UIButtonMessage>().functionName = "OnClickAddButton";
			this._fusionTexture[i] = this._addButtons[i].transform.FindChild("Texture").gameObject.GetComponent<UITexture>();
			this._addIcons[i] = this._addButtons[i].transform.FindChild("Icon").gameObject;
			this._rareIcons[i] = this._addButtons[i].transform.FindChild("RareBg").gameObject.GetComponent<UISprite>();
		}
		this._fusionButton.GetComponent<UIButtonMessage>().target = base.gameObject;
		this._fusionButton.GetComponent<UIButtonMessage>().functionName = "OnClickFusionButton";
		this._inventoryButton.GetComponent<UIButtonMessage>().target = base.gameObject;
		this._inventoryButton.GetComponent<UIButtonMessage>().functionName = "OnClickBackButton";
	}
	/// <summary>
	/// Enables or disables every slot button and makes each slot's plus icon flash, or stop
	/// flashing, to match.
	/// </summary>
	private void ChangeAddButtonState(bool enable)
	{
		GameObject[] addButtons = this._addButtons;
		for (int i = 0; i < addButtons.Length; i++)
		{
			GameObject addButton = addButtons[i];
			addButton.GetComponent<UIImageButton>().isEnabled = enable;
		}
		for (int j = 0; j < UIInventory.MAX_FUSION_ITEMS; j++)
		{
			this._addIcons[j].GetComponent<UIAlphaFlash>().Flash(enable);
		}
	}
	/// <summary>
	/// An item that can no longer fuse always gets a disabled fusion button, whatever the caller
	/// asks; a maxed item can never be fused.
	/// </summary>
	private void ChangeFusionButtonState(bool enable)
	{
		if (!this._currentItem.ObservedItem.IsCanFusion())
		{
			enable = false;
		}
		UIInventory.ChangeButtonState(this._fusionButton, enable);
	}
	/// <summary>
	/// Also turns the inventory screen's top buttons on or off, so the player cannot leave while a
	/// fusion animates.
	/// </summary>
	private void ChangeBackButtonState(bool enable)
	{
		UIInventory.ChangeButtonState(this._inventoryButton, enable);
		this.UIInventory.ChangeTopButton(enable);
	}
	/// <summary>
	/// Handler pushed to BackKeyManager in EnterFusion; ignored while a fusion is in progress.
	/// </summary>
	public void OnBackButton()
	{
		if (!this._blockBackKey)
		{
			this.OnClickBackButton();
		}
	}
	/// <summary>
	/// Pops the back-key entry pushed in EnterFusion, and switches back to the preview only if the
	/// inventory is not already moving out.
	/// </summary>
	public void OnClickBackButton()
	{
		if (BackKeyManager.Instance)
		{
			BackKeyManager.Instance.Pop();
		}
		if (!this.UIInventory._isMovingOut)
		{
			this.UIInventory.OnEnterPreviewFromFusionOrInsertRune();
		}
	}
	/// <summary>
	/// Moves the tutorial from step 4 to 5 before the material selection opens in FUSION state.
	/// </summary>
	public void OnClickAddButton()
	{
		SoundManager.Instance.PlaySoundEffect("button_normal");
		this.BeginStep5();
		this.UIInventory.OnEnterFusionOrInsertRuneSelect(UIInventory.STATE.FUSION);
	}
	/// <summary>
	/// The back key is blocked even when the press is ignored. The tracking event is sent after
	/// DoFusion whichever branch it took, including the not-enough-currency message box.
	/// </summary>
	public void OnClickFusionButton()
	{
		this._blockBackKey = true;
		if (this._isFusing)
		{
			return;
		}
		this.DoFusion();
		this.TryFinishTutorial();
		KontagentManager.Instance.TrackUpdateItem("FUSION_ATTEMPTED", this._currentItem.ObservedItem._fusionLevel, this._currentItem.ObservedItem.ItemData._kontagentId, this._currentItem.ObservedItem._evolutionLevel);
	}
	/// <summary>
	/// Registers the back handler with this method's name and line for BackKeyManager's records,
	/// then resets the whole screen for the new item.
	/// </summary>
	public void EnterFusion(UIInventoryItem inventoryItem)
	{
		if (BackKeyManager.Instance)
		{
			BackKeyManager.Instance.Push(this, base.gameObject, new BackKeyManager.BackDelegate(this.OnBackButton), MethodBase.GetCurrentMethod().Name, new StackFrame(0, true).GetFileLineNumber());
		}
		this._currentItem = inventoryItem;
		this.ResetFusion();
		this.TryStartTutorial();
	}
	private void UnloadCurrentItem()
	{
		UIUtils.UnloadTexture(this._currentTexture);
		this._currentRareBg.gameObject.SetActive(false);
	}
	/// <summary>
	/// Tints the big item's background with the colour the inventory gives for its display rarity.
	/// </summary>
	private void LoadCurrentItem()
	{
		UIUtils.LoadTexture(this._currentTexture, this._currentItem.ObservedItem.ItemData);
		this._currentRareBg.gameObject.SetActive(true);
		this.ChangeRareBackground(this._currentRareBg, this._currentItem.ObservedItem.DisplayRareLevel);
	}
	public void ChangeRareBackground(UISprite icon, int rareLevel)
	{
		icon.color = this._uiInventory.GetRareColor(rareLevel);
	}
	/// <summary>
	/// For example, with two materials the rarity backgrounds show on slots 0 and 1 and hide on the
	/// rest.
	/// </summary>
	public void UpdateAddButton()
	{
		UIFusion.UpdateTexture(this._fusionTexture, this._addIcons, this._fusionItems);
		for (int i = 0; i < UIInventory.MAX_FUSION_ITEMS; i++)
		{
			if (i < this._fusionItems.Count)
			{
				this._rareIcons[i].gameObject.SetActive(true);
				this.ChangeRareBackground(this._rareIcons[i], this._fusionItems[i].ObservedItem.DisplayRareLevel);
			}
			else
			{
				this._rareIcons[i].gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// The materials are cleared before UpdateFusionInfo runs, so the XP and cost totals and labels
	/// drop to 0. The fusion button starts disabled until FusionReady supplies materials.
	/// </summary>
	private void ResetFusion()
	{
		this._fusionItems.Clear();
		this.HandleProgressFlash(false);
		this._blackMask.SetActive(false);
		this.SetMaskAll(false, true);
		this.UnloadCurrentItem();
		this.LoadCurrentItem();
		this.UpdateAddButton();
		this._levelUp = 0;
		this.UpdateCurrentItemInfo(this._currentItem);
		UIFusion.UpdateFusionInfo(this._currentItem.ObservedItem, ref this._totalXp, ref this._totalSc, this._fusionItems, this._fusionInfomation, this._fusionInfomation2, null);
		this.ChangeAddButtonState(true);
		this.ChangeFusionButtonState(false);
		this.ChangeBackButtonState(true);
		this._blockBackKey = false;
	}
	/// <summary>
	/// Shared static helper. With 30 XP of 120 needed, the label reads "30/120 XP" and the slider
	/// is 0.25. The 1f factor forces float division; integer division would give 0. A maxed item
	/// shows "Max" and a full bar.
	/// </summary>
	public static void UpdateFusionLevelInfo(ItemInventory itemInventory, UILabel progressText, UISlider progressBar)
	{
		FusionData fusionData = DataManager.Instance.GetFusionData(itemInventory);
		if (itemInventory.IsCanFusion())
		{
			progressText.text = itemInventory._fusionXp.ToString() + "/" + fusionData._needXp.ToString() + " XP";
			progressBar.sliderValue = 1f * itemInventory._fusionXp / fusionData._needXp;
		}
		else
		{
			progressText.text = "Max";
			progressBar.sliderValue = 1f;
		}
	}
	/// <summary>
	/// Level text is "current/max", plus the up suffix when the selection adds levels. The bar
	/// turns blue once the item is at its last fusion level. Attribute lines are drawn for the
	/// previewed gain and for the maximum level.
	/// </summary>
	private void UpdateCurrentItemInfo(UIInventoryItem inventoryItem)
	{
		ItemData itemData = inventoryItem.ObservedItem.ItemData;
		this._itemName.text = Localization.instance.Get(itemData._nameIds);
		string levelText = Localization.instance.Get("IDS_FUSION_LEVEL") + inventoryItem.ObservedItem._fusionLevel.ToString() + "/" + DataManager.Instance.GetFusionLevelCount(inventoryItem.ObservedItem);
		if (this._levelUp > 0)
		{
			levelText += ItemInventory.GetUpString(this._levelUp.ToString());
		}
		this._fusionLevel.text = levelText;
		UIFusion.UpdateFusionLevelInfo(inventoryItem.ObservedItem, this._fusionProgressValue, this._fusionProgressBar);
		UISprite barSprite = this._fusionProgressBar.foreground.GetComponent<UISprite>();
		if (inventoryItem.ObservedItem._fusionLevel == DataManager.Instance.GetFusionLevelCount(inventoryItem.ObservedItem))
		{
			barSprite.spriteName = "fusion_level_bg_blue";
		}
		else
		{
			barSprite.spriteName = "fusion_level_2";
		}
		List<string> attributesTextInFusion = inventoryItem.ObservedItem.GetAttributesTextInFusion(this._levelUp);
		UIUtils.DrawText(this._attributes, attributesTextInFusion);
		this._fusionLevel_max.text = Localization.instance.Get("IDS_FUSION_LEVEL") + " " + DataManager.Instance.GetFusionLevelCount(inventoryItem.ObservedItem).ToString();
		List<string> attributesTextInFusion_MaxLevel = inventoryItem.ObservedItem.GetAttributesTextInFusion_MaxLevel();
		UIUtils.DrawText(this._attributes_max, attributesTextInFusion_MaxLevel);
	}
	/// <summary>
	/// Drops the selection and redraws the screen from the item's stored state.
	/// </summary>
	public void FusionCancel()
	{
		this.ResetFusion();
		this.UpdateCurrentItemInfo(this._currentItem);
	}
	/// <summary>
	/// Replaces the whole selection rather than adding to it. A non-empty list recomputes the
	/// totals and the predicted levels, refreshes the slots, enables fusion and the XP preview, and
	/// may move the tutorial to step 12. An empty list only disables the fusion button.
	/// </summary>
	public void FusionReady(List<UIInventoryItem> newItems)
	{
		this._fusionItems.Clear();
		if (newItems.Count > 0)
		{
			this._fusionItems.AddRange(newItems);
			UIFusion.UpdateFusionInfo(this._currentItem.ObservedItem, ref this._totalXp, ref this._totalSc, this._fusionItems, this._fusionInfomation, this._fusionInfomation2, null);
			this._levelUp = this.GetLevelUp(this.CurrentItem.ObservedItem, this._totalXp);
			this.UpdateCurrentItemInfo(this._currentItem);
			this.UpdateAddButton();
			this.ChangeFusionButtonState(true);
			this.HandleProgressFlash(true);
			this.BeginStep12();
		}
		else
		{
			this.ChangeFusionButtonState(false);
		}
	}
	/// <summary>
	/// Overlay width is 216 times the share of the level's need that current plus added XP would
	/// fill. For example, 30 + 90 of 240 gives 0.5, which is 108 wide. The share is capped at 1, so
	/// a gain that crosses levels still shows a full bar.
	/// </summary>
	public void HandleProgressFlash(bool active)
	{
		this._progressBarFlash.gameObject.SetActive(active);
		if (active)
		{
			FusionData fusionData = DataManager.Instance.GetFusionData(this._currentItem.ObservedItem);
			float ratio = 1f * (this._currentItem.ObservedItem._fusionXp + this._totalXp) / fusionData._needXp;
			if (ratio > 1f)
			{
				ratio = 1f;
			}
			Vector3 localScale = new Vector3(216f * ratio, 24f, 0f);
			this._progressBarFlash.transform.localScale = localScale;
			this._progressBarFlash.Flash(active);
		}
	}
	/// <summary>
	/// Static so other screens can share it. Every slot is unloaded first so textures of removed
	/// items vanish. itemList must hold no more than MAX_FUSION_ITEMS entries, because each item
	/// indexes textureList by position.
	/// </summary>
	public static void UpdateTexture(UITexture[] textureList, GameObject[] iconList, List<UIInventoryItem> itemList)
	{
		for (int i = 0; i < UIInventory.MAX_FUSION_ITEMS; i++)
		{
			UIUtils.UnloadTexture(textureList[i]);
		}
		int slot = 0;
		using (List<UIInventoryItem>.Enumerator enumerator = itemList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UIInventoryItem slotItem = enumerator.Current;
				ItemInventory observedItem = slotItem.ObservedItem;
				UIUtils.LoadTexture(textureList[slot], observedItem.ItemData);
				slot++;
			}
		}
		for (int j = 0; j < UIInventory.MAX_FUSION_ITEMS; j++)
		{
			iconList[j].SetActive(j >= itemList.Count);
		}
	}
	/// <summary>
	/// When the fusion tutorial state is 1, the tutorial request is sent with no materials and no
	/// currency check. Otherwise the balance must cover _totalSc. If it does not, a message box
	/// offers to open the soft-currency screen through FusionCallBack.
	/// </summary>
	private void DoFusion()
	{
		AccountProfile accountProfile = PlayerInfoManager.Singleton.AccountProfile;
		int tutorialState = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetTutorialState(TutorialTownManager._town_fusion_60);
		if (tutorialState == 1)
		{
			this.PreSendFusionRequest_tutorial(this._currentItem.ObservedItem._inventoryPos);
		}
		else if (accountProfile.SoftCurrency >= this._totalSc)
		{
			ArrayList materialPositions = new ArrayList();
			foreach (UIInventoryItem fusionItem in this._fusionItems)
			{
				materialPositions.Add(fusionItem.ObservedItem._inventoryPos);
			}
			this.PreSendFusionRequest(materialPositions, this._currentItem.ObservedItem._inventoryPos);
		}
		else
		{
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_SC_NOT_ENOUGH_TIP"), string.Empty, MB_TYPE.MB_OKCANCEL, new UIMessageBox.OnClickCallback(this.FusionCallBack), true);
		}
	}
	/// <summary>
	/// Called only from the server response handlers. The snapshot must be taken before
	/// HandleFusion starts, because AddXpAnimation changes the live item.
	/// </summary>
	public void RealDoFusion()
	{
		this._oldItemInventory = new ItemInventory();
		this._oldItemInventory.CopyDataFrom(this.CurrentItem.ObservedItem);
		this.UIInventory.UpdateScAndHc();
		base.StartCoroutine(this.HandleFusion());
		SoundManager.Instance.PlaySoundEffect("fusion_start");
		AchievementManager.Instance.CheckAchievementByIncrement("EWARRIORS3_ACHIEVE_UPGRADE_A", 1);
		AchievementManager.Instance.CheckAchievementByIncrement("EWARRIORS3_ACHIEVE_UPGRADE_B", 1);
		AchievementManager.Instance.CheckAchievementByIncrement("EWARRIORS3_ACHIEVE_UPGRADE_C", 1);
	}
	private void FusionCallBack(ID_BUTTON buttonID)
	{
		if (buttonID == ID_BUTTON.ID_OK)
		{
			this._uiInventory.OnScButton(null);
		}
	}
	/// <summary>
	/// One particle goes on every slot, filled or not, plus one on the big item.
	/// </summary>
	private void FusionBeginParticles()
	{
		for (int i = 0; i < UIInventory.MAX_FUSION_ITEMS; i++)
		{
			this.CreateParticle(ref this._particleObjs[i], this._particlePrefabs[0], this._fusionTexture[i].transform);
		}
		this.CreateParticle(ref this._particleOnFusionItem[0], this._particlePrefabs[1], this._currentTexture.gameObject.transform);
	}
	/// <summary>
	/// The particles are stopped rather than destroyed so running effects can fade. Every particle
	/// object is destroyed 1.5 seconds later.
	/// </summary>
	private IEnumerator FusionEndParticles()
	{
		for (int i = 0; i < UIInventory.MAX_FUSION_ITEMS; i++)
		{
			if (this._particleObjs[i] != null)
			{
				this.StopParticle(this._particleObjs[i]);
			}
		}
		this.StopParticle(this._particleOnFusionItem[0]);
		this.CreateParticle(ref this._particleOnFusionItem[1], this._particlePrefabs[2], this._currentTexture.gameObject.transform);
		yield return base.StartCoroutine(this.DelayDestroyParticle(1.5f));
		yield break;
	}
	/// <summary>
	/// The result is written through ref into the caller's array slot. Position and scale are reset
	/// after parenting, so the effect sits at the parent's origin at unit scale.
	/// </summary>
	private void CreateParticle(ref GameObject particle, GameObject prefab, Transform parent)
	{
		particle = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		particle.transform.parent = parent;
		particle.transform.localPosition = Vector3.zero;
		particle.transform.localScale = Vector3.one;
	}
	private void StopParticle(GameObject particle)
	{
		ParticleSystem[] particleSystems = particle.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particleSystems.Length; i++)
		{
			ParticleSystem particleSystem = particleSystems[i];
			particleSystem.Stop();
		}
	}
	/// <summary>
	/// Each object is detached before Destroy and its entry is nulled, so later null checks skip
	/// it.
	/// </summary>
	private IEnumerator DelayDestroyParticle(float time)
	{
		yield return new WaitForSeconds(time);
		for (int i = 0; i < UIInventory.MAX_FUSION_ITEMS; i++)
		{
			if (this._particleObjs[i] != null)
			{
				this._particleObjs[i].transform.parent = null;
				UnityEngine.Object.Destroy(this._particleObjs[i]);
				this._particleObjs[i] = null;
			}
		}
		for (int j = 0; j < 2; j++)
		{
			if (this._particleOnFusionItem[j] != null)
			{
				this._particleOnFusionItem[j].transform.parent = null;
				UnityEngine.Object.Destroy(this._particleOnFusionItem[j]);
				this._particleOnFusionItem[j] = null;
			}
		}
		yield break;
	}
	/// <summary>
	/// UI is locked and the particles start before the spin. The slots are emptied after it, then
	/// the XP bar animates. StartCoroutine runs only until the first yield, so the response handler
	/// fills _fusionItemInventory and xp_sum before this code reads them. The server's level and XP
	/// then replace the locally animated values.
	/// </summary>
	private IEnumerator HandleFusion()
	{
		this.ChangeAddButtonState(false);
		this.ChangeFusionButtonState(false);
		this.ChangeBackButtonState(false);
		this.FusionBeginParticles();
		this.HandleProgressFlash(false);
		this._blackMask.SetActive(true);
		yield return base.StartCoroutine(this.FusionAnimation());
		this._fusionItems.Clear();
		this.UpdateAddButton();
		yield return base.StartCoroutine(this.FusionEndParticles());
		this._blackMask.SetActive(false);
		yield return base.StartCoroutine(this.AddXpAnimation());
		if (this._currentItem.ObservedItem._fusionLevel != this._fusionItemInventory._fusionLevel || this._currentItem.ObservedItem._fusionXp != this._fusionItemInventory._fusionXp)
		{
			this._currentItem.ObservedItem._fusionLevel = this._fusionItemInventory._fusionLevel;
			this._currentItem.ObservedItem._fusionXp = this._fusionItemInventory._fusionXp;
		}
		if (TutorialTownManager.Instance.IfAllTutorialHaveFinish())
		{
			GameManager._showRateApp = true;
		}
		// A level gain opens the result screen with the pre-fusion snapshot and updates fusion_up
		// quests. Otherwise the rate-app prompt may show.
		if (this._levelUp > 0)
		{
			this._levelUp = 0;
			this.UpdateCurrentItemInfo(this._currentItem);
			this._uiInventory.OpenFusionResultScreen(this._oldItemInventory, this._currentItem.ObservedItem);
			QuestManager.instance.UpdateQuests(QuestTargetType.fusion_up, this._currentItem.ObservedItem._fusionLevel.ToString(), 1);
		}
		else
		{
			this.UpdateCurrentItemInfo(this._currentItem);
			if (GameManager._showRateApp)
			{
				GameManager.Instance.ShowRateApp(GameManager.RateAppPoint.AT_FUSION);
			}
		}
		if (Properties.IsBuildGoogle())
		{
			AndroidAchievementsManager.Instance.UpdateFusionCount();
		}
		// The used materials are removed through the inventory, then the screen resets for the
		// same item.
		this.UIInventory.UseFusionOrInsertRuneItems();
		this.ResetFusion();
		yield break;
	}
	/// <summary>
	/// Rotation accumulates per frame. For example, speed 5 over 3 seconds turns the anchor about
	/// 15 degrees, then it snaps back to zero.
	/// </summary>
	private IEnumerator FusionAnimation()
	{
		this._rotTimer = 0f;
		while (true)
		{
			Vector3 eulerAngles = this._rotateAnchor.localRotation.eulerAngles;
			eulerAngles.z -= this._rotateSpeed * Time.deltaTime;
			this._rotateAnchor.localRotation = Quaternion.Euler(eulerAngles);
			this._rotTimer += Time.deltaTime;
			if (this._rotTimer > this._rotateTime)
			{
				break;
			}
			yield return null;
		}
		this._rotateAnchor.localRotation = Quaternion.Euler(Vector3.zero);
		yield break;
	}
	/// <summary>
	/// Simulates the gain on a copy, so the real item is untouched. Example: 80 of 100 XP plus 150
	/// added. The first step is capped to 20, which levels up, leaving 0 XP and 130 to add. If the
	/// next level needs 200, the 130 fits, the loop breaks, and the result is 1. A maxed item has
	/// its XP pinned at the need and stops.
	/// </summary>
	public int GetLevelUp(ItemInventory target, int totalAddXp)
	{
		ItemInventory itemInventory = new ItemInventory();
		itemInventory._fusionLevel = target._fusionLevel;
		itemInventory._fusionXp = target._fusionXp;
		itemInventory._evolutionLevel = target._evolutionLevel;
		itemInventory._itemDataId = target._itemDataId;
		itemInventory.ForceUpdateItemData();
		int levelUp = 0;
		FusionData fusionData = DataManager.Instance.GetFusionData(itemInventory);
		int levelNeedXp = fusionData._needXp;
		while (totalAddXp > 0)
		{
			int addXp = levelNeedXp;
			if (totalAddXp - addXp < 0)
			{
				addXp = totalAddXp;
			}
			if (itemInventory._fusionXp + addXp > fusionData._needXp)
			{
				addXp = fusionData._needXp - itemInventory._fusionXp;
			}
			totalAddXp -= addXp;
			itemInventory._fusionXp += addXp;
			if (itemInventory._fusionXp >= fusionData._needXp)
			{
				if (itemInventory.IsCanFusion())
				{
					itemInventory._fusionXp -= fusionData._needXp;
					itemInventory._fusionLevel++;
					fusionData = DataManager.Instance.GetFusionData(itemInventory);
					levelNeedXp = fusionData._needXp;
					levelUp++;
					continue;
				}
				itemInventory._fusionXp = fusionData._needXp;
			}
			break;
		}
		return levelUp;
	}
	/// <summary>
	/// Applies the same stepping as GetLevelUp to the live item, a tenth of the level's need per
	/// frame (20 for a need of 200), redrawing the info each frame. It ends when _totalXp reaches
	/// 0, or early at max level.
	/// </summary>
	private IEnumerator AddXpAnimation()
	{
		ItemInventory itemInventory = this._currentItem.ObservedItem;
		FusionData fusionData = DataManager.Instance.GetFusionData(itemInventory);
		int delta = fusionData._needXp / 10;
		int addXpDelta = delta;
		while (this._totalXp > 0)
		{
			addXpDelta = delta;
			if (this._totalXp - addXpDelta < 0)
			{
				addXpDelta = this._totalXp;
			}
			if (itemInventory._fusionXp + addXpDelta > fusionData._needXp)
			{
				addXpDelta = fusionData._needXp - itemInventory._fusionXp;
			}
			this._totalXp -= addXpDelta;
			itemInventory._fusionXp += addXpDelta;
			if (itemInventory._fusionXp >= fusionData._needXp)
			{
				if (itemInventory.IsCanFusion())
				{
					itemInventory._fusionXp -= fusionData._needXp;
					itemInventory._fusionLevel++;
					fusionData = DataManager.Instance.GetFusionData(itemInventory);
					delta = fusionData._needXp / 10;
				}
				else
				{
					itemInventory._fusionXp = fusionData._needXp;
					yield break;
				}
			}
			this.UpdateCurrentItemInfo(this._currentItem);
			yield return null;
		}
		yield break;
	}
	/// <summary>
	/// Each material adds outputXp times its default XP, rounded by Convert.ToInt32. The cost is
	/// total XP times the target's needSc times the fusion factor for its part, truncated. For
	/// example, 100 XP with needSc 2 and factor 1.5 costs 300. selectedInfo is optional and shows
	/// the count out of 6.
	/// </summary>
	public static void UpdateFusionInfo(ItemInventory fusionItem, ref int totalXp, ref int totalSc, List<UIInventoryItem> itemList, UILabel fusionInfo, UILabel fusionInfo2, UILabel selectedInfo)
	{
		totalXp = 0;
		totalSc = 0;
		using (List<UIInventoryItem>.Enumerator enumerator = itemList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UIInventoryItem materialItem = enumerator.Current;
				ItemInventory observedItem = materialItem.ObservedItem;
				FusionData fusionData = DataManager.Instance.GetFusionData(observedItem);
				totalXp += Convert.ToInt32(fusionData._outputXp * observedItem.ItemData._defaultXp);
			}
		}
		FusionData targetFusionData = DataManager.Instance.GetFusionData(fusionItem);
		float fusionFactor = DataManager.Instance._upgradeConfigData.GetFusionFactor(fusionItem.ItemData._part);
		totalSc += (int)(totalXp * targetFusionData._needSc * fusionFactor);
		fusionInfo.text = totalXp.ToString();
		fusionInfo2.text = totalSc.ToString();
		if (selectedInfo != null)
		{
			selectedInfo.text = Localization.instance.Get("IDS_SELECTED") + " " + itemList.Count.ToString() + "/6";
		}
	}
	/// <summary>
	/// Marks the fusion as pending and stores the arguments, so ConnectManager can call
	/// DoSendFusionRequest and call it again without parameters.
	/// </summary>
	public void PreSendFusionRequest(ArrayList fusionList, int fusionPos)
	{
		this._isFusing = true;
		this._send_fusionList = fusionList;
		this._send_fusionPos = fusionPos;
		ConnectManager.Instance.RegisterHandler(new ConnectManager.sourceAPIDelegate(this.DoSendFusionRequest), true);
	}
	public void DoSendFusionRequest()
	{
		this.SendFusionRequest(this._send_fusionList, this._send_fusionPos);
	}
	/// <summary>
	/// vp_action is added only while a normal tournament counts fusion actions.
	/// </summary>
	public void SendFusionRequest(ArrayList posList, int fusionPos)
	{
		Hashtable request = new Hashtable();
		request.Add("messageType", "fusion");
		request.Add("op_type", "do_fusion");
		request.Add("FusionItemPos", fusionPos);
		request.Add("MaterialItemPosList", this._send_fusionList);
		if (TournamentManager.Instance.IsInTournament(TournamentTypes.Normal, ActionTypes.FUSION))
		{
			request.Add("vp_action", "FUSION");
		}
		string message = EW3Json.jsonEncode(request);
		Utils.CustomGameServerMessage(message, GameManager.Instance.CGSID, new CustomGameServerMessageMessage.OnResponse(this.OnFusionResponse));
	}
	/// <summary>
	/// Tutorial variant: only the target position is stored and sent, with no material list.
	/// </summary>
	public void PreSendFusionRequest_tutorial(int fusionPos)
	{
		this._send_fusionPos = fusionPos;
		ConnectManager.Instance.RegisterHandler(new ConnectManager.sourceAPIDelegate(this.DoSendFusionRequest_tutorial), true);
	}
	public void DoSendFusionRequest_tutorial()
	{
		this.SendFusionRequest_tutorial(this._send_fusionPos);
	}
	public void SendFusionRequest_tutorial(int fusionPos)
	{
		Hashtable request = new Hashtable();
		request.Add("messageType", "fusion");
		request.Add("op_type", "do_tutorial");
		request.Add("FusionItemPos", fusionPos);
		string message = EW3Json.jsonEncode(request);
		Utils.CustomGameServerMessage(message, GameManager.Instance.CGSID, new CustomGameServerMessageMessage.OnResponse(this.OnFusionResponse_tutorial));
	}
	/// <summary>
	/// On success the request is acknowledged and the animation starts before the reply's item
	/// state is decoded. An error carrying a code shows a message and still finishes the fusion
	/// tutorial.
	/// </summary>
	private void OnFusionResponse_tutorial(CustomGameServerMessageMessage cgsmm)
	{
		if (cgsmm.response.status == 0)
		{
			ConnectManager.Instance.SendACK(new ConnectManager.sourceAPIDelegate(this.DoSendFusionRequest_tutorial), true, string.Empty, string.Empty, string.Empty);
			this.RealDoFusion();
			Hashtable reply = (Hashtable)EW3Json.jsonDecode(cgsmm.response.payload.ToString());
			if (reply["items"] != null)
			{
				ArrayList items = (ArrayList)reply["items"];
				if (items != null)
				{
					foreach (Hashtable itemJson in items)
					{
						this._fusionItemInventory = new ItemInventory();
						this._fusionItemInventory.LoadFromJson(itemJson);
					}
				}
			}
			TutorialTownManager.Instance.TryFinishTutorialTown(TutorialTownManager._town_fusion_60);
			TutorialTownManager.Instance.SaveAfterCompleteTutorial();
		}
		else
		{
			string errorCode = Utils.GetCGSErrorCode(cgsmm.response.payload);
			if (string.IsNullOrEmpty(errorCode))
			{
				// With no error code, the ack is sent with false and the generic code 99999, and
				// nothing on this screen changes.
				ConnectManager.Instance.SendACK(new ConnectManager.sourceAPIDelegate(this.DoSendFusionRequest_tutorial), false, "99999", cgsmm.response.errorType.ToString(), cgsmm.response.description);
			}
			else
			{
				ConnectManager.Instance.SendACK(new ConnectManager.sourceAPIDelegate(this.DoSendFusionRequest_tutorial), true, errorCode, cgsmm.response.errorType.ToString(), cgsmm.response.description);
				UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, null);
				TutorialTownManager.Instance.TryFinishTutorialTown(TutorialTownManager._town_fusion_60);
				TutorialTownManager.Instance.SaveAfterCompleteTutorial();
			}
		}
	}
	/// <summary>
	/// Success path: clears the pending flag, acknowledges, starts the animation, then applies the
	/// reply. JSON numbers arrive as double and are cast to int.
	/// </summary>
	private void OnFusionResponse(CustomGameServerMessageMessage cgsmm)
	{
		if (cgsmm.response.status == 0)
		{
			this._isFusing = false;
			ConnectManager.Instance.SendACK(new ConnectManager.sourceAPIDelegate(this.DoSendFusionRequest), true, string.Empty, string.Empty, string.Empty);
			this.RealDoFusion();
			AccountProfile accountProfile = PlayerInfoManager.Singleton.AccountProfile;
			Hashtable reply = (Hashtable)EW3Json.jsonDecode(cgsmm.response.payload.ToString());
			PlayerInfoManager.Singleton.AccountProfile._playerGS[PlayerInfoManager.Singleton.AccountProfile._curRole] = (int)((double)reply["gs"]);
			if (Properties.IsBuildGoogle() && PlayGameServices.IsPlayServicesSupportedOnDevice())
			{
				PlayGameServices.SubmitScore("EW3_TOTAL_GEAR_SCORE", PlayerInfoManager.Singleton.LocalPlayerInfo.GetTotalGS());
			}
			if (reply["xp_sum"] != null)
			{
				// The server's XP sum replaces the local total, so AddXpAnimation animates the
				// amount the server applied.
				int xpSum = (int)((double)reply["xp_sum"]);
				if (xpSum != this._totalXp)
				{
					this._totalXp = xpSum;
				}
			}
			if (reply["hc_current"] != null)
			{
				accountProfile.HardCurrency = (int)((double)reply["hc_current"]);
				UIInventory._refreshHcAndSc = true;
				TieredSpenderHcManager.Instance.CheckTieredSpenderHcState();
			}
			if (reply["sc_current"] != null)
			{
				// The amount spent is the old balance minus the new one. For example, 1000 down to
				// 700 records a sink of 300.
				int scCurrent = (int)((double)reply["sc_current"]);
				int sinkCount = accountProfile.SoftCurrency - scCurrent;
				KontagentManager.Instance.TrackECO("SC_SINK", "Fusion", this._currentItem.ObservedItem.ItemData._kontagentId, sinkCount, null);
				accountProfile.SoftCurrency = scCurrent;
				UIInventory._refreshHcAndSc = true;
				SoundManager.Instance.PlaySoundEffect("money_loot");
			}
			GameManager.Instance.HandleTournamentVp(reply, true);
			if (reply["items"] != null)
			{
				ArrayList items = (ArrayList)reply["items"];
				if (items != null)
				{
					foreach (Hashtable itemJson in items)
					{
						this._fusionItemInventory = new ItemInventory();
						this._fusionItemInventory.LoadFromJson(itemJson);
					}
				}
			}
			TutorialTownManager.Instance.SaveAfterCompleteTutorial();
			KontagentManager.Instance.TrackUpdateItem("FUSION_SUCCESSFUL", this._fusionItemInventory._fusionLevel, this._fusionItemInventory.ItemData._kontagentId, this._fusionItemInventory._evolutionLevel);
		}
		else
		{
			string errorCode = Utils.GetCGSErrorCode(cgsmm.response.payload);
			if (string.IsNullOrEmpty(errorCode))
			{
				ConnectManager.Instance.SendACK(new ConnectManager.sourceAPIDelegate(this.DoSendFusionRequest), false, "99999", cgsmm.response.errorType.ToString(), cgsmm.response.description);
			}
			else
			{
				// The refused request is over: the fusion button and the back key work again.
				this._isFusing = false;
				this._blockBackKey = false;
				// After showing the error, the inventory attributes are downloaded again.
				ConnectManager.Instance.SendACK(new ConnectManager.sourceAPIDelegate(this.DoSendFusionRequest), true, errorCode, cgsmm.response.errorType.ToString(), cgsmm.response.description);
				UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, null);
				GluonManager.Instance.DownloadInventoryAttributes();
			}
		}
	}
	/// <summary>
	/// Clears leftover tutorial UI first. State 1 is the same value DoFusion checks before sending
	/// the tutorial request.
	/// </summary>
	public void TryStartTutorial()
	{
		this.CloseTutorial();
		int tutorialState = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetTutorialState(TutorialTownManager._town_fusion_60);
		if (tutorialState == 1)
		{
			this.BeginStep4();
		}
	}
	/// <summary>
	/// Shows the mask, the first tip and the add arrow. ChangeColliderZPos is switched on for the
	/// add button's parent here and switched off in BeginStep12 and CloseTutorial.
	/// </summary>
	public void BeginStep4()
	{
		this._tutorialStep = 4;
		this._tutorialColliderMask.transform.parent.gameObject.SetActive(true);
		this._tutorialColliderMask.SetActive(true);
		this._tutorialTips[0].SetActive(true);
		this._tutorialTips[0].GetComponentInChildren<UILabel>().text = Localization.instance.Get("IDS_TU_TOWN_FUSION_ADD_ITEMS");
		this._addArrow.SetActive(true);
		Utils.ChangeColliderZPos(this._addArrow.transform.parent.gameObject, true, -2f, -50f);
	}
	/// <summary>
	/// Acts only from step 4, so ordinary add presses outside the tutorial leave the step
	/// unchanged.
	/// </summary>
	public void BeginStep5()
	{
		if (this._tutorialStep == 4)
		{
			this.CloseTutorial();
			this._tutorialStep = 5;
			this._uiInventory.RefreshScrollListTutorial();
		}
	}
	/// <summary>
	/// Acts only at step 11. It swaps the add tip and arrow for the fusion tip and arrow, and moves
	/// the collider change from the add button to the fusion button.
	/// </summary>
	public void BeginStep12()
	{
		if (this._tutorialStep == 11)
		{
			this._tutorialStep = 12;
			this._tutorialColliderMask.transform.parent.gameObject.SetActive(true);
			this._tutorialColliderMask.SetActive(true);
			this._tutorialTips[0].SetActive(false);
			this._tutorialTips[1].SetActive(true);
			this._tutorialTips[1].GetComponentInChildren<UILabel>().text = Localization.instance.Get("IDS_TU_TOWN_FUSION_ACTION");
			this._addArrow.SetActive(false);
			Utils.ChangeColliderZPos(this._addArrow.transform.parent.gameObject, false, -2f, -50f);
			this._fusionArrow.SetActive(true);
			Utils.ChangeColliderZPos(this._fusionArrow.transform.parent.gameObject, true, -2f, -50f);
		}
	}
	/// <summary>
	/// The tutorial manager is asked to finish on every fusion press. The local tutorial UI is
	/// closed only if a step was active.
	/// </summary>
	public void TryFinishTutorial()
	{
		TutorialTownManager.Instance.TryFinishTutorialTown(TutorialTownManager._town_fusion_60);
		if (this._tutorialStep != 0)
		{
			this.CloseTutorial();
		}
	}
	/// <summary>
	/// Resets the step, hides every tip, arrow and mask, and undoes the collider change on all
	/// three arrow parents, so it is safe to call when no tutorial is shown.
	/// </summary>
	public void CloseTutorial()
	{
		this._tutorialStep = 0;
		GameObject[] tutorialTips = this._tutorialTips;
		for (int i = 0; i < tutorialTips.Length; i++)
		{
			GameObject tip = tutorialTips[i];
			tip.SetActive(false);
		}
		this._tutorialColliderMask.SetActive(false);
		this._backArrow.SetActive(false);
		this._fusionArrow.SetActive(false);
		this._addArrow.SetActive(false);
		Utils.ChangeColliderZPos(this._backArrow.transform.parent.gameObject, false, -2f, -50f);
		Utils.ChangeColliderZPos(this._addArrow.transform.parent.gameObject, false, -2f, -50f);
		Utils.ChangeColliderZPos(this._fusionArrow.transform.parent.gameObject, false, -2f, -50f);
		this._tutorialColliderMask.transform.parent.gameObject.SetActive(false);
	}
}
