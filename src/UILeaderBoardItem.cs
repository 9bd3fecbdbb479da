/*
 * Fills one leaderboard row from a ranked entry. It turns the page-relative rank into an absolute
 * rank and picks the name and value text by leaderboard type. It shows only the icon group
 * matching the value kind, and tints the row's labels when the row belongs to the local player or
 * guild.
 */
using System;
using UnityEngine;
using Zenmetor.Utils;
using System.Reflection;
using System.Collections;

public class UILeaderBoardItem : MonoBehaviour
{
	public UILabel _rankLbl;
	public UILabel _pvpRankLbl;
	public UILabel _nameLbl;
	public UILabel _warriorLbl;
	public UILabel _mageLbl;
	public UILabel _monkLbl;
	public UILabel _totalLbl;
	public GameObject[] _vpIcons;
	public GameObject[] _gsIcons;
	public GameObject[] _apIcons;
	public GameObject _background;
	public Color _selectedItemColor = Color.magenta;
	
	/// <summary>
	/// entryValueRank counts from 1 within the fetched page, so adding the page's first absolute
	/// rank and subtracting 1 gives the absolute rank: rank 3 in a page starting at 21 becomes 23.
	/// gsJson is read only for PlayerGS.
	/// </summary>
	public void SetData(zenmetor.Telbeto.RankedLeaderboardEntry entry, long starIndex, LeaderboardTypes lbType, string gsJson)
	{
		long rankNo = (entry.entryValueRank + starIndex - 1);
		// Names the row object with the rank in uppercase hexadecimal, right-aligned in 16
		// characters, so 23 becomes 14 spaces followed by 17.
		name = string.Format("{0,16:X}", rankNo);
		// Hall of fame rows leave the rank label untouched.
		if (lbType != LeaderboardTypes.HallOfFameGuild &&
			lbType != LeaderboardTypes.HallOfFamePlayer &&
			lbType != LeaderboardTypes.PvpHallOfFamePlayer &&
			lbType != LeaderboardTypes.PvpHallOfFameGuild)
			_rankLbl.text = "#" + rankNo.ToString();
		_totalLbl.text = entry.value.ToString();
		bool isSelf = false;
		switch (lbType)
		{
			case LeaderboardTypes.PlayerGS:			// Player GS
				_nameLbl.text = entry.extraInfo;
				isSelf = (GluonManager.Instance.AccountName == entry.ownerId);
				// Class labels are cleared first so rows without gear score data show blanks
				// rather than the labels' existing text.
				_mageLbl.text = string.Empty;
				_warriorLbl.text = string.Empty;
				_monkLbl.text = string.Empty;
				if (!string.IsNullOrEmpty(gsJson))
				{
					// The decoded JSON is cast to a Hashtable; each class key present fills its
					// label with the value's string form, and absent keys leave the label blank.
					Hashtable jsonTable = (Hashtable)EW3Json.jsonDecode(gsJson);
					if (_warriorLbl != null && jsonTable.ContainsKey("warrior"))
						_warriorLbl.text = jsonTable["warrior"].ToString();
					if (_mageLbl != null && jsonTable.ContainsKey("mage"))
						_mageLbl.text = jsonTable["mage"].ToString();
					if (_monkLbl != null && jsonTable.ContainsKey("monk"))
						_monkLbl.text = jsonTable["monk"].ToString();
				}
				break;
			case LeaderboardTypes.PlayerVP:			// Player VP
				_nameLbl.text = entry.extraInfo;
				isSelf = (GluonManager.Instance.AccountName == entry.ownerId);
				break;
			case LeaderboardTypes.PlayerTournament:	// Player Tournament
				_nameLbl.text = entry.extraInfo;
				isSelf = (GluonManager.Instance.AccountName == entry.ownerId);
				break;
			case LeaderboardTypes.GuildGS:			// Guild GS
				_nameLbl.text = entry.ownerId;
				isSelf = (PlayerInfoManager.Singleton.LocalPlayerInfo._guildName == entry.ownerId);
				break;
			case LeaderboardTypes.GuildVP:			// Guild VP
				_nameLbl.text = entry.ownerId;
				isSelf = (PlayerInfoManager.Singleton.LocalPlayerInfo._guildName == entry.ownerId);
				break;
			case LeaderboardTypes.GuildTournament:	// Guild Tournament
				_nameLbl.text = entry.ownerId;
				isSelf = (PlayerInfoManager.Singleton.LocalPlayerInfo._guildName == entry.ownerId);
				break;
			case LeaderboardTypes.HallOfFamePlayer:
			case LeaderboardTypes.PvpHallOfFamePlayer:
				// ownerId is split on semicolons and player hall of fame rows show the second
				// part, or nothing when there is none; the value is a Unix timestamp shown as a
				// short date.
				string[] HallOfFamePlayerIds = entry.ownerId.Split(';');
				_nameLbl.text = HallOfFamePlayerIds.Length > 1 ? HallOfFamePlayerIds[1] : string.Empty;
				_totalLbl.text = TimeUtils.ConvertFromUnixTimestamp(entry.value).ToShortDateString();
				break;
			case LeaderboardTypes.HallOfFameGuild:
			case LeaderboardTypes.PvpHallOfFameGuild:
				// Guild hall of fame rows show the first part of the same split.
				string[] HallOfFameGuildIds = entry.ownerId.Split(';');
				_nameLbl.text = HallOfFameGuildIds.Length > 0 ? HallOfFameGuildIds[0] : string.Empty;
				_totalLbl.text = TimeUtils.ConvertFromUnixTimestamp(entry.value).ToShortDateString();
				break;
			case LeaderboardTypes.PlayerRankInSurvivalMode:
				_nameLbl.text = entry.extraInfo;
				isSelf = GluonManager.Instance.AccountName.Equals(entry.ownerId);
				break;
			case LeaderboardTypes.PvpPlayerTournamentMmr:
				_nameLbl.text = entry.extraInfo;
				// The value packs two numbers: the low six decimal digits plus 1 go to the total
				// label, and 999 minus the next three digits goes to the PvP rank label; 5002003
				// shows 2004 and 994.
				_totalLbl.text = (entry.value % 1000000 + 1).ToString();
				_pvpRankLbl.text = (999 - entry.value / 1000000 % 1000).ToString();
				// While UIPvPEnter is showing, the total gets an x prefix.
				if (UIPvPEnter.IsShowing)
					_totalLbl.text = "x" + _totalLbl.text;
				isSelf = (GluonManager.Instance.AccountName == entry.ownerId);
				break;
			case LeaderboardTypes.PvpPlayerTournamentAp:
				_nameLbl.text = entry.extraInfo;
				isSelf = (GluonManager.Instance.AccountName == entry.ownerId);
				break;
			case LeaderboardTypes.PvpGuildTournamentAp:
				_nameLbl.text = entry.ownerId;
				isSelf = (PlayerInfoManager.Singleton.LocalPlayerInfo._guildName == entry.ownerId);
				break;
			case LeaderboardTypes.PvpPlayerAp:
				_nameLbl.text = entry.extraInfo;
				isSelf = (GluonManager.Instance.AccountName == entry.ownerId);
				break;
			case LeaderboardTypes.PvpGuildAp:
				_nameLbl.text = entry.ownerId;
				isSelf = (PlayerInfoManager.Singleton.LocalPlayerInfo._guildName == entry.ownerId);
				break;
		}
		// At most one of the three icon groups is active: AP for the PvP AP types, VP for the VP
		// and tournament types, GS for the gear score types; other types hide all three.
		bool isTournamentValue = false;
		if (lbType == LeaderboardTypes.PvpPlayerAp || lbType == LeaderboardTypes.PvpGuildAp ||
			lbType == LeaderboardTypes.PvpPlayerTournamentAp || lbType == LeaderboardTypes.PvpGuildTournamentAp)
			isTournamentValue = true;
		foreach (GameObject go in _apIcons)
			go.SetActive(isTournamentValue);
		bool isVPValue = false;
		if (lbType == LeaderboardTypes.PlayerVP || lbType == LeaderboardTypes.GuildVP ||
			lbType == LeaderboardTypes.PlayerTournament || lbType == LeaderboardTypes.GuildTournament)
			isVPValue = true;
		foreach (GameObject go in _vpIcons)
			go.SetActive(isVPValue);
		bool isGSValue = false;
		if (lbType == LeaderboardTypes.PlayerGS || lbType == LeaderboardTypes.GuildGS)
			isGSValue = true;
		foreach (GameObject go in _gsIcons)
			go.SetActive(isGSValue);
		// Hides the background on even ranks, so consecutive rows alternate.
		if (rankNo % 2 == 0)
			_background.SetActive(false);
		if (isSelf) 
		{	
			Type type = typeof(UILeaderBoardItem);
			// Reflection collects every public UILabel field, so a label field added later is
			// tinted as well without changing this loop; unassigned labels are skipped.
			FieldInfo[] fls = type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
			foreach(FieldInfo fi in fls)
				if (fi.FieldType.Equals(typeof(UILabel)))
				{
					UILabel label = (UILabel)fi.GetValue(this);
					if (label != null)
						label.color = _selectedItemColor;
				}
		}
	}
}
