using UnityEngine;

/// <summary>
/// Serves the game's data files from Resources/: what a new account starts with and the global
/// settings.
/// </summary>
public class DataManager : MonoBehaviour
{
	public static DataManager Instance { get; private set; }

	public InitInformation _initInformation;
	public GlobalConfig CurGlobalConfig;

	void Awake()
	{
		Instance = this;
		_initInformation = Resources.Load<InitInformation>("InitInformation") ?? ScriptableObject.CreateInstance<InitInformation>();
		CurGlobalConfig = GlobalConfig.Load();
	}
}
