using UnityEngine;

/// <summary>
/// One message box: a button closes it and tells the callback which button it was.
/// </summary>
public class UIMessageBox : MonoBehaviour
{
	public delegate void OnClickCallback(ID_BUTTON buttonId);

	public UILabel _title;
	public UILabel _text;
	public OnClickCallback _callback;

	void OnClickOK() { Close(ID_BUTTON.ID_OK); }
	void OnClickCancel() { Close(ID_BUTTON.ID_CANCEL); }
	void OnClickYes() { Close(ID_BUTTON.ID_YES); }
	void OnClickNo() { Close(ID_BUTTON.ID_NO); }

	private void Close(ID_BUTTON buttonId)
	{
		UIMessageBoxManager.Instance.CloseMessageBox(gameObject);
		if (_callback != null)
		{
			_callback(buttonId);
		}
	}
}
