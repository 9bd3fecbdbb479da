/*
 * Per-world bundle lists in an asset; GetBundlesByWorld returns the first entry whose world name
 * matches exactly, or null when none matches.
 */
using UnityEngine;

[System.Serializable]
public class WorldBundlesData
{
	public string _worldName;
	public string[] _bundles;
	public string _downloadTipsIDS;
	public bool _downloadInLaunch = true;
	
}

public class BundlesConfig : ScriptableObject 
{
	public WorldBundlesData[] _worlds;
	
	public WorldBundlesData GetBundlesByWorld(string world_name)
	{
		foreach (WorldBundlesData b in _worlds)
		{
			if (world_name == b._worldName)
			{
				return b;
			}
		}
		
		return null;
	}
}
