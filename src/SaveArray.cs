using System.Collections;
using System.Collections.Generic;

/// <summary>A save file node holding a list of objects.</summary>
public class SaveArray : SaveValue, IEnumerable
{
	private readonly List<SaveObject> _items = new List<SaveObject>();

	public void Add(SaveObject item)
	{
		_items.Add(item);
	}

	public IEnumerator GetEnumerator()
	{
		return _items.GetEnumerator();
	}
}
