using UnityEngine;

/// <summary>The battle's camera; the battle is not in the project, only the mode a level names.</summary>
public class CameraController : MonoBehaviour
{
	/// <summary>How the camera follows the hero in a level.</summary>
	public enum CameraMode
	{
		Follow,
	}
}
