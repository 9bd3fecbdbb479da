using UnityEngine;

/// <summary>
/// A message box with a line of text to type (OnInput sets it, as typing does); OK or Cancel closes it
/// and tells the callback the button and the text.
/// </summary>
public class UIInputBox : MonoBehaviour
{
	public delegate void OnInputCallback(ID_BUTTON buttonId, string text);

	public UILabel _title;
	public UILabel _text;
	public UILabel _input;
	public OnInputCallback _callback;

	void OnInput(string text)
	{
		_input.text = text;
	}

	void OnClickOK() { Close(ID_BUTTON.ID_OK); }
	void OnClickCancel() { Close(ID_BUTTON.ID_CANCEL); }

	private void Close(ID_BUTTON buttonId)
	{
		UIMessageBoxManager.Instance.CloseMessageBox(gameObject);
		if (_callback != null)
		{
			_callback(buttonId, _input.text);
		}
	}
}
