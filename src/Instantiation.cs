using UnityEngine;

public class Instantiation : MonoBehaviour {
    public Transform brick;
	// Use this for initialization
	void Start () {
        // create a grid of bricks
        for (int i = 0; i < 5; ++i)
        {
            for (int j = 0; j < 5; ++j)
            {
                // j sets x and i sets y, so the corners are (0,0,0) and (4,4,0).
                Instantiate(brick, new Vector3(j, i, 0), Quaternion.identity);
            }
        }
    }
}
