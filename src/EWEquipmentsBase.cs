using UnityEngine;

/// <summary>The model of a piece of equipment: which item, at which evolution, made for which class.</summary>
public class EWEquipmentsBase : MonoBehaviour
{
	public string _itemId;
	public int _evolutionLevel;
	public int _class;
}
