using System.Collections.Generic;
using zenmetor.Telbeto;

/// <summary>Helpers for the server SDK's requests.</summary>
public static class GluonUtils
{
	/// <summary>Adds the attribute of that name and value to the list of attributes to set.</summary>
	public static void CreatePlayerAttribute(string name, string value, List<PlayerAttribute> attributes)
	{
		attributes.Add(new PlayerAttribute(name, value));
	}
}
