/// <summary>The renderer of the screens: the camera of UIManager draws them while it is enabled.</summary>
public static class UIRenderer
{
	public static void SetEnable(bool enable)
	{
		UIManager.Instance.MainCamera.enabled = enable;
	}
}
