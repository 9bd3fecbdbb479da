/*
 * Shows the spender event HUD, which has a countdown to the event end and a level ring. The ring's
 * fill is the share of points earned between the previous and next level thresholds. Each call to
 * CheckShowChangeEff either snaps to the current totals through RefreshDirectly or animates from
 * the last synced values. Update then steps the animation, wrapping the ring and raising the level
 * each time a threshold is passed. Static fields keep the last synced point, level, fill and
 * campaign across HUD instances, so a new HUD can resume from what an earlier one showed.
 */
using UnityEngine;

public class UITierSpenderHcHud : MonoBehaviour
{
	public UILabel _countDownLabel;

	public UILabel _hcLvLabel;

	public UISprite _lvCircle;

	public TweenScale _tweenScale;

	public NumberIncreaseEffect _lvLabelChangeEff;

	public float _fillFullDuration = 1.5f;

	private float _updateInterval = 0.01f;

	private float _updateDeltaTime;

	private float _curfillAmount;

	private float _desfillAmount;

	private int _curPoint;

	private int _curDesPoint;

	private int _desPoint;

	private int _maxDesPoint;

	private int _curlevel;

	private bool beginPointAnimation;

	private float addTimer;

	/// <summary>
	/// Static, so the last displayed state outlives this component; SycnInfo writes these and
	/// CheckShowChangeEff reads them as the animation start.
	/// </summary>
	public static int _lastSycnPoint;

	public static int _lastSycnLv;

	public static float _lastSycnFillAmount;

	public string _defaultCircleSpName;

	public string _maxLvCircleSpName;

	/// <summary>
	/// True only until the first CheckShowChangeEff call, which snaps instead of animating.
	/// </summary>
	public static bool _isFirstInit = true;

	public static string _lastSycnCampaignId = string.Empty;

	private void Awake()
	{
		this._hcLvLabel.text = "Lv0";
	}

	private void Start()
	{
		this._tweenScale.enabled = false;
	}

	private void Update()
	{
		this.UpdateCountDown();
		this.UpdatePointEff();
	}

	private void Reset()
	{
		// Clears the synced point, level and campaign so the next active campaign starts fresh;
		// the synced fill amount is left unchanged.
		UITierSpenderHcHud._lastSycnPoint = 0;
		UITierSpenderHcHud._lastSycnLv = 0;
		UITierSpenderHcHud._lastSycnCampaignId = string.Empty;
	}

	public void RefreshDirectly()
	{
		int curPoint = TieredSpenderHcManager.Instance.CurPoint;
		int curLevelupPoint = TieredSpenderHcManager.Instance.GetCurLevelupPoint(curPoint);
		int lastLevelupPoint = TieredSpenderHcManager.Instance.GetLastLevelupPoint(curPoint);
		int curLv = TieredSpenderHcManager.Instance.CurLv;
		float fillAmount;
		// When the span between thresholds is zero or negative, the raw ratio to the next
		// threshold is used instead.
		if (curLevelupPoint - lastLevelupPoint > 0)
		{
			fillAmount = (float)(curPoint - lastLevelupPoint) / (float)(curLevelupPoint - lastLevelupPoint);
		}
		else
		{
			fillAmount = (float)curPoint / (float)curLevelupPoint;
		}
		// A ring that is nearly full is held at 0.97 so it does not look complete; with thresholds
		// of 100 and 300, 296 points give 0.98, which is shown as 0.97.
		if (fillAmount > 0.97f && fillAmount < 1f)
		{
			fillAmount = 0.97f;
		}
		fillAmount = Mathf.Clamp(fillAmount, 0f, 1f);
		this._hcLvLabel.text = "Lv" + curLv;
		this._lvCircle.fillAmount = fillAmount;
		this._curfillAmount = fillAmount;
		this._curlevel = curLv;
		int maxLevelupPoint = TieredSpenderHcManager.Instance.GetMaxLevelupPoint();
		// At or above the top threshold, the stored point is capped there and the max-level sprite
		// is shown, while _desPoint keeps the uncapped total.
		if (curPoint >= maxLevelupPoint)
		{
			this._curPoint = maxLevelupPoint;
			this._lvCircle.spriteName = this._maxLvCircleSpName;
		}
		else
		{
			this._curPoint = curPoint;
			this._lvCircle.spriteName = this._defaultCircleSpName;
		}
		this._desPoint = curPoint;
		this.SycnInfo();
	}

	public void CheckShowChangeEff()
	{
		if (UITierSpenderHcHud._isFirstInit)
		{
			UITierSpenderHcHud._isFirstInit = false;
			if (TieredSpenderHcManager.Instance.IsActive)
			{
				this.RefreshDirectly();
			}
			return;
		}
		if (!TieredSpenderHcManager.Instance.IsActive)
		{
			this.Reset();
			return;
		}
		int curPoint = TieredSpenderHcManager.Instance.CurPoint;
		int maxLevelupPoint = TieredSpenderHcManager.Instance.GetMaxLevelupPoint();
		if (curPoint > maxLevelupPoint)
		{
			curPoint = maxLevelupPoint;
		}
		string curCampaignId = TieredSpenderHcManager.Instance.CurCampaignId;
		// Animates only when the capped total has risen since the last sync, a campaign id exists,
		// and it matches the synced campaign or none was synced; otherwise the HUD snaps.
		if (UITierSpenderHcHud._lastSycnPoint < curPoint && !string.IsNullOrEmpty(curCampaignId) && (UITierSpenderHcHud._lastSycnCampaignId == curCampaignId || string.IsNullOrEmpty(UITierSpenderHcHud._lastSycnCampaignId)))
		{
			this._maxDesPoint = maxLevelupPoint;
			// A running animation keeps its current values and only takes the new target;
			// otherwise the animation restarts from the synced values.
			if (!this.beginPointAnimation)
			{
				this._curlevel = UITierSpenderHcHud._lastSycnLv;
				this._curPoint = UITierSpenderHcHud._lastSycnPoint;
				this._curfillAmount = UITierSpenderHcHud._lastSycnFillAmount;
			}
			this.PlayPointEff(curPoint);
		}
		else
		{
			this.RefreshDirectly();
		}
	}

	private void SycnInfo()
	{
		UITierSpenderHcHud._lastSycnLv = this._curlevel;
		UITierSpenderHcHud._lastSycnPoint = this._curPoint;
		UITierSpenderHcHud._lastSycnCampaignId = TieredSpenderHcManager.Instance.CurCampaignId;
		UITierSpenderHcHud._lastSycnFillAmount = this._curfillAmount;
	}

	private void PlayLvEff(int curLv, int desLv)
	{
		this._lvLabelChangeEff.Begin(curLv, desLv, "Lv");
		this._tweenScale.enabled = true;
		this._tweenScale.from = Vector3.one;
		this._tweenScale.Reset();
		this._tweenScale.Play(true);
	}

	private void PlayPointEff(int desPoint)
	{
		this._updateDeltaTime = this.GetEveryTimeAddCount();
		this._desPoint = desPoint;
		this.GetNextFillAmoutParm();
	}

	private void GetNextFillAmoutParm()
	{
		int curLevelupPoint = TieredSpenderHcManager.Instance.GetCurLevelupPoint(this._curPoint);
		// A non-positive threshold leaves beginPointAnimation as it was, so no new segment starts.
		if (curLevelupPoint <= 0)
		{
			return;
		}
		this._curDesPoint = curLevelupPoint;
		// When the target reaches the next threshold, this segment fills the ring fully; otherwise
		// the target fill is measured within the target's own level span.
		if (this._curDesPoint <= this._desPoint)
		{
			this._desfillAmount = 1f;
		}
		else
		{
			int lastLevelupPoint = TieredSpenderHcManager.Instance.GetLastLevelupPoint(this._desPoint);
			if (this._curDesPoint - lastLevelupPoint > 0)
			{
				this._desfillAmount = (float)(this._desPoint - lastLevelupPoint) / (float)(this._curDesPoint - lastLevelupPoint);
			}
			else
			{
				this._desfillAmount = (float)this._desPoint / (float)this._curDesPoint;
			}
			if (this._desfillAmount > 0.97f && this._desfillAmount < 1f)
			{
				this._desfillAmount = 0.97f;
			}
		}
		this.beginPointAnimation = true;
	}

	private void UpdatePointEff()
	{
		if (!this.beginPointAnimation)
		{
			return;
		}
		this.addTimer += Time.deltaTime;
		// addTimer is reset to zero rather than reduced, so at most one step runs per frame; with
		// the defaults a full ring takes 150 steps, which is about 2.5 seconds at 60 frames per
		// second.
		if (this.addTimer >= this._updateInterval)
		{
			this.addTimer = 0f;
			if (this._curfillAmount < this._desfillAmount)
			{
				this._curfillAmount += this._updateDeltaTime;
				this._lvCircle.fillAmount = Mathf.Clamp(this._curfillAmount, 0f, 1f);
			}
			else if (this._curDesPoint <= this._desPoint && this._curDesPoint < this._maxDesPoint)
			{
				// When a threshold below the top is passed, the ring restarts from empty, the next
				// segment is computed from the new point, and the level rises by one.
				this._curfillAmount = 0f;
				this._lvCircle.fillAmount = 0f;
				this._curPoint = this._curDesPoint;
				this.GetNextFillAmoutParm();
				this.PlayLvEff(this._curlevel, this._curlevel + 1);
				this._curlevel++;
			}
			else
			{
				// Reaching exactly the top threshold also counts as one more level and switches to
				// the max sprite; the final state is then synced for later HUDs.
				if (this._desPoint == this._maxDesPoint)
				{
					this._lvCircle.spriteName = this._maxLvCircleSpName;
					this.PlayLvEff(this._curlevel, this._curlevel + 1);
					this._curlevel++;
				}
				this._curPoint = this._desPoint;
				this.beginPointAnimation = false;
				this.SycnInfo();
			}
		}
	}

	private float GetEveryTimeAddCount()
	{
		// The step is the interval over the duration, for example 0.01 / 1.5 ≈ 0.0067 of the ring
		// per tick.
		float stepCount = this._fillFullDuration / this._updateInterval;
		return 1f / stepCount;
	}

	private void UpdateCountDown()
	{
		if (TieredSpenderHcManager.Instance.IsActive)
		{
			this._countDownLabel.text = TimeUtils.GetSurPlusTimeString2(TieredSpenderHcManager.Instance.EndTime);
		}
		else
		{
			// Fixed text shown when the event is inactive.
			this._countDownLabel.text = "0d0h0m";
		}
	}
}
