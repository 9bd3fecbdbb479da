/*
 * Drives the tiered hard-currency spender panel. Opening it requests the tier data and registers a
 * back-key handler, and UpdateReward then fills the view for a given point total. UpdateReward
 * loads the web page and banner, builds one grid row per reward item across all tiers, and springs
 * the list by an offset based on how many items are still unreached. After that, Update refreshes
 * the end-time label every frame until OnClose stops it and destroys the rows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;

public class UITierSpenderHc : MonoBehaviour
{
	public LiveOpsWebViewNative _webView;

	public UILabel _totalPoint;

	public UIGrid _rewardGrid;

	public UILabel _endTimeLabel;

	public GameObject _rewardPrefab;

	public WebTexture _topBanner;

	private bool _enableUpdateEndTime;

	private void OnInitialize()
	{
		TieredSpenderHcManager.Instance.GetTieredSpenderHcData();
		this._endTimeLabel.text = string.Empty;
		if (BackKeyManager.Instance)
		{
			// Registers OnClose as the back-key action, so pressing back closes the panel the same
			// way the close button does.
			BackKeyManager.Instance.Push(this, base.gameObject, new BackKeyManager.BackDelegate(this.OnClose), MethodBase.GetCurrentMethod().Name, new StackFrame(0, true).GetFileLineNumber());
		}
	}

	public void OnClose()
	{
		if (BackKeyManager.Instance)
		{
			BackKeyManager.Instance.Pop();
		}
		TieredSpenderHcManager.Instance.HasNewReward = false;
		LiveOpsWebViewNative.DeactivateUI();
		UIManager.Instance.CloseUI("TierSpenderHc");
		UIManager.Instance.OpenUI("TownHome", null);
		// Stops the per-frame label refresh, and the grid is emptied so the next UpdateReward
		// starts with no rows.
		this._enableUpdateEndTime = false;
		this.ResetRewardList();
	}

	private void Update()
	{
		if (this._enableUpdateEndTime)
		{
			this.UpdateTimeLabel();
		}
	}

	private void UpdateTimeLabel()
	{
		if (TieredSpenderHcManager.Instance.IsActive)
		{
			DateTime endTime = TieredSpenderHcManager.Instance.EndTime;
			this._endTimeLabel.text = string.Format(Localization.instance.Get("IDS_TIER_SPENDER_HC_ENDS_IN"), TimeUtils.GetSurplusTimeString(endTime));
		}
		else
		{
			this._endTimeLabel.text = string.Empty;
		}
	}

	private void ResetRewardList()
	{
		List<Transform> rows = new List<Transform>();
		// Children are collected first because detaching a child while walking the grid's
		// transform would change the collection being walked.
		foreach (Transform child in this._rewardGrid.transform)
		{
			rows.Add(child);
		}
		foreach (Transform row in rows)
		{
			// Detaching takes the row out of the grid at once, before the destroy takes effect.
			row.parent = null;
			NGUITools.Destroy(row.gameObject);
		}
		rows.Clear();
	}

	public void UpdateReward(int point)
	{
		if (point < 0)
		{
			return;
		}
		string webPageUrl = TieredSpenderHcManager.Instance.WebPageUrl;
		if (!string.IsNullOrEmpty(webPageUrl))
		{
			this._webView.LoadWebView(webPageUrl);
		}
		string webTexName = TieredSpenderHcManager.Instance.WebTexName;
		if (!string.IsNullOrEmpty(webTexName))
		{
			this._topBanner.targetWebTextureName = TieredSpenderHcManager.Instance.WebTexName;
			// The old banner texture is destroyed before the banner is toggled off and on to load
			// the new name.
			this.ReleaseWebTexture();
			this._topBanner.InactiveWebTexture();
			this._topBanner.ActiveWebTexture();
		}
		this._totalPoint.text = point.ToString();
		this._enableUpdateEndTime = true;
		// Zeroes the panel's horizontal clip offset and position and resets the drag, so the list
		// is rebuilt from its start position.
		UIPanel panel = this._rewardGrid.transform.parent.GetComponent<UIPanel>();
		Vector4 clipRange = panel.clipRange;
		clipRange.x = 0f;
		panel.clipRange = clipRange;
		Vector3 localPosition = panel.transform.localPosition;
		localPosition.x = 0f;
		panel.transform.localPosition = localPosition;
		this._rewardGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		int itemIndex = 0;
		int highlightSpend = 0;
		// Keeps the last tier in list order whose threshold is above point; it stays 0 when every
		// tier is reached.
		foreach (TieredSpenderHcManager.TieredSpenderHcRewardData tier in TieredSpenderHcManager.Instance.RewardDataList)
		{
			if (point < tier._hcSpend)
			{
				highlightSpend = tier._hcSpend;
			}
		}
		int pendingCount = 0;
		foreach (TieredSpenderHcManager.TieredSpenderHcRewardData tier in TieredSpenderHcManager.Instance.RewardDataList)
		{
			bool isFirstItem = true;
			using (List<TieredSpenderHcManager.TieredSpenderHcRewardItem>.Enumerator itemEnumerator = tier._rewardItemList.GetEnumerator())
			{
				while (itemEnumerator.MoveNext())
				{
					TieredSpenderHcManager.TieredSpenderHcRewardItem data = itemEnumerator.Current;
					// Counts items, not tiers, in unreached tiers; this count sets the scroll
					// offset below.
					if (point < tier._hcSpend)
					{
						pendingCount++;
					}
					GameObject rewardObject = NGUITools.AddChild(this._rewardGrid.gameObject, this._rewardPrefab, true);
					UITierRewardItem rewardItem = rewardObject.GetComponent<UITierRewardItem>();
					// Passes whether the row is its tier's first item, whether the tier is
					// reached, whether it is the highlighted tier, the threshold, the item, and an
					// index running across all tiers.
					rewardItem.SetData(isFirstItem, point >= tier._hcSpend, highlightSpend == tier._hcSpend, tier._hcSpend, data, itemIndex++);
					if (isFirstItem)
					{
						isFirstItem = false;
					}
				}
			}
		}
		UIDraggablePanel draggablePanel = this._rewardGrid.transform.parent.GetComponent<UIDraggablePanel>();
		this._rewardGrid.Reposition();
		float viewHeight = draggablePanel.bounds.size.y;
		// Example: a cellHeight of 100, a pendingCount of 3 and a view height of 400 give 100 × 4
		// − 200 = 200 units upward.
		float scrollOffset = this._rewardGrid.cellHeight * (float)(pendingCount + 1) - viewHeight / 2f;
		SpringPanel.Begin(draggablePanel.gameObject, draggablePanel.transform.localPosition + Vector3.up * scrollOffset, 13f);
		draggablePanel.GetComponent<SpringPanel>().onFinished = new SpringPanel.OnFinished(this.OnRewardListSpringFinished);
	}

	private void OnRewardListSpringFinished()
	{
		UIDraggablePanel draggablePanel = this._rewardGrid.transform.parent.GetComponent<UIDraggablePanel>();
		// The callback is cleared so it runs only once, and then the list is pulled back inside
		// its bounds in case the offset overshot.
		draggablePanel.GetComponent<SpringPanel>().onFinished = null;
		draggablePanel.RestrictWithinBounds(false);
	}

	private void ReleaseWebTexture()
	{
		UnityEngine.Object.Destroy(this._topBanner.targetUITexture.mainTexture);
		this._topBanner.targetUITexture.mainTexture = null;
		Resources.UnloadUnusedAssets();
	}
}
