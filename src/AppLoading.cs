using UnityEngine;

/// <summary>The loading screen shown while the app starts, until FinishLoading takes it away.</summary>
public class AppLoading : MonoBehaviour
{
	public static AppLoading Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	public void FinishLoading()
	{
		Instance = null;
		Destroy(gameObject);
	}
}
