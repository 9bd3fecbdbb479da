using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Plugins.AAds;
using zenmetor.Telbeto;

/// <summary>
/// A unity object component in charge of initializing all android plugins (android plugins).
/// </summary>
public class AndroidPluginsManager : MonoBehaviour 
{
	private static AndroidPluginsManager _instance;

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>
	/// The instance - singleton.
	/// </value>
	public static AndroidPluginsManager Instance
	{
		get
		{
			// _instance is assigned only here. The object is kept across scene loads.
			if (_instance == null)
			{
				GameObject singletonObject = new GameObject("AndroidPluginsManager", typeof(AndroidPluginsManager));
				DontDestroyOnLoad(singletonObject);
				_instance = singletonObject.GetComponent<AndroidPluginsManager>();
			}
			return _instance;
		}
	}
	
	private static string AAdsName = string.Empty;
	private static int _AAdsamount = 1;

	// Indicates if a bonus (like from ad videos, etc) is waiting for the user to get logged (it will lead to Claim Bonus)
	private static bool _bonusPending;
	
	/// <summary>
	/// The backing field holds the amount plus one, so its initial value of 1 reads as 0. For
	/// example, setting AAdsAmount to 50 stores 51, and reading it gives 50 again.
	/// </summary>
	public static int AAdsAmount
	{
		get
		{
			return _AAdsamount - 1;
		}
		set
		{
			_AAdsamount = value + 1;
		}
	}

	// Makes sure there's no double initization
	private bool _androidPluginInitialized;

	/// <summary>
	/// Gets a value indicating whether this <see cref="AndroidPluginsManager"/> is initialized.
	/// </summary>
	/// <value>
	/// <c>true</c> if initialized; otherwise, <c>false</c>.
	/// </value>
	public bool Initialized
	{
		get
		{
			return _androidPluginInitialized;
		}
	}
	
	void Awake()
	{	
	}
	
	/// <summary>
	/// Initialize with a condition to avoid double initializing.
	/// </summary>
	public void Initialize()
	{
		if (!_androidPluginInitialized)
		{
			bool notificationEnabled = false;
			// On first launch a missing preference counts as "true". On later launches a missing
			// key yields an empty string, which leaves notifications off.
			if (AJavaTools.Util.IsFirstLaunch())
			{
				if (PlayerPrefs.GetString("AndroidNotifications", "true") == "true")
				{
					notificationEnabled = true;
				} 
			} else if (PlayerPrefs.GetString("AndroidNotifications") == "true") {
				notificationEnabled = true;
			} else {
				notificationEnabled = false;
			}
			
			ANotificationManager.Init();
			ANotificationManager.SetEnabled(notificationEnabled);

			// Analytics
			Debug.Log("NKM-Initialize FLURRY Start Session");
			AStats.Flurry.StartSession();
			AJavaTools.Util.LogEventOBB();
			AJavaTools.Util.LogEventDataRestored();
			Debug.Log("NKM-Initialize Kontagent Start Session");
			AStats.Kontagent.StartSession();

			// Tapjoy
			AAds.Tapjoy.Init(this.name, null);
			
			// SponsorPay
			Zenmetor.Plugins.AAds.SponsorPay.Init();
			Zenmetor.Plugins.AAds.SponsorPay.RewardsReceived += OnSponsorPayRewardsReceived;

			// PlayHaven
			AAds.PlayHaven.Init(this.name);
			
			// ChartBoost
			AAds.ChartBoost.Init();

			// Videos
			Zenmetor.Plugins.AAds.VideoAds.Init();
			Zenmetor.Plugins.AAds.VideoAds.VideoAdsAwarded += HandleVideoAdsAward;

			// Gifting
			Zenmetor.Plugins.AAds.Gifting.Init();
			Zenmetor.Plugins.AAds.Gifting.RewardsReceived += OnGiftingRewardsReceived;

			// First launch of current build, turn it on (after initizalized ANotificationManager)
			if (AJavaTools.Util.GetRunCountThisVersion() == 0) {
				ANotificationManager.SetEnabled( true );
				PlayerPrefs.SetString("AndroidNotifications", "true");
				PlayerPrefs.Save();
			}
			
			// Query on new rewards on app launch
			AAds.Tapjoy.GetPoints();
			
			// The flag is set only after every step. A second call would subscribe the reward
			// handlers again, so each award would be counted twice.
			_androidPluginInitialized = true;
		}
	}
	
	/// <summary>
	/// Android notification event, for any timeout case, Yes, No or Maybe Later.
	/// </summary>
	/// <param name='info'>
	/// Info.
	/// </param>
	void onNotificationAlert(string info)
	{
		Debug.Log ("Unity: customCallback: " + info);
		
		// Convert.ToInt32 throws on non-numeric text. The codes are -1 to enable, -2 to disable
		// and -3 to leave the preference as it is. Any other value is ignored.
		int result = System.Convert.ToInt32(info);
		if (result == -1)
		{
			Debug.Log("Positive!");
			ANotificationManager.SetEnabled(true);
			PlayerPrefs.SetString("AndroidNotifications", "true");
			PlayerPrefs.Save();
		} 
		else if (result == -2) 
		{
			Debug.Log("Negative!");
			ANotificationManager.SetEnabled(false);
			PlayerPrefs.SetString("AndroidNotifications", "false");
			PlayerPrefs.Save();
		 } 
		else if (result == -3) 
		{
			Debug.Log("Neutral!");
		}	
	}
	
	/// <summary>
	/// When manager is destroyed any on pause stats should be stopped.
	/// </summary>
	void OnDestroy()
	{
		ANotificationManager.ClearScheduledNotifications();

		// Analytics
		Debug.Log("NKM-OnDestoy FLURRY End Session");
		AStats.Flurry.EndSession();
		Debug.Log("NKM-OnDestoy Kontagent End Session");
		AStats.Kontagent.EndSession();
	}
	
	/// <summary>
	/// Any pause status change for application.
	/// </summary>
	/// <param name='pauseStatus'>
	/// Pause status.
	/// </param>
	public void OnApplicationPause( bool pauseStatus )
	{
		if ( pauseStatus )	// Pause
		{
			// Analytics
			Debug.Log("NKM-Pause FLURRY End Session");
			AStats.Flurry.EndSession();
			Debug.Log("NKM-Pause Kontagent End Session");
			AStats.Kontagent.EndSession();

			// Old notifications are cleared before the reminders are scheduled, so the fresh ones
			// are not wiped.
			ANotificationManager.ClearActiveNotifications();
			ANotificationManager.ClearScheduledNotifications();

			// The events' reminders, scheduled anew each time the game leaves
			StarterDailyBonusManager.Instance.AddLocalPushNotication();
			TieredSpenderHcManager.Instance.AddLocalPushNotication();
			RaidBossEventManager.Instance.AddLocalPushNotication();
		}
		else
		{

			// Analytics
			Debug.Log("NKM-Pause FLURRY Start Session");
			AStats.Flurry.StartSession();
			Debug.Log("NKM-Pause Kontagent Start Session");
			AStats.Kontagent.StartSession();
			
			// Reminders scheduled on pause are dropped on return, so they do not fire while the
			// game is open.
			ANotificationManager.ClearScheduledNotifications();

			// Query on new rewards on app returning from pause
			AAds.Tapjoy.GetPoints();
			Zenmetor.Plugins.AAds.SponsorPay.QueryRewards();
		}
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		if (!firstFrame)
		{
			firstFrame = true;
			Zenmetor.Plugins.AStats.AdX.Init();
		}

		// The flag is cleared before claiming, so a pending bonus is sent once per pending state.
		if (_bonusPending && Gluon.Instance.IsAuthenticated())
		{
			_bonusPending = false;
			ClaimBonus();
		}
	}
	
	void OnApplicationQuit()
	{
		// Quitting takes the pause path, so sessions end and reminders are scheduled.
		OnApplicationPause( true );
	}

	private static Dictionary<string, int> xx = null;
	private static Dictionary<string, int> xz = null;
	private bool firstFrame;

	private void onWebViewEvent(string info)
	{
		Debug.Log ("Unity: onWebViewEvent: " + info);

		StartCoroutine(CoQuit());
	}

	/// <summary>
	/// Coroutine to quit the app after a short delay.
	/// </summary>
	/// <returns>
	/// The quit.
	/// </returns>
	IEnumerator CoQuit()
	{
		Debug.LogError ("NKM--QUIT!");
		yield return new WaitForSeconds(0.5f);
		Application.Quit();
	}
	
	// Video Ads
	void HandleVideoAdsAward (object sender, VideoAdsAwardEventArgs e)
	{
		// The total is rebuilt from this event's rewards. A network other than those listed leaves
		// AAdsName at its previous value.
		AAdsAmount = 0;

		foreach(VideoAdsReward reward in e.Rewards) 
		{
			string info = string.Format("Video ad: network='{0}', currency='{1}'", reward.Network, reward.Currency);
			string key = "CREDIT_IN_GAME_AWARD";

			switch (reward.Network)
			{
				case "adcolony":
					key = "CREDIT_AD_COLONY_AWARD";
					AAdsName = "claim_ad_colony";
					break;
					
				case "flurry":
					key = "CREDIT_FLURRY_AWARD";
					AAdsName = "claim_flurry";
					break;
					
				default:
					break;
			}

			AAdsAmount += reward.Amount;
		}

		Debug.Log("NKM--Video Ad Awards = " + AAdsAmount);

		if (Gluon.Instance.IsAuthenticated())
		{
			Debug.Log("NKM--Video USer not logged in" );

			ClaimBonus();
		}
		else
		{
			Debug.Log("NKM--Video User not logged in" );
			_bonusPending = true;
		}
	}
	
	/// <summary>
	/// Registers the server claim bonus request with the connection manager.
	/// </summary>
	public static void ClaimBonus()
	{
		Debug.Log("ClaimBonus: Name, Amount = " + AAdsName + ", " + AAdsAmount);

		// If there is no connection manager, the claim is silently dropped, and the amount stays
		// for a later claim.
		if ( ConnectManager.Instance != null )
		{
			ConnectManager.Instance.RegisterHandler(ServerClaimBonus, true);
		}
	}

	/// <summary>
	/// Sends the server claim bonus request.
	/// </summary>
	private static void ServerClaimBonus()
	{
		// An empty name or a zero amount is acknowledged at once, so the request never reaches the
		// server.
		if ( AAdsAmount <= 0 || string.IsNullOrEmpty(AAdsName) )
		{
			// Nothing to claim: the request ends here, and its waiting box closes.
			ConnectManager.Instance.SendACK(ServerClaimBonus);
			return ;
		}

		// If user is not logged it won't process it if claim bonus
		if ( (!Gluon.Instance.IsAuthenticated()) && _bonusPending )
		{
			// Just wait for user logging...
			return ;
		}

		Debug.Log("NKM-- AADs Amount = " + AAdsAmount);
		
		string message = "{\"messageType\":\"tapjoy\", \"op_type\": \"" + AAdsName + "\", \"value\": \"" + Utils.DesEncrypt(AAdsAmount.ToString()) + "\"}";
		Debug.Log("payload = " + message);
	
		Utils.CustomGameServerMessage(message, GameManager.Instance.CGSID, OnClaimBonus);
	}

	/// <summary>
	/// Server claim bonus response.
	/// </summary>
	/// <param name='cgsmm'>
	/// Custom Game Server Message Message. This is the unity event for the CGS response.
	/// </param>
	private static void OnClaimBonus(CustomGameServerMessageMessage cgsmm)
	{
		// On success the amount is cleared after the popup. On failure it is cleared only when the
		// server returned a known error code.
		if (cgsmm.succeeded)
		{
			ConnectManager.Instance.SendACK(ServerClaimBonus, true, "0");
			
			Hashtable responseHT = (Hashtable) Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload.ToString());
			GameManager.Instance.ParseCommonReward(responseHT);
			
			Debug.Log("cgsmm.response.payload = " + cgsmm.response.payload.ToString());

			if ( cgsmm.response.payload.ToString().ToLower().Contains("tapjoy") || AAdsName.Equals("claim_tapjoy") )
			{
				showTapjoyPopUp(AAdsAmount);
				AAds.Tapjoy.ClearPoints();
			}
			AAdsAmount = 0;
		}
		else
		{
			// null string error indicates that request was not send (no internet)
			if (cgsmm.response.payload == null) 
			{
				ConnectManager.Instance.SendACK (ServerClaimBonus, false, "99999");
			} 
			else 
			{
				string error = Utils.GetCGSErrorCode(cgsmm.response.payload.ToString());
				if ( string.IsNullOrEmpty(error) )
				{
					ConnectManager.Instance.SendACK (ServerClaimBonus, false, "99999");
				}
				else
				{
					ConnectManager.Instance.SendACK (ServerClaimBonus, true, error);
					UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(error);
					AAdsAmount = 0;
				}
			}
		}
	}

	public static void showTapjoyPopUp(int reward)
	{
		// Zero or negative amounts show nothing. Exactly 1 uses the singular text.
		if (reward > 0)
		{
			if ( reward > 1 )
			{
				UIMessageBoxManager.Instance.ShowMessageBox
				(
					string.Format(Localization.instance.Get("IDS_TAPJOY_GET_GEMS"), reward),
					Localization.instance.Get("IDS_CONGRATULATION"),
					MB_TYPE.MB_OK, null, true
				);
			}
			else
			{
				UIMessageBoxManager.Instance.ShowMessageBox
				(
					string.Format(Localization.instance.Get("IDS_TAPJOY_GET_ONE_GEM"), reward),
					Localization.instance.Get("IDS_CONGRATULATION"),
					MB_TYPE.MB_OK, null, true
				);
			}
		}		
	}
	
	// Tapjoy	
	private void onTapjoyPointsReceived(string info)
	{
		// This throws on non-numeric text. The reported points only gate the claim, and the
		// claimed amount is always 50.
		int reward = System.Convert.ToInt32(info);
		
		Debug.Log ("Unity: onTapjoyPointsReceived: " + reward);
		
		if (reward > 0) 
		{
			AAdsName = "claim_tapjoy";	
			AAdsAmount = 50; 

			if (Gluon.Instance.IsAuthenticated())
			{
				Debug.Log("NKM--Video USer not logged in" );
				
				ClaimBonus();
			}
			else
			{
				Debug.Log("NKM--Video User not logged in" );
				_bonusPending = true;
			}

		}
	}
	
	// Play Haven
	private void onPlayHavenShouldMakePurchase(string info)
	{
		Debug.Log("Unity: onPlayHavenShouldMakePurchase: " + info);

		if (info.Equals("com.zenmetor.tapjoy"))
		{
			AAds.Tapjoy.Launch(false);
			AAds.PlayHaven.ReportResolution(info, 1, "buy");
		}
		else
		{
			// Every product id other than the Tapjoy one is sent as an in-app purchase,
			// lowercased.
			Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.RequestPurchase(info.ToLower(), Zenmetor.Plugins.AInAppPurchase.ItemType.ItemType_INAPP, null);
		}
	}
	
	// Play Haven
	private void onCustomTap(string info)
	{
		// info format: "productId|placement-id|x|y"
		string[] items = info.Split(new char[]{'|'});
		// Fewer than four fields throw IndexOutOfRangeException. float.Parse follows the current
		// culture.
		string productID = items[0];
		string placement = items[1];
		float x = float.Parse(items[2]);
		float y = float.Parse(items[3]);
		
		Debug.Log("Unity: onCustomTap [" + productID + "] " + placement + " at (" + x + "," + y + ")");
	}
	
	/// <summary>
	/// SponsorPay rewards handled. Only works if user gets logged in.
	/// </summary>
	/// <param name='sender'>
	/// Object that sends the event.
	/// </param>
	/// <param name='e'>
	/// Event arguments.
	/// </param>
	void OnSponsorPayRewardsReceived(object sender, RewardsReceivedEventArgs e)
	{
		// A failed event leaves any earlier amount untouched.
		if (!e.Successful)
		{
			return;
		}

		AAdsAmount = 0;

		foreach(IReward reward in e.Rewards)
		{
			Debug.Log("NKM--OnSponsorPayRewardsReceived = " + reward.Amount);
			AAdsName = "claim_sponsorpay";
			AAdsAmount += reward.Amount;

			// Each reward is confirmed after it has been added to the total.
			reward.Confirm();
		}

		if (Gluon.Instance.IsAuthenticated())
		{
			Debug.Log("NKM--Video USer not logged in" );
			
			ClaimBonus();
		}
		else
		{
			Debug.Log("NKM--Video User not logged in" );
			_bonusPending = true;
		}
	}
	
	void OnGiftingRewardsReceived(object sender, RewardsReceivedEventArgs e)
	{
		if (!e.Successful)
			return;
		
		// Unlike the other handlers, this adds to the existing amount. "hc" counts only on TStore
		// or Google builds, yet a claim is attempted for every reward, including "sc".
		foreach(IReward reward in e.Rewards)
		{
			int amount = reward.Amount;
			string rewardType = reward.Type != null ? reward.Type.ToLower() : null;
			switch(rewardType)
			{
			case "hc" :
				if(AJavaTools.Properties.IsBuildTStore())
				{
					Debug.Log("NKM--OnSponsorPayRewardsReceived = " + reward.Amount);
					AAdsName = "claim_sponsorpay";
					AAdsAmount += reward.Amount;
				}
				else if(AJavaTools.Properties.IsBuildGoogle())
				{
					Debug.Log("NKM--OnSponsorPayRewardsReceived = " + reward.Amount);
					AAdsName = "claim_tapjoy";
					AAdsAmount += reward.Amount;
				}
				break;
			case "sc" :
				break;
			default :
				break;
			}
			
			if (Gluon.Instance.IsAuthenticated())
			{
				Debug.Log("NKM--Video USer not logged in" );
				
				ClaimBonus();
			}
			else
			{
				Debug.Log("NKM--Video User not logged in" );
				_bonusPending = true;
			}
			reward.Confirm();
		}
	}
}
