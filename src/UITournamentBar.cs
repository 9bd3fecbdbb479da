using UnityEngine;

/// <summary>The bar across the town that shows the running tournament.</summary>
public class UITournamentBar : MonoBehaviour
{
	/// <summary>Whether the bar is up, and its height, which the town's context icon is lifted above.</summary>
	public static bool _isShow;
	public static float _barHeight;

	public UIWidget _background;

	void OnEnable()
	{
		_isShow = true;
		_barHeight = _background.cachedTransform.localScale.y;
	}

	void OnDisable()
	{
		_isShow = false;
	}
}
