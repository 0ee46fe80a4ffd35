using Mirror;
using UnityEngine;
using TMPro;

public class ClientUser : NetworkBehaviour
{
    public string uniqueID;
    public GameObject playerPrefab, ballPrefab;
    // Start is called before the first frame update
    void Start()
    {
        // Identifies the client by device, so two clients on one device share this ID.
        uniqueID = SystemInfo.deviceUniqueIdentifier;
        transform.parent = GameObject.Find("Clients").transform;
    }
}
