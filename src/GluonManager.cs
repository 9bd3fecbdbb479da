using UnityEngine;
using System;
using zenmetor.Telbeto;

/// <summary>
/// The game's connection to its server: signs the player in at the start and pumps the SDK every
/// frame, so that replies and notifications arrive.
/// </summary>
public class GluonManager : MonoBehaviour
{
	public const string GAME_ID = "com.zenmetor.ios.app_store.ew3";

	/// <summary>The server environment, from the GAME_ENDPOINT setting (PROD when unset).</summary>
	public static Endpoint CurEndPoint
	{
		get
		{
			string name = Environment.GetEnvironmentVariable("GAME_ENDPOINT");
			return string.IsNullOrEmpty(name) ? Endpoint.PROD : (Endpoint)Enum.Parse(typeof(Endpoint), name);
		}
	}

	public static GluonManager Instance { get; private set; }

	private bool _signingIn;

	/// <summary>The player's mail box and friends on the server.</summary>
	public Mailbox Mailbox { get; private set; }
	public FriendManager Friends { get; private set; }

	/// <summary>The server's clock; the server runs on this machine.</summary>
	public DateTime serverTime
	{
		get { return DateTime.Now; }
	}

	void Awake()
	{
		Instance = this;
		Mailbox = new Mailbox();
		Friends = new FriendManager();
	}

	void Start()
	{
		CheckLogin();
	}

	void Update()
	{
		Gluon.Instance.Think();
	}

	/// <summary>Signs in, unless signed in already or on the way.</summary>
	public void CheckLogin()
	{
		if (_signingIn || Gluon.Instance.IsAuthenticated())
		{
			return;
		}
		_signingIn = true;
		Gluon.Instance.InitGluon(GAME_ID, new BasicFacebook(), null, OnDisconnected, null, CurEndPoint);
		Gluon.Instance.AuthenticatePlayer(OnAuthenticated, 60f);
	}

	private void OnAuthenticated(bool success)
	{
		_signingIn = false;
		Debug.Log("sign-in: " + success);
	}

	private void OnDisconnected(DisconnectReason reason)
	{
		Debug.LogWarning("disconnected: " + reason);
	}
}
