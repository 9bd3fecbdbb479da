/*
 * Each frame shows the unread count and, only when the mailbox is marked changed, destroys the
 * grid's items and builds one per mail in the list's order. Opening asks the server for the inbox
 * status, and back leaves for the town.
 */
using UnityEngine;

/// <summary>
/// The mailbox screen: asks the server for the mail when it opens and lists one UIMailItem a mail,
/// unread first, newest first, again whenever the mailbox changes.
/// </summary>
public class UIMailbox : MonoBehaviour
{
	public UIGrid _grid;
	public UIMailItem _mailItemPrefab;
	public UILabel _unreadCount;

	void OnEnable()
	{
		GluonManager.Instance.Mailbox.RequestGetInboxStatus();
	}

	void Update()
	{
		Mailbox mailbox = GluonManager.Instance.Mailbox;
		_unreadCount.text = mailbox.NewMailCount.ToString();
		if (!mailbox.Changed)
		{
			return;
		}
		// The flag is cleared first so each change rebuilds once rather than every frame.
		mailbox.Changed = false;
		foreach (Transform child in _grid.transform)
		{
			NGUITools.Destroy(child.gameObject);
		}
		for (int i = 0; i < mailbox.mailList.Count; i++)
		{
			MultiUseMailMessage mail = mailbox.mailList[i];
			UIMailItem item = NGUITools.AddChild(_grid.gameObject, _mailItemPrefab.gameObject).GetComponent<UIMailItem>();
			// Zero-padded index: the eighth mail becomes "Mail07".
			item.name = "Mail" + i.ToString("00");
			item.Mail = mail;
			item.Subject = mail.subject;
			// Mail with no sender info or an empty nickname shows the system sender's name.
			item.Author = mail.fromPlayerInfo == null || string.IsNullOrEmpty(mail.fromPlayerInfo.nickName) ? Localization.instance.Get("IDS_MAIL_SYSTEM") : mail.fromPlayerInfo.nickName;
			item.Date = string.Format(Localization.instance.Get("IDS_MAIL_DATE"), mail.createDate.Year, mail.createDate.Month, mail.createDate.Day);
			item.TitleIcon = mail.messageType == MultiUseMailMessage.MessageType.FRIEND_INVITE ? "mail_invitefriend" : "mail_common";
			item.CanDelete = true;
		}
		_grid.Reposition();
	}

	void OnClickBack()
	{
		UIManager.Instance.CloseUI("Mailbox");
		UIManager.Instance.OpenUI("TownHome");
	}
}
