/*
 * Loads each listed path as a GameObject through the asset bundle loader, then instantiates it
 * under the given parent with zero local position, no rotation and unit scale.
 */
using UnityEngine;
using Zenmetor.AssetBundles;

public class DynamicAssetLoader : ScriptableObject
{
	public string[] _assets;

    public void LoadAllAssets(Transform parent)
    {
        foreach (string s in _assets)
        {
            GameObject asset = AssetBundles.Load(s, typeof(GameObject)) as GameObject;

            // Paths that do not load as a GameObject are skipped silently.
            if (asset != null)
            {
                GameObject instance = Object.Instantiate(asset) as GameObject;
                Transform t = instance.transform;
                t.parent = parent;
                t.localPosition = Vector3.zero;
                t.localRotation = Quaternion.identity;
                t.localScale = Vector3.one;
            }
        }
    }
}
