/*
 * Covers the mailbox, friend list, invite codes and gift packs against GameServer, whose helpers
 * create other players, send mail and run ops under their ids. Each test sets up the server first,
 * then drives the UI with scripted commands and checks both the screen dump and the server's
 * lists. A change that updates only the client, or only the server, therefore fails. Refusals come
 * either from server state that contradicts the request or from RegisterOp replacing an op's
 * answer for the rest of the test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using zenmetor.Telbeto;
using zenmetor.Telbeto.Server;

namespace Game.Tests
{
	public class MailboxTests
	{
		/// <summary>
		/// Reads the running game's player id, so it is only valid inside a TestGame.
		/// </summary>
		private static string Me { get { return Gluon.Instance.playerInfo.playerId; } }

		[Fact]
		public void MailIsListedReadClaimedAndDeleted()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				string bob = GameServer.CreatePlayer("Bob");
				GameServer.SendMail(bob, Me, "Hello", "How are you?", new List<string>());
				// A null sender and the SystemGift tag make a system mail whose body is JSON. The
				// list shows the mail's own subject, Gift, while the read view shows the body's
				// content and its two attachments.
				GameServer.SendMail(null, Me, "Gift", "{\"subject\":\"Welcome\",\"from\":\"System\",\"content\":\"A gift\",\"attachments\":[{\"prop_id\":\"money\",\"count\":300},{\"prop_id\":\"item_potion_01\",\"count\":2}]}", new List<string> { "SystemGift" });
				string shown = game.Run("open Mailbox", "wait 0.1", "show");
				Assert.Contains("Mailbox/_unreadCount: 2", shown);
				Assert.Contains("Mailbox/_grid/Mail00/_subject: Gift", shown);
				Assert.Contains("Mailbox/_grid/Mail01/_author: Bob", shown);
				Assert.Contains("Mail01/_unRead (blank)", shown);

				// The gift, sent second, is listed as Mail00, above Bob's mail.
				shown = game.Run("send Mailbox/_grid/Mail00 OnClick", "show");
				Assert.Contains("ReadMail_Friend/_content: A gift", shown);
				Assert.Contains("ReadMail_Friend/_attachment/_attachItems0/_count: x300", shown);
				int sc = PlayerInfoManager.Singleton.AccountProfile.SoftCurrency;
				// Claiming adds the 300 sc and the two potions, then closes the read view.
				game.Run("send ReadMail_Friend/_systemButtons/_giftClaimBtn OnClick", "wait 0.1");
				Assert.Equal(sc + 300, PlayerInfoManager.Singleton.AccountProfile.SoftCurrency);
				Assert.Equal(2, PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._playerInventory.GetItemCount("item_potion_01"));
				Assert.False(UIManager.Instance.IsUIOpened("ReadMail_Friend"));

				// With the claimed gift gone, Mail00 is now Bob's mail, and reading it brings the
				// unread count to 0.
				shown = game.Run("send Mailbox/_grid/Mail00 OnClick", "send ReadMail_Friend/Back OnClick", "show");
				Assert.Contains("Mailbox/_unreadCount: 0", shown);
				Assert.DoesNotContain("Mail01", shown);
				// Ticking DontWarnAgain before OK deletes the mail on both client and server. It
				// also keeps the dialog from opening on later deletes, as the next delete shows.
				game.Run("send Mailbox/_grid/Mail00/_deleteButton OnClick", "send DeleteMail/DontWarnAgain OnClick", "send DeleteMail/OK OnClick", "wait 0.1");
				Assert.Empty(GluonManager.Instance.Mailbox.mailList);
				Assert.Empty(GameServer.GetMail(Me, 0, 20, false, null));

				GameServer.SendMail(bob, Me, "Again", "hi", new List<string>());
				shown = game.Run("wait 0.1", "show");
				Assert.Contains("Mailbox/_grid/Mail00/_subject: Again", shown);
				game.Run("send Mailbox/_grid/Mail00 OnClick", "send ReadMail_Friend/Back OnClick", "send Mailbox/_grid/Mail00/_deleteButton OnClick", "wait 0.1");
				Assert.False(UIManager.Instance.IsUIOpened("DeleteMail"));
				Assert.Empty(GluonManager.Instance.Mailbox.mailList);
			}
		}

		[Fact]
		public void AFriendRequestInAMailIsAcceptedOrRefused()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				GameServer.SetNickname(Me, "Me");
				string ann = GameServer.CreatePlayer("Ann");
				// Ann's request arrives as a mail; Accept makes the friendship on the server and
				// removes the mail.
				GameServer.RunOp(ann, "{\"messageType\":\"friend\",\"op_type\":\"SendFriendRequest\",\"nickname\":\"Me\"}");
				string shown = game.Run("open Mailbox", "wait 0.1", "send Mailbox/_grid/Mail00 OnClick", "show");
				Assert.Contains("ReadMail_Friend/_sender: Ann", shown);
				Assert.Contains("[ReadMail_Friend/_friendButtons/Accept]", shown);
				game.Run("send ReadMail_Friend/_friendButtons/Accept OnClick", "wait 0.1");
				Assert.Equal(new[] { ann }, GameServer.GetFriends(Me));
				Assert.Empty(GluonManager.Instance.Mailbox.mailList);

				string cal = GameServer.CreatePlayer("Cal");
				GameServer.RunOp(cal, "{\"messageType\":\"friend\",\"op_type\":\"SendFriendRequest\",\"nickname\":\"Me\"}");
				// Cal is made a friend on the server before the accept, so the server refuses the
				// accept and its error string is shown.
				GameServer.AddFriends(Me, cal);
				shown = game.Run("wait 0.1", "send Mailbox/_grid/Mail00 OnClick", "send ReadMail_Friend/_friendButtons/Accept OnClick", "wait 0.1", "show");
				Assert.Contains("IDS_CGS_ERROR_204", shown);
			}
		}

		[Fact]
		public void AGuildInviteInAMailIsAcceptedAndTheGuildOpensWithItsMembers()
		{
			using (var game = new TestGame())
			{
				string ann = GameServer.CreatePlayer("Ann");
				GameServer.CreateGroup("Knights", "clan", ann);
				// Knights' invite is sent before the Dragons' one, so the invite from the deleted
				// guild is the one listed as Mail00.
				GameServer.SendGuildInvite(ann, Me, "Knights");
				// An invite from a guild that is gone: the server refuses, and the invite can still be declined.
				string cal = GameServer.CreatePlayer("Cal");
				GameServer.CreateGroup("Dragons", "clan", cal);
				GameServer.SendGuildInvite(cal, Me, "Dragons");
				GameServer.DeleteGroup("Dragons");
				string shown = game.Run("send TownHome/_offsetTransform/Button(Mail) OnClick", "wait 0.1", "send Mailbox/_grid/Mail00 OnClick",
					"send ReadMail_Friend/_guildButtons/_guildYes OnClick", "wait 0.2", "show");
				Assert.Contains("IDS_CGS_ERROR_502", shown);
				game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "send ReadMail_Friend/_guildButtons/_guildNo OnClick", "wait 0.2");
				// Declining the refused invite still removes it, which leaves only the Knights
				// mail.
				Assert.Single(GluonManager.Instance.Mailbox.mailList);

				shown = game.Run("send Mailbox/_grid/Mail00 OnClick", "show");
				Assert.Contains("ReadMail_Friend/_content: You are invited to join Knights.", shown);
				// After the accept's box is closed, the server files me in the Knights' clan
				// group, and the guild screen lists Ann as its first member.
				game.Run("send ReadMail_Friend/_guildButtons/_guildYes OnClick", "wait 0.2", "send UIMessageBoxManager/MessageBox/OK OnClick");
				Assert.Equal("Knights", GameServer.GroupOf(Me, "clan"));
				shown = game.Run("send Mailbox/Back OnClick", "send TownHome/_offsetTransform/Button(Guild) OnClick", "wait 0.2", "show");
				Assert.Contains("Guild/_memberPanel/_grid/000/_nameLabel: Ann", shown);
			}
		}
	}

	public class FriendsTests
	{
		private static string Me { get { return Gluon.Instance.playerInfo.playerId; } }

		[Fact]
		public void FriendsAreListedRequestedAndInviteCodesUsed()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				string ann = GameServer.CreatePlayer("Ann"), ben = GameServer.CreatePlayer("Ben");
				// The profile holds one level-and-gs entry per class, and both the friend cell and
				// the friend's CurrentLevel read 12 from the first entry.
				GameServer.SetAttribute(ann, "playerProfile", "[{\"level\":12,\"gs\":1500},{\"level\":3,\"gs\":200},{\"level\":1,\"gs\":0}]");
				GameServer.SetAttribute(ann, "guildName", "Knights");
				GameServer.AddFriends(Me, ann);
				string shown = game.Run("open SocialFriend", "wait 0.2", "show");
				Assert.Contains("SocialFriend/_grid/Ann/labelNickname: Ann", shown);
				Assert.Contains("SocialFriend/_grid/Ann/labelGuildName: <Knights>", shown);
				Assert.Contains("friendCellInfos2/labelLevel: 12", shown);
				Assert.Equal(12, GluonManager.Instance.Friends.GetFriend(ann)._ewPlayerInfo.CurrentLevel);

				// AddFriend only sends a request. Ben's accept runs as an op under Ben's id, and
				// OnEnable re-fetches the list so it holds both names.
				shown = game.Run("send SocialFriend AddFriend Ben", "wait 0.1", "show");
				Assert.Contains("Friend request sent to Ben.", shown);
				GameServer.RunOp(ben, "{\"messageType\":\"friend\",\"op_type\":\"AcceptAndAddFriendRequest\",\"playerid\":\"" + Me + "\"}");
				game.Run("send SocialFriend OnEnable", "wait 0.2");
				Assert.Equal(new[] { "Ann", "Ben" }, GluonManager.Instance.Friends._friendList.Select(f => f.Nickname).OrderBy(n => n));
				shown = game.Run("send SocialFriend AddFriend Nobody", "wait 0.1", "show");
				// An unknown nickname is refused with an error string, and the same dump also
				// carries my invite code.
				Assert.Contains("IDS_CGS_ERROR_201", shown);

				string code = GluonManager.Instance.Friends._inviteCodeInfo.Code;
				Assert.Contains("SocialFriend/_inviteCode: " + code, shown);
				// The invite rewards are steps of 5, 3 and 1 uses, and Ann entering my code counts
				// 1 of the 5.
				Assert.Equal(new[] { 5, 3, 1 }, GluonManager.Instance.Friends._inviteCodeRewardList.Select(r => r.Times));
				GameServer.RunOp(ann, "{\"messageType\":\"invite\",\"op_type\":\"enter_invite_code\",\"code\":\"" + code + "\"}");
				shown = game.Run("send SocialFriend OnEnable", "wait 0.2", "show");
				Assert.Contains("SocialFriend/_inviteTimes: 1/5", shown);
				Assert.Contains("item 03/_icon_complete (sprite", shown);
				Assert.Contains("item 02/_icon_current (sprite", shown);

				// Ann's own code comes from the JSON answer of the get_invite_code op, decoded to
				// a Hashtable.
				string annCode = (string)((System.Collections.Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(GameServer.RunOp(ann, "{\"messageType\":\"invite\",\"op_type\":\"get_invite_code\"}")))["code"];
				shown = game.Run("send SocialFriend EnterInviteCode WRONG1", "wait 0.1", "show");
				Assert.Contains("IDS_CGS_ERROR_211", shown);
				shown = game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "send SocialFriend EnterInviteCode " + annCode, "wait 0.1", "show");
				Assert.Contains("IDS_ENTER_CODE_SUCCEED", shown);

				// The server answers that the code was not taken.
				GameServer.RegisterOp("invite", "enter_invite_code", r => new System.Collections.Hashtable { { "success", 0 }, { "pid", ann } });
				shown = game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "send SocialFriend EnterInviteCode " + annCode, "wait 0.1", "show");
				Assert.Contains("Title: IDS_MESSAGE_TITLE_GLOBAL\n  UIMessageBoxManager/MessageBox/Text: IDS_ENTER_CODE_FAILED", shown);
			}
		}
	}

	public class GiftTests
	{
		[Fact]
		public void GiftPacksAreListedAndBoughtWithHardCurrency()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				// The fresh 5 hc plus 60 makes 65. The 50 starter pack leaves 15 and adds three
				// potions, and the 120 warrior pack is then refused with the balance kept.
				GameServer.AddCurrency(Gluon.Instance.playerInfo.playerId, "hc", 60);
				string shown = game.Run("open UIGift", "show");
				Assert.Contains("UIGift/_grid/gift_starter/_price: 50", shown);
				Assert.Contains("UIGift/_grid/gift_warrior/_price: 120", shown);

				game.Run("send UIGift/_grid/gift_starter OnBuy", "send UIMessageBoxManager/MessageBox/OK OnClick", "wait 0.1");
				Assert.Equal(15, PlayerInfoManager.Singleton.AccountProfile.HardCurrency);
				Assert.Equal(3, PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._playerInventory.GetItemCount("item_potion_01"));

				shown = game.Run("send UIGift/_grid/gift_warrior OnBuy", "send UIMessageBoxManager/MessageBox/OK OnClick", "wait 0.1", "show");
				Assert.Contains("IDS_CGS_ERROR_148", shown);
				Assert.Equal(15, PlayerInfoManager.Singleton.AccountProfile.HardCurrency);
			}
		}
	}
}
