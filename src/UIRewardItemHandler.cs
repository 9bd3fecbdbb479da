/*
 * When clicked, slides the linked cover flow to the index stored on this item.
 */
using UnityEngine;

public class UIRewardItemHandler : MonoBehaviour {
	public NGUICoverFlow _coverFlow;
	public int _itemIndex;

	private void Awake() {
		_itemIndex = 0;
	}

	private void Start() {
	}

	private void OnClick() {
		_coverFlow.MoveSlider(_itemIndex);
	}
}
