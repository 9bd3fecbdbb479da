/*
 * Initializes the Gluon singleton once, pumps it with Think every frame, starts AuthenticatePlayer
 * periodically, then tallies successes and failures in the callback.
 */
using UnityEngine;
using zenmetor.Telbeto;

public class TestAuthenticate : MonoBehaviour
{
	private int _success;
	private int _fail;
	private float _tick;

	void Start()
	{
		Gluon.Instance.InitGluon(
			"YOUR_APP_ID", 
			new BasicFacebook(),
			null,
			null,
			null,
			Endpoint.STAGE3);
	}

	void LateUpdate()
	{
		Gluon.Instance.Think();
	}

	void Update()
	{
		_tick += Time.deltaTime;

		// Frame time accumulates here, so an attempt starts once more than 20 seconds pass, then
		// about every 20 seconds after the reset.
		if(_tick > 20)
		{
			_tick = 0;
			Gluon.Instance.AuthenticatePlayer(
				OnAuthenticated,
				15f);

			Debug.Log("[ZenmetorOn] begin");
		}
	}

	public void OnAuthenticated(bool success)
	{
		Debug.Log("[ZenmetorOn] OnAuthenticated : " + success);
		if(success) 
		{
			++_success;
			// Only successful attempts disconnect.
			Gluon.Instance.Disconnect();
		}
		else
		{
			++_fail;
		}

		Debug.Log("[ZenmetorOn] success: " + _success + " fail: " + _fail);
	}
}
