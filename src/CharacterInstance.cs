using UnityEngine;

/// <summary>
/// A character placed in a level (a hero or an enemy): its model's controllers. Activating it puts
/// the model at its place, facing its way, and brings it into the battle (ObjectManager).
/// </summary>
[System.Serializable]
public class CharacterInstance
{
	public ActionController _actionController;
	public AvatarController _avatarController;

	/// <summary>Places the character at pos, turned rotationY degrees about the up axis, and makes it active with full health.</summary>
	public virtual void Active(Vector3 pos, float rotationY = 0)
	{
		Transform model = _actionController.transform;
		model.position = pos;
		model.rotation = Quaternion.Euler(0f, rotationY, 0f);
		_actionController.CurrentHp = _actionController.Data.TotalHp;
		_actionController.gameObject.SetActive(true);
		ObjectManager.Instance.Add(this);
	}
}
