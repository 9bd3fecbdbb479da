/*
 * Shows one friend in the friend list. It waits until the friend's player info has downloaded,
 * then fills in the nickname, guild, last login or online state, and the gear score, level and
 * portrait for each class. Friend must be set before Start runs, because the coroutine reads it at
 * once. Clicks select the cell and drags deselect it, both through friendsUI.
 */
using UnityEngine;
using System.Collections;
using zenmetor.Telbeto;

public class UIFriendCell : MonoBehaviour 
{
	public GameObject 	mainPanel;
	public UILabel 		labelNickname;
	public UILabel 		labelGuildName;
	public UILabel 		labelLastLogin;
    public UILabel      labelOnline;
	public UISprite		cellBackground;

	public FriendCellInfo[] friendCellInfos;
	private bool _online = false;

	private FriendMessage _friend = null;
	public UIFriendsHandler friendsUI{get;set;}
	
	void Start()
	{
        // The panel stays hidden until the data has arrived, and dragging the cell clears the
        // current selection.
        StartCoroutine(WaitForData());
        UIEventListener listener = UIEventListener.Get(gameObject);
        listener.onDrag = OnCustomDrag;
	}

    private void OnCustomDrag(GameObject go, Vector2 delta)
    {
        friendsUI.DeselectFriend();
    }

    private IEnumerator WaitForData()
    {
        mainPanel.SetActive(false);
        // The download is started only if the data is not already there; the loop below then polls
        // the flag once per frame until it is set.
        if (!_friend._ewPlayerInfo._haveDonwloadedData)
        {
        	_friend._ewPlayerInfo.GetSelfInformation();
        }
        while (true)
        {
            if (_friend._ewPlayerInfo._haveDonwloadedData)
            {
                break;
            }
            yield return null;
        }
        FillInData();
        mainPanel.SetActive(true);
    }

	private void FillInData()
	{
	
		labelNickname.text = _friend.Nickname;

		if (string.IsNullOrEmpty(_friend._ewPlayerInfo._guildName))
		{
			labelGuildName.text = string.Empty;
		}
		else
		{
			labelGuildName.text = '<' + _friend._ewPlayerInfo._guildName + '>';
		}
		
		labelLastLogin.text = TimeUtils.GetLastLoginTimeText( _friend._ewPlayerInfo._lastLoginTime);
		// Exactly one of the last-login and online labels is shown, chosen by the friend's Online
		// mark.
		labelLastLogin.gameObject.SetActive(!_friend.Online);
        labelOnline.gameObject.SetActive(_friend.Online);

		//Gear Score, Level
		int originClass = _friend._ewPlayerInfo._class;
		// For each of the three classes, the text goes into slot (i + 2) % 3, so class 0 goes to
		// slot 2, class 1 to slot 0 and class 2 to slot 1. The player info's class is switched to
		// i so the portrait is rendered for that class, and it is restored after the loop.
		for ( int i = 0; i < 3; i++)
		{
			int index = ( i + 2) % 3;
			friendCellInfos[index].labelGSScore.text = _friend._ewPlayerInfo.GetGearScore(i).ToString("N0");
			friendCellInfos[index].labelLevel.text = _friend._ewPlayerInfo._tablePlayerProfile[i]._currentLevel.ToString();

			_friend._ewPlayerInfo._class = i;
			_friend._ewPlayerInfo.UpdateCurrentClassData();

			friendCellInfos[index].texPortrait.mainTexture = HeroIconRenderer.Singleton.GetIconByPlayerInfo(_friend._ewPlayerInfo);
		}
		
		_friend._ewPlayerInfo._class = originClass;
		_friend._ewPlayerInfo.UpdateCurrentClassData();
	}

	public string Nickname 
	{
		set{ labelNickname.text = value;}
	}

    public bool Online
    {
        set
        {
           _online = value;
        }
    }

	public FriendMessage Friend
	{
		get{ return _friend;}
		set{_friend = value;}
	}

    public void HighLight(bool isActive)
    {
        if (isActive)
        {
            // Yellow marks the highlighted cell; white restores the normal look.
            cellBackground.color = new Color32(255, 255, 0, 255);
        }else
        {
            cellBackground.color = new Color32(255, 255, 255, 255);
        }
    }

	void OnClick()
	{
		friendsUI.SelectFriend(transform);
	}

	[System.Serializable]
	public class FriendCellInfo
	{
		public UILabel labelGSScore;
		public UISprite spriteGS;
		public UILabel labelLevel;
		public UITexture texPortrait;
	}

}
