// Stand-in for the Facebook wrapper the game hands to the server SDK (BasicFacebook, implementing
// zenmetor.Telbeto.FacebookWrapper): there is no Facebook here, so it is never logged in.
using System;
using zenmetor.Telbeto;

public class BasicFacebook : FacebookWrapper
{
	public string auth { get { return null; } }

	public string id { get { return null; } }

	public string name { get { return null; } }

	public FacebookStatus status { get { return FacebookStatus.NOT_STARTED; } }

	/// <summary>Login cannot succeed without Facebook: the callback gets false at once.</summary>
	public void Login(Action<bool> onFacebookLoggedIn)
	{
		if (onFacebookLoggedIn != null) onFacebookLoggedIn(false);
	}

	public void Logout()
	{
	}
}
