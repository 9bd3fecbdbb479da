/*
 * Renders one invite-code reward row from an InviteCodeRewardInfo. SetData stores the info and
 * RefreshUI rebuilds the whole row from it. RefreshUI first hides every optional part. It then
 * turns on the parts for one item category, the state marker and the background for even rows.
 * Because of that order, calling it again on a reused row leaves nothing from the previous item
 * visible.
 */
using UnityEngine;

public class UIInviteCodeRewardItem : MonoBehaviour
{
    public UISprite _bg;
	public UISprite _icon_complete;
	public UISprite _icon_current;
	public UILabel _lbl_desc;
	public UILabel _lbl_count;

    public GameObject _node_equip;
	public GameObject _node_currency;
	public GameObject _node_equipFrame;
	public UISprite _icon_sc;
	public UISprite _icon_hc;
	public UITexture _txtr_item;
	public UISprite _bg_itemRarity;

	InviteCodeRewardInfo rewardInfo = null;

	void Awake()
	{
	}

	void Destroy()
	{
		rewardInfo = null;
	}

	public void SetData(InviteCodeRewardInfo info)
	{
		rewardInfo = info;
		RefreshUI();
	}

	public void RefreshUI()
	{
		if(rewardInfo == null) return;

		// Pads single-digit indexes so object names sort in order; for example, Index 7 gives
		// "item 07" and Index 12 gives "item 12".
		string sIdx = (rewardInfo.Index < 10) ? ("0" + rewardInfo.Index) : (rewardInfo.Index + "");
		gameObject.name = "item " + sIdx;

		ItemData itemData =  DataManager.Instance.GetItemData(rewardInfo.RewardItemID);

		_bg.gameObject.SetActive(false);
		_node_equip.SetActive(false); 
		_node_currency.SetActive(false);
		_node_equipFrame.SetActive(false);
			
		_icon_hc.gameObject.SetActive(false);
		_icon_sc.gameObject.SetActive(false);

		_icon_current.gameObject.SetActive(false);
		_icon_complete.gameObject.SetActive(false);
		_lbl_count.gameObject.SetActive(true);

		                
		_lbl_desc.text = Localization.instance.Get(rewardInfo.Desc);
			
		// Branches are tried in order, so a Drill or Rune never reaches the currency checks. Only
		// the final branch can hide the count label.
		if(itemData._type == ItemType.Drill || itemData._type == ItemType.Rune)
		{
			_node_equip.SetActive(true);
			_txtr_item.mainTexture = UIUtils.LoadTexture(itemData); 
			_lbl_count.text = "x" + rewardInfo.RewardItemCount;
			_bg_itemRarity.spriteName = (UIGlobalSettings._colorSprites[itemData._rareLevel]);
			
			_node_equipFrame.SetActive(true);
		}
		else if(rewardInfo.RewardItemID == "money")
		{
			_node_currency.SetActive(true);
			_icon_sc.gameObject.SetActive(true);
			_lbl_count.text = "x" + rewardInfo.RewardItemCount;
		}
		else if(rewardInfo.RewardItemID == "hard_currency")
		{
			_node_currency.SetActive(true);
			_icon_hc.gameObject.SetActive(true);
			_lbl_count.text = "x" + rewardInfo.RewardItemCount;
		}
		else if(itemData._type == ItemType.Drug)
		{
			_node_equip.SetActive(true);
			_txtr_item.mainTexture = UIUtils.LoadTexture(itemData); 
			_lbl_count.text = "x" + rewardInfo.RewardItemCount;
		}
		else
		{
			_node_equip.SetActive(true);
			_txtr_item.mainTexture = UIUtils.LoadTexture(itemData); 
			// A count of 1 hides the label instead of showing x1, while a count of 3 shows x3.
			if(rewardInfo.RewardItemCount>1)
			{
				_lbl_count.text = "x" + rewardInfo.RewardItemCount;
			}
			else
			{
				_lbl_count.gameObject.SetActive(false);
			}
			_bg_itemRarity.spriteName = (UIGlobalSettings._colorSprites[itemData._rareLevel]);
			
			_node_equipFrame.SetActive(true);
		}

		if(rewardInfo.State == InviteCodeRewardInfo.STATE.CURRENT)
		{
			_icon_current.gameObject.SetActive(true);
		}
		else if(rewardInfo.State == InviteCodeRewardInfo.STATE.COMPLETED)
		{
			_icon_complete.gameObject.SetActive(true);
		}

		// Even indexes such as 0, 2 and 4 show the background, so every other row gets one.
		if(rewardInfo.Index % 2 == 0)
		{
			_bg.gameObject.SetActive(true);
		}
	}
}
