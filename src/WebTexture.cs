using UnityEngine;

/// <summary>
/// A texture fetched by name from the game's web content into the UITexture beside it. There is no
/// web content here, so it shows a blank texture of that name.
/// </summary>
public class WebTexture : MonoBehaviour
{
	public string targetWebTextureName;

	public void ActiveWebTexture()
	{
		UITexture texture = GetComponent<UITexture>();
		if (texture != null)
		{
			texture.mainTexture = new Texture { name = targetWebTextureName };
		}
	}
}
