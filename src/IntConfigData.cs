/// <summary>A whole-number global config value: its key, its type name ("int") and the value.</summary>
public class IntConfigData
{
	public string _id;
	public string _type;
	public int _value;
}
