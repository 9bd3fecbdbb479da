/*
 * When the SpawnBox RPC arrives, instantiates the cube prefab at the given location and sets the
 * clone's PhotonView to the supplied view ID.
 */
using UnityEngine;

public class AllocateTest : MonoBehaviour 
{
	public Transform cubePrefab; // reference to the Cube prefab to Instantiate

	void OnGUI()
	{
        if (GUILayout.Button("SpawnBox"))
        {
        }
	}

	[RPC]
	void SpawnBox(int viewID, Vector3 location) 
	{
		Transform clone = Instantiate(cubePrefab, location, Quaternion.identity) as Transform;
	    // GetComponent returns null if the prefab has no PhotonView, so the next line needs one on
	    // the prefab.
	    PhotonView photonView = clone.GetComponent<PhotonView>();
        photonView.viewID = viewID;
	}
}
