/*
 * Fills the item detail panel for one inventory item and runs a looping fade on its fusion labels.
 * Show picks a layout by item kind: non-equipment items (runes, vanity or pets, and the rest) get
 * text only. Equipment gets score, fusion progress, required level and rune socket, and only
 * evolvable item types show the star row. ShowMySteryTreasure and ShowGachaHit2 blank the same
 * widgets for two fixed entries with their own localized name and description. Update calls
 * FadeEffect every frame, and Show resets its clock so the fusion title starts fully visible.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIInventoryDetail : MonoBehaviour
{
	public UILabel _name;
	public UILabel _description;
	public UILabel _description_rune;
	public UILabel[] _attributes = new UILabel[7];
	public UISprite _typeIcon;
	public UISprite _scoreIcon;
	public UILabel _scoreValue;
	public UILabel _maxScoreValue;
	public UILabel _fusionLevelValue;
	public UILabel _fusionLevelTitle;
	public UILabel _currentValue;
	public UISlider _progressBar;
	public UILabel _requireLevelValue;
	public UILabel _requireLevelValueOk;
	public UISprite[] _stars;
	UIInventoryItem _currentUIItem;
	public GameObject _socket;
	public UITexture _runeIcon;
	public UILabel _runeAttribute;
	/// <summary>
	/// True when the player's current level is below the item's enable level; set in Show and used
	/// there to colour the require-level text.
	/// </summary>
	bool _showRequireLevel = false;
	public Color[] _nameColor = new Color[5];

	UIInventory _uiInventory;
	public UIInventory UIInventory {
		set
		{
			_uiInventory = value;
		}
	}
	
	/// <summary>
	/// Fade clock in seconds, kept within 0 to 8; the two alphas derived from it are applied to the
	/// fusion title, fusion value and current value labels.
	/// </summary>
	private float _time;
	private float _titleAlpha;
	private float _currentValueAlpha;
	
	public void Update()
	{
		FadeEffect();
	}	
	
	/// <summary>
	/// Runs an 8-second cycle. The fusion title and value fade in over 0–1, hold until 3 and fade
	/// out by 4; then the current value fades in over 4–5, holds until 7 and fades out by 8. For
	/// example, at 3.25 the title alpha is 0.75 and the current value is 0, and at 7.5 the current
	/// value is 0.5.
	/// </summary>
	public void FadeEffect()
	{
		_time += Time.deltaTime;
		
		// Past 8 the clock restarts at 0 and the overshoot is dropped; at exactly 8.0 no branch
		// matches, so the previous frame's alphas are applied again.
		if(_time > 8.0f)
		{
			_time = 0.0f;
		}
		
		if(_time >= 0.0f && _time < 1.0f)
		{
			_titleAlpha = _time;
			_currentValueAlpha = 0.0f;
		}
		else if(_time >= 1.0f && _time < 3.0f)
		{
			_titleAlpha = 1.0f;
			_currentValueAlpha = 0.0f;
		}
		else if(_time >= 3.0f && _time < 4.0f)
		{
			_titleAlpha = 4.0f - _time;
			_currentValueAlpha = 0.0f;
		}
		else if(_time >= 4.0f && _time < 5.0f)
		{
			_titleAlpha = 0.0f;
			_currentValueAlpha = _time - 4.0f;
		}
		else if(_time >= 5.0f && _time < 7.0f)
		{
			_titleAlpha = 0.0f;
			_currentValueAlpha = 1.0f;
		}
		else if(_time >= 7.0f && _time < 8.0f)
		{
			_titleAlpha = 0.0f;
			_currentValueAlpha = 8.0f - _time;
		}
		_currentValue.alpha = _currentValueAlpha;
		_fusionLevelTitle.alpha = _titleAlpha;
		_fusionLevelValue.alpha= _titleAlpha;
	}
	
	/// <summary>
	/// Hides the star row through the first star's parent, along with the socket, icons and
	/// progress bar, and blanks every text Show fills, so nothing from a previously shown item
	/// stays visible.
	/// </summary>
	public void ShowMySteryTreasure()
	{
		_name.text = Localization.instance.Get("IDS_GACHA_QUEST_DES");
		_name.color = UIGlobalSettings.Instance.GetColorByEnum(UIGlobalSettings.COLOR_ENUM.COLOR_LEGEND);
		_description.text = Localization.instance.Get("IDS_GACHA_TITLE_TOP");
		_description.gameObject.SetActive(true);
		
		_stars[0].transform.parent.gameObject.SetActive(false);
		
		_socket.SetActive(false);
		_runeIcon.gameObject.SetActive(false);
		_runeAttribute.text = string.Empty;
		
		
		_typeIcon.gameObject.SetActive(false);
		_progressBar.gameObject.SetActive(false);
		_scoreIcon.gameObject.SetActive(false);
		
		if(_description_rune != null) {
			_description_rune.gameObject.SetActive(false);
		}

		// Assumes the attributes array holds at least seven labels.
		for(int i=0; i<7; ++i)
		{
			_attributes[i].text = string.Empty;	
		}
		_requireLevelValue.text = string.Empty;
		if(_requireLevelValueOk != null) {
			_requireLevelValueOk.text = string.Empty;
		}
		_scoreValue.text = string.Empty;
		_maxScoreValue.text = string.Empty;
		_fusionLevelValue.text = string.Empty;
		_fusionLevelTitle.text = string.Empty;
		_currentValue.text = string.Empty;
		
	}
	
	/// <summary>
	/// Same clearing as ShowMySteryTreasure, using the HIT2 name and description keys.
	/// </summary>
	public void ShowGachaHit2()
	{
		_name.text = Localization.instance.Get("IDS_GACHA_HIT2_NAME");
		_name.color = UIGlobalSettings.Instance.GetColorByEnum(UIGlobalSettings.COLOR_ENUM.COLOR_LEGEND);
		_description.text = Localization.instance.Get("IDS_GACHA_HIT2_DES");
		_description.gameObject.SetActive(true);
		
		_stars[0].transform.parent.gameObject.SetActive(false);
		
		_socket.SetActive(false);
		_runeIcon.gameObject.SetActive(false);
		_runeAttribute.text = string.Empty;
		
		
		_typeIcon.gameObject.SetActive(false);
		_progressBar.gameObject.SetActive(false);
		_scoreIcon.gameObject.SetActive(false);
		
		if(_description_rune != null) {
			_description_rune.gameObject.SetActive(false);
		}

		for(int i=0; i<7; ++i)
		{
			_attributes[i].text = string.Empty;	
		}
		_requireLevelValue.text = string.Empty;
		if(_requireLevelValueOk != null) {
			_requireLevelValueOk.text = string.Empty;
		}
		_scoreValue.text = string.Empty;
		_maxScoreValue.text = string.Empty;
		_fusionLevelValue.text = string.Empty;
		_fusionLevelTitle.text = string.Empty;
		_currentValue.text = string.Empty;
		
	}
	
	public void Show(ItemInventory itemInventory)
	{
		ItemData itemData = itemInventory.ItemData;

		_name.text = Localization.instance.Get(itemData._nameIds);
		_name.color = UIGlobalSettings.Instance.GetColorByEnum(itemInventory.DisplayRareLevel);
		if(UIUtils.IsCanEvolution(itemData._type))
		{
			_stars[0].transform.parent.gameObject.SetActive(true);
			
			// Each of the three stars is reset first because the widgets are reused between items.
			// Stars below _evolutionLevel are gold. The star at that index is white, enlarged and
			// pulsing only if the item can still evolve, and the rest are empty. For example,
			// level 1 on an item that can evolve gives gold, white, empty.
			for(int i=0; i<3; ++i)
			{
				TweenAlpha tw = _stars[i].GetComponent<TweenAlpha>();
				if(tw != null)
				{
					tw.enabled = false;
				}
				_stars[i].transform.localScale = new Vector3(25f, 24f, 1f);
				_stars[i].color = Color.white;
				
				if(i < itemInventory._evolutionLevel)
				{
					_stars[i].spriteName = "star_gold";					
				}
				else if(i == itemInventory._evolutionLevel && itemInventory.IsCanEvolution())
				{
					_stars[i].spriteName = "star_white";
					_stars[i].transform.localScale = new Vector3(45f, 45f, 1f);
					if(tw != null)
					{
						tw.enabled = true;
					}
				}
				else
				{
					_stars[i].spriteName = "star_bg";					
				}
			}
		}
		else 
		{
			_stars[0].transform.parent.gameObject.SetActive(false);
		}
		
		// Non-equipment hides the score and fusion widgets and blanks every attribute before
		// choosing what to show.
		if(!itemInventory.IsEquipment())
		{
			_description.text = Localization.instance.Get(itemData._descriptionIds);
			if(_description_rune != null) {
				_description_rune.text = Localization.instance.Get(itemData._descriptionIds);
			}
			
			_typeIcon.gameObject.SetActive(false);
			_progressBar.gameObject.SetActive(false);
			_scoreIcon.gameObject.SetActive(false);
			
			_scoreValue.text = string.Empty;
			_maxScoreValue.text = string.Empty;
			_fusionLevelValue.text = string.Empty;
			_fusionLevelTitle.text = string.Empty;
			NGUITools.SetActive(_fusionLevelTitle.gameObject, false);
			_currentValue.text = string.Empty;

			for(int i=0; i<7; ++i)
			{
				_attributes[i].text = string.Empty;	
			}
			_requireLevelValue.text = string.Empty;
			if(_requireLevelValueOk != null) {
				_requireLevelValueOk.text = string.Empty;
			}
			// A rune shows only the first line from AddRuneAttributeString, which must add at
			// least one, and swaps the plain description for the optional rune description label.
			if(itemInventory.IsRune()) 
			{
				List<string> strs = new List<string>();
				ItemInventory.AddRuneAttributeString(strs, itemInventory.ItemRuneData);
				_attributes[0].text = strs[0];
				_description.gameObject.SetActive(false);	
				if(_description_rune != null) {
					_description_rune.gameObject.SetActive(true);
				}
			}
			else if(itemInventory.IsVanityOrPet()) 
			{
				// Vanity and pet items list their compare attributes plus PvP power when it is
				// positive; the description shows only when that list is empty.
				List<string> strs = itemInventory.GetCompareAttributeTextWithSelf();
				if(itemInventory.ItemData._pvpPower > 0f) {
					string pvp = itemInventory.GetPvpPowerText();
					strs.Add(pvp);
				}
				_description.gameObject.SetActive(strs.Count == 0);				
				
				if(strs.Count > 0) {
					UIUtils.DrawTextChangeLine(_attributes, strs);
				}
				if(_description_rune != null) {
					_description_rune.gameObject.SetActive(false);
				}
			}
			else 
			{
				_description.gameObject.SetActive(true);	
				if(_description_rune != null) {
					_description_rune.gameObject.SetActive(false);
				}
			}
				
			_socket.SetActive(false);
			_runeIcon.gameObject.SetActive(false);
			_runeAttribute.text = string.Empty;
		}
		else
		{
			_description.text = string.Empty;
			if(_description_rune != null) {
				_description_rune.text = string.Empty;
			}
			_typeIcon.gameObject.SetActive(true);
			_progressBar.gameObject.SetActive(true);
			_scoreIcon.gameObject.SetActive(true);
			
			UIFusion.UpdateFusionLevelInfo(itemInventory, _currentValue, _progressBar);
			UISprite foregroundSprite = _progressBar.foreground.GetComponent<UISprite>();
			// The progress foreground turns blue once the fusion level equals the item's fusion
			// level count.
			if(itemInventory._fusionLevel == DataManager.Instance.GetFusionLevelCount(itemInventory)) {
				foregroundSprite.spriteName = "fusion_level_bg_blue";
			}
			else {
				foregroundSprite.spriteName = "fusion_level_2";
			}
		
			_typeIcon.spriteName = UIInventory.GetFilterTypeIconName(itemInventory);
			_typeIcon.MakePixelPerfect();
			
			// Scores compare this item against the one currently equipped in the same part, with
			// the rune score text appended.
			ItemInventory equipItem = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetCurrentEqupedItem(itemData._part);
			_scoreValue.text = itemInventory.GetCompareScoreWithSelfValue(equipItem) + itemInventory.GetRuneScoreString();
			_maxScoreValue.text = Localization.instance.Get("IDS_MAX") + ":" + itemInventory.GetCompareMaxScoreWithSelfValue(equipItem) + itemInventory.GetRuneScoreString();
			_fusionLevelTitle.text = Localization.instance.Get("IDS_FUSION_LEVEL");
			_fusionLevelValue.text = itemInventory._fusionLevel + "/" + DataManager.Instance.GetFusionLevelCount(itemInventory);
			_requireLevelValue.text = Localization.instance.Get("IDS_REQUIRE_LEVEL") + itemData._enableLevel;
			_showRequireLevel = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.CurrentLevel < itemData._enableLevel;
			// The plain require-level label stays hidden. The optional second label shows the
			// text, wrapped in NGUI red colour tags when the player is too low, for example enable
			// level 20 with current level 15.
			_requireLevelValue.gameObject.SetActive(false);
			if(_requireLevelValueOk != null) {
				string requireLevelStr = Localization.instance.Get("IDS_REQUIRE_LEVEL") + itemData._enableLevel;
				if(_showRequireLevel) {
					requireLevelStr = "[FF0000]" + requireLevelStr + "[-]";
				}
				_requireLevelValueOk.text = requireLevelStr;
				_requireLevelValueOk.gameObject.SetActive(true);
			}
			_fusionLevelValue.gameObject.SetActive(true);
			_fusionLevelTitle.gameObject.SetActive(true);
			_progressBar.gameObject.SetActive(true);
			_currentValue.gameObject.SetActive(true);
			
			// Starting the fade clock at 1 shows the fusion title at full alpha right away.
			_time = 1.0f;
			
			List<string> str2s = itemInventory.GetCompareAttributeTextWithSelf();
			if(itemInventory.ItemData._pvpPower > 0f) {
				string pvp = itemInventory.GetPvpPowerText();
				str2s.Add(pvp);
			}
			UIUtils.DrawTextChangeLine(_attributes, str2s);

			UIUtils.RefreshRune(itemInventory, _socket, _runeIcon, null);
			
			// Socket state 2 shows the socketed rune's attribute, 1 shows a no-rune message, and
			// any other value shows nothing.
			if(itemInventory._socketState == 2) {
				_runeAttribute.text = itemInventory.GetRuneAttributeString();
			}
			else if(itemInventory._socketState == 1) {
				_runeAttribute.text = Localization.instance.Get("IDS_DES_ITEM_DETAIL_NO_RUNE");
			}
			else {
				_runeAttribute.text =string.Empty;
			}

			
		}
	}
}
