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
}
