/// <summary>Who hears the outcome of a custom game server request sent through GluonCGSManager.</summary>
public interface CGSCallback
{
	void OnCGSSuccess(CGSMessage msg);
	void OnCGSError(CGSMessage msg);
	void OnCGSLogicError(string opType, int errorCode);
}
