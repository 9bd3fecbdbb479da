/// <summary>
/// A node of the save file: a plain value (text or number), or an object (SaveObject) or an array
/// (SaveArray) of nodes.
/// </summary>
public class SaveValue
{
	private readonly object _value;

	protected SaveValue() { }

	private SaveValue(object value)
	{
		_value = value;
	}

	public static implicit operator SaveValue(string value) { return new SaveValue(value); }
	public static implicit operator SaveValue(int value) { return new SaveValue(value); }
	public static explicit operator string(SaveValue node) { return (string)node._value; }
	public static explicit operator int(SaveValue node) { return (int)node._value; }
}
