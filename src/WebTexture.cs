using UnityEngine;

/// <summary>
/// A texture fetched by name from the game's web content into the UITexture beside it. There is no
/// web content here, so it shows a blank texture of that name.
/// </summary>
public class WebTexture : MonoBehaviour
{
	public string targetWebTextureName;

	/// <summary>The UITexture beside it that shows the texture (null when there is none).</summary>
	public UITexture targetUITexture
	{
		get { return GetComponent<UITexture>(); }
	}

	public void ActiveWebTexture()
	{
		UITexture texture = GetComponent<UITexture>();
		if (texture != null)
		{
			texture.mainTexture = new Texture { name = targetWebTextureName };
		}
	}

	/// <summary>Takes the fetched texture off the UITexture, which shows nothing until activated again.</summary>
	public void InactiveWebTexture()
	{
		UITexture texture = targetUITexture;
		if (texture != null)
		{
			texture.mainTexture = null;
		}
	}
}
