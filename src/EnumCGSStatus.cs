/// <summary>Where GameManager's last request to the custom game server stands: none, waiting, answered, or refused.</summary>
public enum EnumCGSStatus
{
	idle,
	busy,
	result_ok,
	result_error,
}
