using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the rewards just received, one after another, each for a moment: "+count item".
/// </summary>
public class UIRewardHint : MonoBehaviour
{
	private const float SHOW_SECONDS = 1.5f;

	public static UIRewardHint Instance { get; private set; }

	public UILabel _label;

	private readonly Queue<string> _queue = new Queue<string>();
	private float _shownFor;

	void Awake()
	{
		Instance = this;
	}

	public void EnqueueDisplayItem(string itemId, int count)
	{
		_queue.Enqueue("+" + count + " " + Localization.instance.Get(itemId));
	}

	void Update()
	{
		_shownFor += Time.deltaTime;
		if (_shownFor < SHOW_SECONDS && _label.gameObject.activeSelf)
		{
			return;
		}
		_shownFor = 0f;
		_label.gameObject.SetActive(_queue.Count > 0);
		if (_queue.Count > 0)
		{
			_label.text = _queue.Dequeue();
		}
	}
}
