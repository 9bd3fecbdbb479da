using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A row of covers, one for each item of the battle's loot (PlayerInfoManager's CombatInventory),
/// that slides so one cover is in front: the front one full size in the middle, the others smaller
/// beside it. A tap on a cover (its UIRewardItemHandler) or a swipe brings another to the front;
/// _OnCoverChanged hears the front cover's index.
/// </summary>
public class NGUICoverFlow : MonoBehaviour
{
	/// <summary>The cover made for each item: a UIRewardItemHandler with a UITexture child "Texture".</summary>
	public GameObject _coverPrefab;
	public float _spacing = 160f;
	public float _sideScale = 0.7f;

	public Action<int> _OnCoverChanged;

	private readonly List<GameObject> _covers = new List<GameObject>();
	private int _current;

	/// <summary>The index of the cover in front.</summary>
	public int Current
	{
		get { return _current; }
	}

	/// <summary>Makes a cover for each loot item and brings the first to the front.</summary>
	public void Initialize()
	{
		Clear();
		gameObject.SetActive(true);
		List<ItemInventory> items = PlayerInfoManager.Singleton.CombatInventory._inventory;
		for (int i = 0; i < items.Count; i++)
		{
			GameObject cover = NGUITools.AddChild(gameObject, _coverPrefab);
			cover.name = "Cover" + i.ToString("00");
			UIRewardItemHandler handler = cover.GetComponent<UIRewardItemHandler>();
			handler._coverFlow = this;
			handler._itemIndex = i;
			Transform texture = cover.transform.Find("Texture");
			if (texture != null && texture.GetComponent<UITexture>() != null)
			{
				UIUtils.LoadTexture(texture.GetComponent<UITexture>(), items[i].ItemData);
			}
			_covers.Add(cover);
		}
		MoveSlider(0);
	}

	/// <summary>Slides by the number of covers (positive to the next ones), stopping at either end.</summary>
	public void FlowCover(int displacement)
	{
		MoveSlider(_current + displacement);
	}

	/// <summary>Brings the cover at the index (kept within the row) to the front.</summary>
	public void MoveSlider(int index)
	{
		if (_covers.Count == 0)
		{
			return;
		}
		_current = Mathf.Clamp(index, 0, _covers.Count - 1);
		for (int i = 0; i < _covers.Count; i++)
		{
			Transform cover = _covers[i].transform;
			cover.localPosition = new Vector3((i - _current) * _spacing, 0f, i == _current ? -1f : 0f);
			cover.localScale = i == _current ? Vector3.one : Vector3.one * _sideScale;
		}
		if (_OnCoverChanged != null)
		{
			_OnCoverChanged(_current);
		}
	}

	/// <summary>Takes the covers away.</summary>
	public void Clear()
	{
		foreach (GameObject cover in _covers)
		{
			if (cover != null)
			{
				cover.transform.parent = null;
				NGUITools.Destroy(cover);
			}
		}
		_covers.Clear();
		_current = 0;
	}
}
