/// <summary>The type of a command's parameter.</summary>
public enum EW_PARAM_TYPE
{
	INT,
}
