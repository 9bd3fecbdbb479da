// Stand-in for the Photon networking client (PUN): no server and one local peer. Connecting opens the
// offline peer, rooms are made on it, view ids are handed out here, and each frame a view that is this
// peer's own writes its observed script into a PhotonStream that the other views with its id read back.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class Room
{
	public string name;
	public int maxPlayers;
	public int playerCount;
}

public class PhotonMessageInfo
{
	public readonly double timestamp;
	public readonly PhotonView photonView;
	public PhotonMessageInfo(PhotonView view) { photonView = view; timestamp = Time.time; }
}

public static class PhotonNetwork
{
	private static bool _connected;
	private static Room _room;

	public static bool connected { get { return _connected; } }
	public static Room room { get { return _room; } }

	public static bool ConnectUsingSettings(string gameVersion)
	{
		_connected = true;
		return true;
	}

	public static void Disconnect()
	{
		_room = null;
		_connected = false;
	}

	/// <summary>Opens a room on the local peer, with this peer as its one player.</summary>
	public static bool CreateRoom(string roomName, int maxPlayers)
	{
		if (!_connected || _room != null) return false;
		_room = new Room { name = roomName, maxPlayers = maxPlayers, playerCount = 1 };
		return true;
	}

	public static bool LeaveRoom()
	{
		if (_room == null) return false;
		_room = null;
		return true;
	}
}

/// <summary>The values of one view's update, written and read in the same order.</summary>
public class PhotonStream
{
	private readonly List<object> _data;
	private int _read;

	public PhotonStream(bool write, List<object> data)
	{
		isWriting = write;
		_data = data ?? new List<object>();
	}

	public bool isWriting { get; private set; }
	public bool isReading { get { return !isWriting; } }
	public int Count { get { return _data.Count; } }

	public void Serialize(ref int value)
	{
		if (isWriting) _data.Add(value);
		else value = (int)_data[_read++];
	}

	internal List<object> Data { get { return _data; } }
}

public class PhotonView : MonoBehaviour
{
	private static readonly List<PhotonView> _views = new List<PhotonView>();

	public int viewID;
	public bool isMine = true;
	public Component observed;

	void OnEnable() { _views.Add(this); }
	void OnDisable() { _views.Remove(this); }

	// Sends this peer's state of the observed script to every other view with the same id.
	void LateUpdate()
	{
		if (!isMine || observed == null) return;
		var stream = new PhotonStream(true, null);
		Serialize(observed, stream, this);
		foreach (PhotonView other in _views.ToArray())
		{
			if (other == this || other.viewID != viewID || other.isMine || other.observed == null) continue;
			Serialize(other.observed, new PhotonStream(false, stream.Data), other);
		}
	}

	private static void Serialize(Component target, PhotonStream stream, PhotonView view)
	{
		MethodInfo m = target.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (m != null) m.Invoke(target, new object[] { stream, new PhotonMessageInfo(view) });
	}
}
