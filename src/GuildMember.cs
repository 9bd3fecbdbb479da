using System;
using System.Collections;

/// <summary>
/// A member of the player's guild as the guild screen shows it: id, nickname, attributes ("role": one
/// of GuildManager.RANKS), gear score of each class (in the account's class order) and whether online.
/// </summary>
public class GuildMember
{
	public string _id;
	public string _name;
	public Hashtable _attrs = new Hashtable();
	public int[] _gs = new int[3];
	public bool _online;

	/// <summary>Reads {"id", "name", "role", "online", "gs": [per class]} of the guild info reply.</summary>
	public void LoadFrom(Hashtable ht)
	{
		_id = (string)ht["id"];
		_name = (string)ht["name"];
		_attrs["role"] = Convert.ToInt32(ht["role"]);
		_online = ht["online"] is bool && (bool)ht["online"];
		ArrayList gs = ht["gs"] as ArrayList;
		for (int i = 0; gs != null && i < gs.Count && i < _gs.Length; i++)
		{
			_gs[i] = Convert.ToInt32(gs[i]);
		}
	}
}
