/*
 * Sets up a networked player so only its owning client controls it: the owner hides its own mesh,
 * while remote copies switch off their camera and the listed scripts. A trigger hit sets an alive
 * flag, and Photon streams it from the owner to the other clients.
 */
using UnityEngine;
using Photon.Pun;
public class PlayerNetworkControl : MonoBehaviour, IPunObservable
{
    public GameObject RagDoll;
    public Camera _Camera;
    [SerializeField] private MonoBehaviour[] playerScripts;
    public bool dead;
    PhotonView PlayerControlView;
    private bool playerAliveStatus;
    [SerializeField] private SkinnedMeshRenderer render;
    void Start()
    {
        PlayerControlView = GetComponent<PhotonView>();
        // The PhotonView must be fetched first, because InitializePlayer reads IsMine from it.
        InitializePlayer();
    }
    void InitializePlayer()
    {
        if (PlayerControlView.IsMine)
        {
            render.enabled = false; // For some reason the render is enabled. Gotta disable it until another fix is found.
        }
        else
        {
            // Remote copies give up their camera and scripts, so each client views and drives only
            // its own player.
            _Camera.gameObject.SetActive(false);
            foreach (MonoBehaviour item in playerScripts)
            {
                item.enabled = false;
            }
        }
    }
    void Update()
    {
        if (!PlayerControlView.IsMine) return;
        if (playerAliveStatus)
        {
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("Collider is here, dont you worry");
        playerAliveStatus = true;
    }
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting) // Sending Data
        {
            stream.SendNext(playerAliveStatus);
        }
        if (stream.IsReading) // Receiving Data
        {
            // The cast expects the single bool written by SendNext above, so both sides must send
            // and read values in the same order.
            playerAliveStatus = (bool)stream.ReceiveNext();
        }
    }
    /// <summary>
    /// The ragdoll spawns at the player's position with no rotation, and the player object itself
    /// is left in place.
    /// </summary>
    public void CallRagDoll() => Instantiate(RagDoll, transform.position, Quaternion.identity);
}
