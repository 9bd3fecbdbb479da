/*
 * Hero character; activating it runs base activation, then the avatar controller's TakeIcon.
 */
using UnityEngine;

[System.Serializable]
public class HeroInstance : CharacterInstance
{
	public string _instLabel;
	
    public override void Active(Vector3 pos, float rotationY = 0)
    {
        base.Active(pos, rotationY);

        _avatarController.TakeIcon();
    }
}
