/*
 * Popup behaviour that shows the first-pay event's remaining time and closes itself when the event
 * ends. OnInitialize subscribes two handlers with FirstPayEventManager, and OnDisable removes the
 * same delegates. The buy button closes the popup, opens the shortcut purchase box and sends two
 * tracking calls.
 */
using UnityEngine;

public class UIFirstPayEvtPopup : MonoBehaviour
{
    //------------------------
    // UI Elements
    //------------------------
    //First pay event time left 
    public UILabel _firstPayTimeLeft;

	void Start()
	{
		
	}

	void Update()
	{
	}

	void OnInitialize()
	{
        // Unity does not call OnInitialize on its own, so the handlers are only subscribed when
        // something invokes it, while disabling always unsubscribes.
        FirstPayEventManager.Instance.RegisterEvent(FirstPayEventManager.FIRSTPAY_EVENTTYPE.ON_EVENT_TIMELEFT_UPDATED,
                                                           OnFirstPayEvtTimeLeftUpdate);
        FirstPayEventManager.Instance.RegisterEvent(FirstPayEventManager.FIRSTPAY_EVENTTYPE.ON_EVENTEND,
                                                           OnFirstPayEvtEnd);
	}

	void OnDisable()
	{
		FirstPayEventManager.Instance.UnRegisterEvent(FirstPayEventManager.FIRSTPAY_EVENTTYPE.ON_EVENT_TIMELEFT_UPDATED,
															   OnFirstPayEvtTimeLeftUpdate);
        FirstPayEventManager.Instance.UnRegisterEvent(FirstPayEventManager.FIRSTPAY_EVENTTYPE.ON_EVENTEND,
														   OnFirstPayEvtEnd);
	}

    void OnFirstPayEvtTimeLeftUpdate()
	{
        // Reads the manager's current event on each update, so a CurrentEvent must exist whenever
        // this event fires.
        string timeLeftStr = FirstPayEventManager.Instance.CurrentEvent._eventTimer.TimeLeft;
		_firstPayTimeLeft.text = timeLeftStr;
	}	

	void OnClickBuyHC()
	{
        // The popup is closed by its UI name, so that name must match the one it was opened under.
        UIManager.Instance.CloseUI("FirstPayEvtTip");
		UIMessageBoxManager.Instance.ShowShortcutIAP(null, true);
		KontagentManager.Instance.TrackEnterIAP(true, true);
		KontagentManager.Instance.TrackIAP("HUD", "IAP_ADD_CURRENCY_CLICKED", null);
	}

	void OnClose()
	{
        UIManager.Instance.CloseUI("FirstPayEvtTip");
	}

	void OnFirstPayEvtEnd()
	{
		// An ended event closes the popup the same way the close button does.
		OnClose();
	}
}
