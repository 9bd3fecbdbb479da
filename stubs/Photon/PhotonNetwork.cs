// Stand-in for the Photon networking client (PUN): no server and one local peer. Connecting opens the
// offline peer, rooms are made on it, view ids are handed out here, and each frame a view that is this
// peer's own writes its observed script into a PhotonStream that the other views with its id read back.
// A room that keeps slots for expected users (matchmaking) fills with their peers, one a frame, as
// other devices that join it would.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class Room
{
	public string name;
	public int maxPlayers;
	public int playerCount;
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	// The users it keeps slots for who have not joined yet.
	internal readonly Queue<string> expectedUsers = new Queue<string>();

	/// <summary>Keeps slots for the users (matchmaking); their peers join from the next frame on.</summary>
	public void SetExpectedUsers(string[] users)
	{
		expectedUsers.Clear();
		foreach (string user in users) expectedUsers.Enqueue(user);
	}
}

/// <summary>A peer in the room: this device's player, or another device's that joined.</summary>
public class PhotonPlayer
{
	public readonly int ID;
	public readonly bool isLocal;
	public readonly string userId;
	public PhotonPlayer(int id, bool isLocal, string userId) { ID = id; this.isLocal = isLocal; this.userId = userId; }
}

/// <summary>The object the connection lives on (PUN's "PhotonMono"): each frame lets waiting peers in.</summary>
public class PhotonHandler : MonoBehaviour
{
	void Update() { PhotonNetwork.Dispatch(); }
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
	private static PhotonHandler _handler;

	// The connection ends with its object, as when the game starts afresh.
	public static bool connected { get { return _connected && _handler; } }
	public static Room room { get { return connected ? _room : null; } }

	/// <summary>The peers in the room, this one first; just this one outside a room.</summary>
	public static PhotonPlayer[] playerList
	{
		get { return room != null ? room.players.ToArray() : new[] { new PhotonPlayer(1, true, null) }; }
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (!_handler)
		{
			_room = null;
			_handler = new GameObject("PhotonMono").AddComponent<PhotonHandler>();
			Object.DontDestroyOnLoad(_handler.gameObject);
		}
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
		if (!connected || _room != null) return false;
		_room = new Room { name = roomName, maxPlayers = maxPlayers, playerCount = 1 };
		_room.players.Add(new PhotonPlayer(1, true, null));
		return true;
	}

	// One expected peer a frame joins the room while it has a free slot.
	internal static void Dispatch()
	{
		if (room == null || _room.expectedUsers.Count == 0 || _room.playerCount >= _room.maxPlayers) return;
		_room.players.Add(new PhotonPlayer(_room.players.Count + 1, false, _room.expectedUsers.Dequeue()));
		_room.playerCount = _room.players.Count;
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
