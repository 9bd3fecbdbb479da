using UnityEngine;

/// <summary>
/// The guild screen ("Guild"): on each opening it asks the server for the player's guild, then shows
/// the guild's summary, its members and its salary. _tabs[0] chooses the summary's management (0) or
/// chat view.
/// </summary>
public class UIGuildManagementHandler : MonoBehaviour, CGSCallback
{
	/// <summary>Whether the guild screen is open.</summary>
	public static bool _isShow = false;

	public UITabGroup[] _tabs;
	public UIGuildTotalPanel _totalPanel;
	public UIGuildMemberPanel _memberPanel;
	public UIGuildQuestPanel _questPanel;

	void OnInitialize()
	{
		_isShow = true;
		GuildManager.Instance.refreshGuild(this);
	}

	public void OnCGSSuccess(CGSMessage msg)
	{
		// The answer may come after the screen was closed.
		if (!this)
		{
			return;
		}
		if (!GuildManager.Instance.HasGuild)
		{
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_GUILD_NOT_IN_GUILD"));
			OnClickBack();
			return;
		}
		_totalPanel.show();
		_memberPanel.show();
		_questPanel.show();
	}

	public void OnCGSError(CGSMessage msg)
	{
		GluonCGSManager.Instance.popupConnectError();
	}

	public void OnCGSLogicError(string opType, int errorCode)
	{
		UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode.ToString(), null);
	}

	void OnClickBack()
	{
		_isShow = false;
		UIManager.Instance.CloseUI("Guild");
		UIManager.Instance.OpenUI("TownHome");
	}
}
