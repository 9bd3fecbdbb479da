using UnityEngine;

/// <summary>The loading of a level: IsLoading is true from the start of a load until the level is up.</summary>
public class LoadingManager : MonoBehaviour
{
	public static LoadingManager Instance { get; private set; }

	public bool IsLoading { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	public void BeginLoading()
	{
		IsLoading = true;
	}

	public void EndLoading()
	{
		IsLoading = false;
	}
}
