using UnityEngine;

/// <summary>The stars of an item's evolution level, shown when an evolution ends; the newest one flashes.</summary>
public class UIEvolutionStarList : MonoBehaviour
{
	public GameObject[] _stars = new GameObject[ItemInventory.MAX_EVOLUTION_LEVEL];

	public void Init(int evolutionLevel)
	{
		for (int i = 0; i < _stars.Length; ++i)
		{
			_stars[i].SetActive(i < evolutionLevel);
			TweenAlpha flash = _stars[i].GetComponent<TweenAlpha>();
			if (flash != null)
			{
				flash.enabled = false;
				if (i == evolutionLevel - 1)
				{
					flash.Reset();
					flash.Play(true);
				}
			}
		}
	}
}
