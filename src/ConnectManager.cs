using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs the server requests: a registered request is sent at once and stays pending until its reply
/// handler acknowledges it. An acknowledgement that the reply was not handled (no reply, "99999")
/// sends the request again, up to MAX_RETRIES times. A blocking request shows the waiting box while
/// it is pending.
/// </summary>
public class ConnectManager : MonoBehaviour
{
	public delegate void sourceAPIDelegate();

	public const int MAX_RETRIES = 3;

	private class Request
	{
		public sourceAPIDelegate send;
		public bool block;
		public int retries;
		public GameObject waitingBox;
	}

	public static ConnectManager Instance { get; private set; }

	private readonly List<Request> _pending = new List<Request>();

	void Awake()
	{
		Instance = this;
	}

	private Request Find(sourceAPIDelegate send)
	{
		return _pending.Find(r => r.send.Equals(send));
	}

	/// <summary>Sends the request unless the same one is already waiting for its reply.</summary>
	public void RegisterHandler(sourceAPIDelegate send, bool block = false)
	{
		if (Find(send) != null)
		{
			return;
		}
		var request = new Request { send = send, block = block };
		_pending.Add(request);
		if (block)
		{
			request.waitingBox = UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_CONNECTING"), string.Empty, MB_TYPE.MB_WAITING);
		}
		send();
	}

	/// <summary>
	/// The reply handler's word on a request: handled (success, or an error the handler has shown),
	/// or not handled, which sends it again.
	/// </summary>
	public void SendACK(sourceAPIDelegate send, bool handled = true, string errorCode = "", string errorType = "", string description = "")
	{
		Request request = Find(send);
		if (request == null)
		{
			return;
		}
		if (!handled && request.retries < MAX_RETRIES)
		{
			request.retries++;
			Debug.LogWarning("request failed (" + errorCode + " " + errorType + " " + description + "), sending again");
			request.send();
			return;
		}
		_pending.Remove(request);
		if (request.waitingBox != null)
		{
			UIMessageBoxManager.Instance.CloseMessageBox(request.waitingBox);
		}
		if (!handled)
		{
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_NETWORK_ERROR"), string.Empty, MB_TYPE.MB_OK);
		}
	}
}
