/*
 * Keeps an integer health value in step over a Photon stream: the sending side writes
 * currentHealth out, and receiving copies read the incoming value and store it.
 */
using UnityEngine;

public class AllocateSerialize : MonoBehaviour
{
    public int currentHealth;

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        //Just an example, Implement your own logic.
        int healthValue = 0;
        // Both branches pass the same local by ref; when reading, Serialize fills it, so it is
        // copied into currentHealth afterward.
        if (stream.isWriting)
        {
            healthValue = currentHealth;
            stream.Serialize(ref healthValue);
        }
        else
        {
            stream.Serialize(ref healthValue);
            currentHealth = healthValue;
        }
    }
}
