/*
 * Drives one row of the mail list. The list fills the row through write-only setters, and Update
 * keeps the unread mark and delete button in step with the mail's read flag on every frame. Clicks
 * hand the row's mail to the mailbox as ViewMail before opening the read screen or the
 * delete-confirmation dialog.
 */
using UnityEngine;

public class UIMailItem : MonoBehaviour, UITimer.UITimeUp {
    public UILabel   _subject;
    public UILabel   _author;
    public UILabel  _date;
    public GameObject   _unRead;
    public GameObject _deleteButton;
    public UIAnchor _left;
    public UIAnchor _right;
    public UIStretch _stretch;
    public UISprite  _titleIcon;
    public UITimer _timer;
    MultiUseMailMessage _mail;
    bool _canDelete;


	// Use this for initialization
	void Start () {
        _left.uiCamera = UIManager.Instance.MainCamera;
        _right.uiCamera = UIManager.Instance.MainCamera;
        _stretch.uiCamera = UIManager.Instance.MainCamera;
	}
	
	// Update is called once per frame
	void Update () {
        if (_mail != null)
        {
            _unRead.SetActive(!_mail.isRead);
            // The delete button appears only for mails that are already read and only when the row
            // was allowed to delete. Reading the mail on the read screen turns the button on at
            // the next frame.
            _deleteButton.SetActive( _mail.isRead && _canDelete);
        }
	}

    public void OnTimeUp()
    {
        _timer._timerText.text = Localization.instance.Get("IDS_MAIL_EXPIRE");
    }

    #region Setter
    public string Subject
    {
        set{
            _subject.text = value;
        }
    }

    public string TitleIcon
    {
        set {
            _titleIcon.spriteName = value;
        }
    }

    public bool CanDelete
    {
        set { _canDelete = value; }
    }
    public string Date
    {
        set {
            _date.text = value;
        }
    }

    public string Author
    {
        set {
            _author.text = value;
        }
    }

    public MultiUseMailMessage Mail
    {
        set { _mail = value; }
    }
    #endregion

    #region UI Event Handler
    void OnClick()
    {
        // UIMailReadHandler reads ViewMail when it is enabled, so ViewMail has to be set before
        // the UI opens.
        GluonManager.Instance.Mailbox.ViewMail = _mail;
        UIManager.Instance.OpenUI("ReadMail_Friend");
        SoundManager.Instance.PlaySoundEffect("menu_scroll");
    }

    void OnClickDeleteMail()
    {
        GluonManager.Instance.Mailbox.ViewMail = _mail;
        // If the player has switched the confirmation off, the delete request goes out at once.
        // Otherwise the dialog deletes whatever ViewMail holds, which is set just above.
        if (! GluonManager.Instance.Mailbox.IsNoDeletionWarning())
        {
            UIManager.Instance.OpenUI("DeleteMail");
        }
        else
        {
            GluonManager.Instance.Mailbox.RequestDeleteMail(_mail.id);
        }
    }
    #endregion
}
