/*
 * On the master client, periodically spawns a random networked object at a random spawn point and
 * launches it toward Cone. FixedUpdate adds the fixed timestep to interval until it reaches
 * randomDelay, then turns Cone 45 degrees and sends a spawnball RPC to the master client. Spawning
 * runs only while the room manager's timetostart is below timedelay, and that value also sets the
 * wait between spawns.
 */
using Photon.Pun;
using UnityEngine;


public class GamePlay : MonoBehaviour
{
    public GameObject Sceneenv;
    public GameObject[] SceneObject;
    public GameObject Cone;
    public Transform[] Spawnpoint;
    public RoomManager _roomManager;
    private float power;
    private bool attack = false;
    private float interval = 0f;
    private float randomDelay = 1f;
    private float timedelay = 10f;

    private void Start()
    {
        // Replaces the initializer value, so spawning starts once timetostart drops below 110.
        timedelay = 110f;
    }
    private void FixedUpdate()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            attack = true;

            if (attack == true && _roomManager.timetostart < timedelay)
            {
                if (interval >= randomDelay)
                {
                    int spawnPointIndex = Random.Range(0, Spawnpoint.Length);
                    Cone.transform.Rotate(0f, 45f, 0f);
                    int ballIndex = Random.Range(0, SceneObject.Length);
                    PhotonView.Get(this).RPC("spawnball", RpcTarget.MasterClient, spawnPointIndex, ballIndex);
                    interval = 0;
                    // For example, timetostart 90 sets 3 seconds, 50 sets 2.5 and 20 sets 2; from
                    // 70 to 71 or 35 to 36 the previous delay stays.
                    if (_roomManager.timetostart < 110 && _roomManager.timetostart > 71)
                    {
                        randomDelay = 3;
                    }
                    else if (_roomManager.timetostart < 70 && _roomManager.timetostart > 36)
                    {
                        randomDelay = 2.5f;
                    }
                    else if (_roomManager.timetostart < 35)
                    {
                        randomDelay = 2;
                    }
                }
                else
                {
                    interval += Time.fixedDeltaTime;
                }
            }
        }
    }
    [PunRPC]
    void spawnball(int spawnPointIndex, int ballIndex)
    {
        if (ballIndex == 0)
        {
            power = Random.Range(800f, 1200f);
        }
        else if (ballIndex == 1)
        {
            power = Random.Range(900f, 1500f);
        }
        GameObject ball = PhotonNetwork.InstantiateSceneObject(
           SceneObject[ballIndex].name, Spawnpoint[spawnPointIndex].position, Quaternion.identity);

        // The direction vector is not normalised, so the impulse grows with distance from Cone.
        ball.GetComponent<Rigidbody>().AddForce((Cone.transform.position - ball.transform.position) * power, ForceMode.Impulse);
    }
}
