/*
 * Shows an on-screen panel for sending text payloads to a custom game server through the Gluon
 * singleton, and for writing a fixed set of player attributes. Awake restores the text fields from
 * PlayerPrefs, Start runs init to initialise Gluon, register callbacks and request authentication,
 * and Update calls Gluon.Instance.Think once per frame. OnGUI redraws the fields and buttons on
 * every GUI pass: send dispatches the payload and saves the fields, create builds and submits the
 * attribute list, and reset runs init again. Callbacks report back only by writing _result, which
 * the panel shows on its next redraw.
 */
using UnityEngine;
using zenmetor.Telbeto;

public class CGS : MonoBehaviour
{
    /// <summary>
    /// Label style, fetched again from the active skin at the start of every OnGUI pass and shared
    /// by all field labels.
    /// </summary>
    private GUIStyle _style;
    /// <summary>
    /// Target id passed with each send, and saved under the "cgs" key.
    /// </summary>
    private string _cgsID = string.Empty;
    /// <summary>
    /// Placeholder default that is replaced by the saved "gameID" value when one exists; init
    /// passes it to InitGluon.
    /// </summary>
    private string _gameId = "YOUR_GAME_ID";
    private string _payload = string.Empty;
    /// <summary>
    /// Status text shown in the result area; authentication, send and create callbacks each
    /// overwrite it, so it holds only the latest outcome.
    /// </summary>
    private string _result = string.Empty;
    /// <summary>
    /// Restored, edited in the panel and saved along with the other fields.
    /// </summary>
    private string _url = "edge.dev.example:8015/edgeServer";

    /***************************************************************/
    private void Awake()
    {
        // Each key is read only when present, so on first launch the field initialisers stay in
        // effect; the keys match the ones written in send.
        if(PlayerPrefs.HasKey("cgs"))
        {
            _cgsID = PlayerPrefs.GetString("cgs");
        }
        if(PlayerPrefs.HasKey("payload"))
        {
            _payload = PlayerPrefs.GetString("payload");
        }
        if (PlayerPrefs.HasKey("gameID"))
        {
            _gameId = PlayerPrefs.GetString("gameID");
        }
        if (PlayerPrefs.HasKey("url"))
        {
            _url = PlayerPrefs.GetString("url");
        }
    }

    private void Start()
    {
        // Runs after Awake, so InitGluon gets the restored game id rather than the placeholder.
        init();
    }

    private void init () {

        // Order within init: Gluon is initialised first, then the notification callback and the
        // string CGS type are registered, and authentication is requested last with a 60f
        // argument. Reset calls this again with whatever game id is in the field at that moment.
        Gluon.Instance.InitGluon(_gameId, new BasicFacebook(), OnLogMessage, OnDisconnected, OnException, Endpoint.LOCAL1);
        Gluon.Instance.AddCustomGameServerCallback(OnCustomGameServerNotification);
        Gluon.Instance.RegisterCGSType(typeof(string));
        Gluon.Instance.AuthenticatePlayer(OnAuthenticated, 60f);
    }

    /***************************************************************/
    private void OnAuthenticated(bool success)
    {
        // Gives "login:True" or "login:False", because concatenating a bool uses its ToString.
        _result = "login:" + success;
    }

    /***************************************************************/
    private void Update()
    {
                
        Gluon.Instance.Think();
    }

    /***************************************************************/
    void OnLogMessage(string messageText, LogLevel logLevel, int systemId) 
    {
    }

    /***************************************************************/
    void OnException(System.Exception ex, System.Collections.Generic.List<System.Diagnostics.StackFrame> stackFrames)
    {
    }

    /***************************************************************/
    void OnCustomGameServerNotification(zenmetor.Telbeto.CustomGameServerNotification message)
    {
    }

    /***************************************************************/
    void OnDisconnected(DisconnectReason reason)
    {
        // Logs a fixed warning and ignores the reason; the log, exception and notification
        // handlers above do nothing.
        Debug.LogWarning("disconnect");
    }

/*******************************************************************/
    void OnGUI()
    {

        // Immediate-mode GUI runs one or more times per frame, and each TextField returns the
        // edited string, which the helpers assign back to their fields; that assignment is the
        // only way edits are kept.
        _style = GUI.skin.GetStyle("Label");
        GUI.BeginGroup(new Rect(0, 0, Screen.width, Screen.height));
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
        // Four rows from top to bottom: fields with send and create, then payload, then result,
        // then reset. Each Begin must stay paired with its End or the layout fails.
        GUILayout.BeginHorizontal();
        gameId();
        url();
        cgsID();
        send();
        create();
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        payload();
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        result();
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        reset();
        GUILayout.EndHorizontal();

        GUILayout.EndArea();
        GUI.EndGroup();
    }

    /*****************************************************************/
    private void create()
    {
        // GUILayout.Button returns true only on the pass that handles the click, so createPlayer
        // runs once per click.
        if(GUILayout.Button("create", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
        {
            createPlayer();
        }
    }

    private void gameId()
    {
        GUILayout.Label("game id", _style, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
        _gameId = GUILayout.TextField(_gameId, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
    }

    private void url()
    {
        GUILayout.Label("url", _style, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
        _url = GUILayout.TextField(_url, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
    }

    private void cgsID()
    {
        GUILayout.Label("cgs", _style, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
        _cgsID = GUILayout.TextField(_cgsID, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
    }

    private void payload()
    {
        GUILayout.Label("payload", _style, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
        // TextArea rather than TextField, so the payload can span several lines.
        _payload = GUILayout.TextArea(_payload, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
    }

    private void send()
    {
        if(GUILayout.Button("send", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
        {
            // The message goes out with the current field values before they are saved; the saved
            // values are what Awake restores on the next launch. The reply arrives in onRecevie.
            Gluon.Instance.CustomGameServerMessage(_payload, _cgsID, onRecevie, 60f);
            PlayerPrefs.SetString("cgs", _cgsID);
            PlayerPrefs.SetString("payload", _payload);
            PlayerPrefs.SetString("gameID", _gameId);
            PlayerPrefs.SetString("url", _url);
            // Writes the changed prefs to disk now instead of waiting for the application to quit.
            PlayerPrefs.Save();
        }
    }

    private void result()
    {
        // The return value is discarded, so any edit here is replaced by _result on the next pass
        // and the area acts as read-only.
        GUILayout.TextArea(_result, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
    }
    
    private void reset()
    {
        if(GUILayout.Button("reset", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
        {
            // Initialises and authenticates again; _result changes only when OnAuthenticated
            // fires.
            init();
        }
    }
    /*****************************************************************/

    public void onRecevie(zenmetor.Telbeto.CustomGameServerMessageMessage msg)
    {
        // Replaces the result text with the response object's ToString output.
        _result = msg.response.ToString();
    }

    private void createPlayer()
    {
        string playerID = Gluon.Instance.playerInfo.playerId;
        // Stops early with a message when no player id is available, so SetAttributes is never
        // called with an empty id.
        if (string.IsNullOrEmpty(playerID))
        {
            _result = "can't get player id";
            return;
        }

        // Four attributes are added in order, each pairing a fixed key with a fixed string value.
        System.Collections.Generic.List<PlayerAttribute> list = new System.Collections.Generic.List<PlayerAttribute>();
       
               PlayerAttribute attribute = new PlayerAttribute("mage_basic", "wUOtNZwMkG8pGIGf9MAdhIWcJBiKwz94ck/8geNgLwQ9JfAa4M9ZkH6vIPxAcEeXcPcORwgMPmjn9BiVznEmVZDnaqc9ukd/oClI3HWXL81D7C+xKph56rqwH5E0OGZHrFdK3SZ1CHkn/ZNGroSpgM7A3ktOHFSQvY5zLX3PBChcnxtr5TfEgVZ8WUJI30WnTfbpCU4j0AKv0jcEVWTz943nfu31QgO6dWLoE8Nf+MhLwrhFe7qH3IebE/JUgPncz7C+RaPUksTcyE2vcPpWqjLIVRW8JHRX5CWSc+cWmgufUF6C2k5EFPEqu2J03kyeurambwhw5vbwIFV8NLSD/zsQhlh+oO76CFbbjksLv5so9ypF1Q//fl7lpHRCNeo5wX3Xgi0NLLhjZNVVNq3G4HrjoNgVRffqgLu+L56PHL4FK34pKWtgl+/NptAMyydFRbOxQ25/WlObafKoaNPLJ7t+lA5JpwVOJllV3cDxsjkr4ZBHRDKUQCZ30RXD7eBrQSE6MNc87Y7Tk97FHloveBSZjZAxug7R4LR/3y+S51OUAbrh+TNWMIgfECA5tuwIAcp4P/FOoly0zKMSg8VMm9TZaCnzfJou+2sKzk1iFVc1gz4yW8evOw==");
               list.Add(attribute);
                    
               attribute = new PlayerAttribute("mage_inventory", "Po3TJMjyWcWhtLB9aul44Wr5OqiwgzRtjRQWJ/DSXw8Rckkza9iqz6r9kd2ACO/KJ69aB/QqmWdxCw9WMvkUXIgi4E3BZZpsxj28lj9NdCpAyjbheyPsUvWGekzQ4CwQMJa0hXeWeUBaLj4HeOvi5uzMn4NAQpQ42AHCQK3lJGdofH8ikV7hUdNjheANNBIQVYFabsZ58oE7yjvJTzxw7og9FDyh5ea3A/6ch/vmUcRfx/91Tgcl1TZNCZi/j9mVZtNeWzBZTtJyMgVchC7FWI5g6JM2pEIiysZvG1EPx8QEpULYiS+Y6WP2gDFVbzAeovT+LJKAAInaaHoWq8TBAcagSJjEpGTKiZClC21wkKTY3SJcrFgdPnKiA9RTw7QlgaC9UpIQsUXg/ZvjfNC7NVrthHugLPW5ymBns3t4O4e9khW5LOUbFTVsQBCnVahJJcCRILfNzpKoMOYfEs7rlueCdqnHCHEy3LLk3HpcomBd3a3eOQj2IBU2rIM7RJ4x6FT+mOEkeZcDGI0PvwUtn3UfyzINTDCV2Ljb2gZNhYQXtDFppy8GmMDodtSnxPIxCoB8FImv1+MAfLI4AgsWvTq1SiMKll3Amzu1TPZPm8vfYItT/0wHbxeINsIH+WjXnQ+fiTzV+Ij46Yzcbg4OqZGUyiqaVfcNbTxiUvd/g/uohjypyLa5XRTomL4Kvxj3tIwr9Del/LmXr1XpdyWluammrwkDYqOsMUa/qYPeaJNfJqncEFCBtkd2naKJ9oBT+/oZk0KCIfjtqIRmvS5USTlZhs2LfdejBmMNCQUld5o2MH053T+CaoQh1/dLnTtP3pq9eyBT9DeULsyDAjOIoVmfiEvCS/ShK+2zSTLM05LHKVm9CkfSR0cGoC78yHJ+0Nw3ihgqAnltOnX/VWwUEfSjHJIK/rYEGdwEWhTsiXJWzgU11A8oR0RLBRngAO5LKrn23+2SXHjcqjIkugI3UpGh73zRkO4yPQU0yVmM7MFtj4F8N9uewYkrlUBuJdRaGnZp8eLlFMp9I9EKHBwWx9FHfm8r4sPkPT6Nt//RcCJVu58KYK/qieNmu2Yj/dCThnpVeFxhXGbFcB1+9P3WMPyJCpv7rUWQWOtsop6EY4j/M6JdW0M0auDixWxJRB3yg93DDZ8InkP7PtS3SX6p7TZsiTeX/PQRuLG7v8+qsPObyRmQ2gLoVUDj1G4NUCepcEHpDGspTVlewaP6kipCbCD9dLviTi2yz26/4+ritJ+bT6XB7Gdun+jOUBETlvT0AfAoARljEhtPF3MphSsBycoC0kkcJ9YIWYhDPGqH0EFyXxVB051BqGKJhuokelgdudZs2xQ2zuAHW+maDeMk++rznU63BuEPK4zvbafq3zewqPfe9vJIgEcg7aVMyQdiZNgJj6qIBRDU9iM94dRsSPZDxXd8Urx1jq0CwmFkf3OTLXObE+s+AjDOvPa1/TnOV+/tFhTeydz3Tmrauh+Qv69luLeOshSyqNchAB01rgU1R/WA3MjFpxMXXMryZr50sKLjfBEl8TOfSbbMmorw9znZnulgySgqlFNqEI+tCu29e46WZ427OvMU0ryct+kdXSX6nl4RnAXB9pcQgJdw6JUXHScEHolozqgKv1w2NmdCjpgzESIj9IZoxWcrhsj2C5NXKKP3LgkUqqqPB6hjjl2xn551yYauTjk304ablCndl7n13o+leGpMDNGkL246yf+evdgWRr7ItWedl+EW5me0Yi7w2kmVmCCoRS/9/XoOKgOD1Zg4puyVmWM0ByXH1YMB+Ym0UxA+7D9loG6WF79JcIWIx8hiGB+fdsjAKGFF3hCWheqmL9nNFQnVnMYLDPBHl51GM1q0FnZpJuCG/suKHqW7Oxle589Hyzn44BSkkAOSA59TXks5Qx3mbTWwel75ih6rIx4YfiEhYtHRi2+IspD21zfrsHsjLDwNWKPcKfe6SIIjqv3i7LaaEeO7+paHUYHbPqM9GZgtCju+ruE8ZS+mihzzrJQGkQG8dxLd9w4VU8seglPOJ8DizamZF78Ilpn/hBiNxQgyrYn/eTOSeSB4YqUWo4JKQFvEjNrfFdGMvNgWGwGAMB1A8nOGcRw37I32hhv8ioCXSrYuGZKY1D7FX8TSzLFBTmyadzF7dgjiUUQOYTjLQFUDFzY63CSvgVmkwHCdmEWOUXiEj6WhMDIpsZ36TBxJ2i/a3t0RdF6xV+uwW9hlh4FbLGMjohljUx9F8u22dd05jN5GafWCJapvfYwMqMMo0VUaFcIo3EB7/SjYd/52zz+yfVyu82GZ9jU4aiKg+O4NjsEljobu2oLdHACkzgOv43Lr2KCrt7GaoO0TP5ipcsjWfwM4x6a1blmQGYpk/Q4N13aBf9h38jMnWzCHGMEvf8Y02I/Pr+fL6MjajMABxJSZLGvkcBXLrKvwicmH+vyDZL2Jo074yJ3K05IeE+5NkYmpEWtzWF5qRXUHTWe5qIrQAZr4vkyeAPPEkcFx3uHzGxy0xTwk8tFpD7evqDSn9psknrDJc6qryIM+SjbcuFnUxQglGe7Dewj1kRLdatO61A3cHMYVAfnox3X6");
               list.Add(attribute);

               attribute = new PlayerAttribute("mage_quest", "psDG1WxeKF2m8beNnVW0f9pAA+zzwawVPggSg1dQOYyS9j1i8OtnFklWF0dFEq5ApnBWw571I6YM9CoRgOplLQ==");
               list.Add(attribute);

        attribute = new PlayerAttribute("account_shared", "VFGLrwgwUQfyXT2L2JyjHQfYQ+Xo6CQLeiCUEcFU1RQyvYvdvUyPN8fc8ABYWK4UXpOeV01x0LX3MP+HSK2Egep5RYpNg6jF6T8yAqK4DKfJkETzPtzHGvNIB/qyqLmeIIVxzkaM0Cq5DjzVdK3YijSLeVXJOOZVSSFZVJT6N4MvjhDiunx8MVhx/cAVDNSXrtZXWwT9osXzrvuqyc8d1bhVxLCbsup1HP4NPMzXRmNos/mhw1dwGl3zay/CTPuV79ye5JoVQuunv8WJXJkEeMCNU5HOpisA");
        list.Add(attribute);

        // The outcome is reported to onCreatePlayer.
        Gluon.Instance.SetAttributes(playerID, list, onCreatePlayer);
    }
    /*****************************************************************/
    public void onCreatePlayer(zenmetor.Telbeto.SetAttributesMessage msg)
    {
        // Any status other than FAILURE is reported as success.
        if(msg.response.status == GluonResponseStatus.FAILURE)
        {
            _result = "create failed";
        }else{
            _result = "create success";
        }

    }
}
