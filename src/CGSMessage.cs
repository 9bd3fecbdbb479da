using System.Collections;

/// <summary>A custom game server reply: the op it answers and the reply's values.</summary>
public class CGSMessage
{
	public string OP;
	public Hashtable Table;

	public CGSMessage(string op, Hashtable table)
	{
		OP = op;
		Table = table ?? new Hashtable();
	}

	/// <summary>The reply's value of the key, or null.</summary>
	public object getValue(string key)
	{
		return Table[key];
	}
}
