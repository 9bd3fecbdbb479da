using UnityEngine;

/// <summary>
/// A row of the guild's member list: the member's name, role and whether online. It hears the answer
/// to a promotion or demotion of its member.
/// </summary>
public class UIGuildMemberItem : MonoBehaviour, CGSCallback
{
	public UILabel _nameLabel;
	public UILabel _roleLabel;
	public UILabel _onlineLabel;
	public GameObject _selected;

	public GuildMember _member;
	/// <summary>Set when the promotion asked for hands the leadership to this member.</summary>
	public bool _isUpToLeader = false;

	private UIGuildMemberPanel _panel;

	public void setup(GuildMember member, UIGuildMemberPanel panel)
	{
		_member = member;
		_panel = panel;
		refresh();
		onSelect(false);
	}

	public void refresh()
	{
		_nameLabel.text = _member._name;
		_roleLabel.text = Localization.instance.Get("IDS_GUILD_ROLE_" + (int)_member._attrs["role"]);
		_onlineLabel.text = Localization.instance.Get(_member._online ? "IDS_GUILD_ONLINE" : "IDS_GUILD_OFFLINE");
	}

	public void onSelect(bool selected)
	{
		_selected.SetActive(selected);
	}

	void OnClick()
	{
		SoundManager.Instance.PlaySoundEffect("button_normal");
		_panel.selectItem(this);
	}

	public void OnCGSSuccess(CGSMessage msg)
	{
		KontagentManager.Instance.TrackGuildCommon(_isUpToLeader ? "GUILD_CHANGE_LEADER" : "GUILD_CHANGE_RANK");
		_panel.refresh(this);
	}

	public void OnCGSError(CGSMessage msg)
	{
		GluonCGSManager.Instance.popupConnectError();
	}

	public void OnCGSLogicError(string opType, int errorCode)
	{
		UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode.ToString(), null);
	}
}
