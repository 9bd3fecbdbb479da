/// <summary>A command to an object of the battle: what to do, its parameter, and when.</summary>
public class EWCommand
{
	public enum CMD
	{
		/// <summary>Lets go of input keys: the parameter's key bits, or all of them for 0.</summary>
		INPUT_KEY_RELEASE,
	}

	public enum STATE
	{
		/// <summary>Carried out as it is sent.</summary>
		RIGHTNOW,
	}

	public CMD _cmd;
	public int _param;
	public EW_PARAM_TYPE _paramType;
	public int _targetId;
	public STATE _state;
}
