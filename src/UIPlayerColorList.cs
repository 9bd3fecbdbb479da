/*
 * Shows colored player markers. Story mode hides all of them. PvP mode turns on one marker per
 * player, in the color order from the PvP data, and marks the local player's. Init(int) builds the
 * array of active markers, which SetMyPlayerIndex and PlayerColorObjects rely on, so it must run
 * before either.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPlayerColorList : MonoBehaviour
{
    public GameObject _blue;
    public GameObject _green;
    public GameObject _red;
    public GameObject _yellow;

    /// <summary>
    /// Entry i is player i's marker, in the order of _playerColorTypeList.
    /// </summary>
    private GameObject[] _playerColor;

    public GameObject[] PlayerColorObjects { get { return _playerColor; } }

    void Awake()
    {
        if (GameManager.Instance.CurrGameMode == WMGameMode.Story)
		{
            DisableAll();
        }
		else if (GameManager.Instance.IsPVPMode)
		{
            Init(MatchPlayerManager.Instance.GetPlayerCount(), MatchPlayerManager.Instance.GetPlayerIndex());
		}
	}

    public void Init(int supportMaxNumber, int myIndex)
    {
        Init(supportMaxNumber);
        SetMyPlayerIndex(myIndex);
    }

    public void Init(int supportMaxNumber)
    {
        // Markers left unassigned are not added. A listed color without a marker makes the lookup
        // below throw KeyNotFoundException.
        Dictionary<PlayerColorTypes, GameObject> originPlayerColor = new Dictionary<PlayerColorTypes, GameObject>();
        if (_blue != null)
        {
            originPlayerColor.Add(PlayerColorTypes.Blue, _blue);
        }
        if (_green != null)
        {
            originPlayerColor.Add(PlayerColorTypes.Green, _green);
        }
        if (_red != null)
        {
            originPlayerColor.Add(PlayerColorTypes.Red, _red);
        }
        if (_yellow != null)
        {
            originPlayerColor.Add(PlayerColorTypes.Yellow, _yellow);
        }
        
        foreach(KeyValuePair<PlayerColorTypes, GameObject> origin in originPlayerColor)
        {
            origin.Value.SetActive(false);
        }

        List<GameObject> availablePlayerColor = new List<GameObject>();
        
        // supportMaxNumber must not exceed the length of _playerColorTypeList.
        for (int i = 0; i < supportMaxNumber; i++)
        {
            GameObject availableColor = originPlayerColor[MultiplayerDataManager.Instance.PvPData._playerColorTypeList[i]];
            availableColor.SetActive(true);
            availablePlayerColor.Add(availableColor);
        }

        _playerColor = availablePlayerColor.ToArray();
    }

    public void SetMyPlayerIndex(int myIndex)
    {
        for (int i = 0; i < _playerColor.Length; i++)
        {
            // Markers with a "Glow" child all stay visible, and only the local player's glows.
            // Markers without one are hidden except the local player's.
            Transform t = _playerColor[i].transform.FindChild("Glow");
            if (t != null)
            {
                t.gameObject.SetActive(myIndex == i);
                if (myIndex == i)
                {
                    UISprite[] allSacredObjSprite = _playerColor[i].GetComponentsInChildren<UISprite>();
                    // Example: 4 markers of 3 sprites each give +12, drawing the local marker
                    // above the others. Each call adds the offset again.
                    int depthOffset = _playerColor.Length * allSacredObjSprite.Length;
                    foreach (UISprite sprite in allSacredObjSprite)
                    {
                        sprite.depth += depthOffset;
                    }
                }
            }
            else
            {
                _playerColor[i].SetActive(myIndex == i);
            }
        }
    }

    /// <summary>
    /// Hides the serialized markers directly and leaves _playerColor unchanged.
    /// </summary>
    public void DisableAll()
    {
        if(_blue != null)
        {
            _blue.SetActive(false);
        }
        if(_green != null)
        {
            _green.SetActive(false);
        }
        if(_red != null)
        {
            _red.SetActive(false);
        }
        if(_yellow != null)
        {
            _yellow.SetActive(false);
        }
    }
}
