using UnityEngine;
using System.Collections;
using zenmetor.Telbeto;

/// <summary>
/// Sends the custom game server requests whose outcome a CGSCallback hears: success with the reply,
/// a game error with its code, or no usable reply.
/// </summary>
public class GluonCGSManager : MonoBehaviour
{
	public enum CGSMessageOP
	{
		receive_gift,
		response_guild_invite,
	}

	public static GluonCGSManager Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	/// <summary>Claims the attachments of a mail.</summary>
	public void getMailAttachment(string mailId, CGSCallback callback)
	{
		Hashtable request = new Hashtable();
		request["mail_id"] = mailId;
		Send("mail", CGSMessageOP.receive_gift, request, callback);
	}

	public void Send(string messageType, CGSMessageOP op, Hashtable request, CGSCallback callback)
	{
		request["messageType"] = messageType;
		request["op_type"] = op.ToString();
		Utils.CustomGameServerMessage(Zenmetor.Utils.EW3Json.jsonEncode(request), GameManager.Instance.CGSID, delegate(CustomGameServerMessageMessage cgsmm)
		{
			if (cgsmm.succeeded)
			{
				callback.OnCGSSuccess(new CGSMessage(op.ToString(), Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload) as Hashtable));
				return;
			}
			string errorCode = Utils.GetCGSErrorCode(cgsmm.response.payload);
			if (string.IsNullOrEmpty(errorCode))
			{
				callback.OnCGSError(new CGSMessage(op.ToString(), null));
			}
			else
			{
				callback.OnCGSLogicError(op.ToString(), int.Parse(errorCode));
			}
		});
	}

	public void popupConnectError()
	{
		UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_NETWORK_ERROR"), Localization.instance.Get("IDS_MESSAGE_TITLE_GLOBAL"), MB_TYPE.MB_OK);
	}
}
