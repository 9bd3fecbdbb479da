/*
 * Backs the delete-confirmation dialog. OK deletes whatever mail the mailbox holds as ViewMail,
 * which the list row sets before opening this dialog; Cancel only closes it; the toggle stores
 * whether later deletes skip the dialog.
 */
using UnityEngine;

public class UIMailDeleteHandler : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

    #region UI Event handler
    void OnClickOK()
    {
        MultiUseMailMessage mail = GluonManager.Instance.Mailbox.ViewMail;
        GluonManager.Instance.Mailbox.RequestDeleteMail(mail.id);
        UIManager.Instance.CloseUI("DeleteMail");
    }

    void OnClickCancel()
    {
        UIManager.Instance.CloseUI("DeleteMail");
    }

    void OnActivateWarn(bool isActive)
    {
        GluonManager.Instance.Mailbox.SetNoDeletionWarning(isActive);
    }
    #endregion
}
