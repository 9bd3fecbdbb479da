using UnityEngine;
using System.Collections;

/// <summary>The player's guild: whether the player is in one, and the answers to guild invites.</summary>
public class GuildManager : MonoBehaviour
{
	public static GuildManager Instance { get; private set; }

	public bool HasGuild { get; private set; }
	public string GuildName { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Opens the guild screen, in place of the town when asked from it, or tells that the guild
	/// server is down.
	/// </summary>
	public void tryToOpenGuildUI(bool fromTown)
	{
		if (!LiveOpsManager.instance.IsGuildServerEnable)
		{
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_SERVER_DOWN_GUILD"));
			return;
		}
		if (fromTown)
		{
			UIManager.Instance.CloseUI("TownHome");
		}
		UIManager.Instance.OpenUI("Guild");
	}

	public void OnNewJoinedGuild(string guildName)
	{
		HasGuild = true;
		GuildName = guildName;
	}

	public void OnNewLeavedGuild()
	{
		HasGuild = false;
		GuildName = null;
	}

	/// <summary>Accepts or declines the invite to a guild; the callback hears the server's answer.</summary>
	public void responseGuildInvite(bool accept, string guildName, string guildId, string inviterId, CGSCallback callback)
	{
		Hashtable request = new Hashtable();
		request["accept"] = accept;
		request["guild_name"] = guildName;
		request["guild_id"] = guildId;
		request["inviter"] = inviterId;
		GluonCGSManager.Instance.Send("guild", GluonCGSManager.CGSMessageOP.response_guild_invite, request, callback);
	}
}
