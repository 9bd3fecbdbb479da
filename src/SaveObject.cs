using System.Collections.Generic;

/// <summary>A save file node holding named nodes; a missing name reads as null.</summary>
public class SaveObject : SaveValue
{
	private readonly Dictionary<string, SaveValue> _members = new Dictionary<string, SaveValue>();

	public SaveValue this[string name]
	{
		get
		{
			SaveValue node;
			return _members.TryGetValue(name, out node) ? node : null;
		}
		set { _members[name] = value; }
	}
}
