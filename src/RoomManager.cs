using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using System;
using Hashtable = ExitGames.Client.Photon.Hashtable;


public class RoomManager : MonoBehaviourPunCallbacks
{
    public float timetostart = 120.0f;
    [SerializeField] private GameObject playerPrefab; //Loading the Player
    [SerializeField] private Text playerName; // Player Name from the lobby
    [SerializeField] private Transform[] spawnPoint; // Because we cant spawn the player outside the map.
    [SerializeField] private GameObject _lobbyCamera; //Lobby Camera
    [SerializeField] private GameObject optionpanel; // Option Panel
    [SerializeField] private GameObject disconnectpanel; // Disconnect Panel
    [SerializeField] private Collider ColliderObj; // Collider
    [SerializeField] private AudioSource _sound; // Source
    [SerializeField] private AudioClip _win; // win sound
    [SerializeField] private AudioClip _lose; // lose sound

    private int SequenceID;
    private bool alive = true; //gameover or not. 
    private Scenes CurrentScene;
    int minutes; // variable for minutes
    int seconds; // variable for seconds
    string currenttime; // minutes + seconds 
    private bool playerJoined; // trigger to true once a player is spawned
    private int totalplayers; // total players in the room.
    private Hashtable _roomprops = new Hashtable(); // Room props holding the time left until the round ends
    private bool player_won; // Player has won the game check. 
    [SerializeField] private Text _playersLeft; // Players left UI Text
    [SerializeField] private Text _TimeText; // Time left UI Text
    [SerializeField] private Text _GameStateText; // Gameover / Well Played UI Text
    PhotonView rpcview; // using PunRPC for sync.

    void Awake()
    {
        CurrentScene = Scenes.GamePlay;
        SequenceID = GDKSettings.GetCurrentSceneSequenceID(CurrentScene);
        player_won = true; // Let's just say player won until he is disqualified by the collider script or until 
                           // time passes. if time passes with disqualification, the later from last statement gamestate is set that the player has won.

        _GameStateText.text = string.Empty; // emptying the UI Text in the start.
        totalplayers = PhotonNetwork.CurrentRoom.PlayerCount; // while filling the room with up to 10 players, photon assigns room player count automatically.

        if (PhotonNetwork.IsConnectedAndReady)
        {
            rpcview = PhotonView.Get(this); // getting the rpc view
            StartCoroutine(Spawn()); // waiting for 2 seconds before spawn.
            alive = true; // if its true, player cant be disqualified. While connecting or in lobby, we really dont want him to disqualify
        }
    }

    IEnumerator ChangeScene(string sceneName)
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName);
        async.allowSceneActivation = true;
        while (!async.isDone)
        {
            yield return null;
        }
    }

    IEnumerator Spawn()
    {
        yield return new WaitForSeconds(2.0f);
        SpawnPlayer(); // Spawning the player after the wait
    }
    [PunRPC]

    private void SpawnPlayer()
    {
        // Unity's int Range excludes the upper bound, so this picks index 0 to 8, and spawnPoint
        // needs at least nine entries.
        int randomspawn = UnityEngine.Random.Range(0, 9);
        playerPrefab.GetComponentInChildren<Text>().text = PhotonNetwork.NickName; // Setting the name from the lobby.
        PhotonNetwork.Instantiate(playerPrefab.name, spawnPoint[randomspawn].position, Quaternion.identity, 0);// Spawning the player
        // Only the master client seeds the shared clock. The others read "StartTime" from the room
        // properties in clocktime.
        if (PhotonNetwork.IsMasterClient) // first player in the room is masterclient.
        {
            timetostart = 120.0f; // 2 Minutes to Start
            // Using the indexer alone would cover both branches of this check, and either way a
            // repeat spawn resets the clock to 120.
            if (!_roomprops.ContainsKey("StartTime"))
            {
                _roomprops.Add("StartTime", timetostart);
            }
            else
            {
                _roomprops["StartTime"] = timetostart;
            }
            PhotonNetwork.CurrentRoom.SetCustomProperties(_roomprops);// Setting the room properties with time to sync.
        }
        // Every client polls once a second after spawning, starting one second later, and the
        // master also counts down.
        InvokeRepeating("clocktime", 1f, 1f); // 1.0f updating the clock every second.
        playerJoined = true;
    }


    void Update()
    {
        try
        {
            // Once alive is false, after a win or loss, the players-left text stops updating.
            if ((playerJoined) && (alive == true)) // in case app quits or in lobby, player doesnt need to be disqualified.
            {
                _lobbyCamera.SetActive(false); // disabling the lobby camera.
                _playersLeft.text = "PLAYERS LEFT: " + PhotonNetwork.CurrentRoom.PlayerCount.ToString() + " / " + totalplayers.ToString();  // Setting the UI Text of Players left.
            }
        }
        catch (NullReferenceException) // since the networkcontrolof player gets null once he is disqualified.
        {
        }
    }

    [PunRPC]
    private void clocktime()// we just synced the timer across players. but to verify till the end, lets take it to a function.
    {
        // The cast assumes the property holds a float. The master stores one from timetostart, so
        // if it is missing or another type on a client that runs before the master sets it, this
        // throws.
        timetostart = (float)PhotonNetwork.CurrentRoom.CustomProperties["StartTime"]; // Get the time property
        if (PhotonNetwork.IsMasterClient) // only for 1st player in the room.
        {
            // The clock stops at 0 and is never written below it, which is what lets the exact ==
            // 0 check below match. Example: 120 goes to 119, shown as "01:59".
            if (timetostart > 0) // until the time remains more than 0 LETS PARTY!
            {
                timetostart -= 1f;
            }
            _roomprops["StartTime"] = timetostart; // timetostart is stored in the StartTime property.
            PhotonNetwork.CurrentRoom.SetCustomProperties(_roomprops); // The room property is set up and synced to everyone in the room.
        }
        minutes = (int)(timetostart / 60f);
        seconds = (int)(timetostart % 60f);
        currenttime = string.Format("{0:00}:{1:00}", minutes, seconds);
        // Every client checks for zero against the synced value, so all remaining players get the
        // win at the same tick.
        if ((timetostart == 0) && player_won == true) // Times up ! great you made it till the end.
        {
            _GameStateText.text = "WELL PLAYED"; // Set Text
            ColliderObj.enabled = false; // Disable the Collider object. No need to use it for the rest of the game.
            ColliderObj.isTrigger = false; // We disabled it above thought, still just to make sure we disable it again. 
            alive = false;
            _sound.PlayOneShot(_win); // Play Sound, WE WON !!! WOOOO WOO WOOOOOOO 
            ShowDisconnectPanel(); // Since the player won, we go back to the lobby with an additional info panel on top.
            // Stopping all invokes here keeps the win from triggering again on the next tick while
            // the time stays 0.
            CancelInvoke(); // No need to call it over and over once the game is over.
        }
        _TimeText.text = currenttime; // showing the clock time

    }
    public void ShowDisconnectPanel()
    {
        // While still playing, this opens the option menu. After the round ends, it shows an
        // advert and then the lobby disconnect panel.
        if (alive)
        {
            optionpanel.SetActive(true); // option menu
        }
        else if (!alive)
        {
            //monetization here   
            AdsManager.ShowAdvertisement(SequenceID, CurrentScene.ToString());
            disconnectpanel.SetActive(true); // Lobby disconnect panel.
        }
    }
    public void disconnecttheplayer() // disconnect button
    {
        CancelInvoke("clocktime"); // cancel the invoke message, so it doesnt invoke in destroy state.
        // There is a 1 second delay before disconnecting, then the main menu loads asynchronously.
        StartCoroutine(Disconnect(1));
    }
    IEnumerator Disconnect(float time) // disconnecting and going back to the main menu.
    {
        yield return new WaitForSeconds(time);
        PhotonNetwork.Disconnect();
        StartCoroutine(ChangeScene("MainMenu"));
    }
    private void OnTriggerEnter(Collider other) // Disqualification.
    {
        // Only this client's own player, tagged "Player", is knocked out here. Setting alive to false stops
        // the panel from showing more than once, and player_won to false keeps the win from coming at 0:00.
        if (other.gameObject.tag == "Player" && other.GetComponent<PhotonView>().IsMine)
        {
            _GameStateText.text = "GAMEOVER"; // Set Text Dead
            other.gameObject.SetActive(false); // Disable the player, as his dead
            alive = false; // No need for disqualification.
            player_won = false;
            _sound.PlayOneShot(_lose); // Play Sound, oh noo we lost WOMP WOMP
            ShowDisconnectPanel(); // As soon as the player is dead, the panel that asks for replay and lobby is activated
        }
    }
}
