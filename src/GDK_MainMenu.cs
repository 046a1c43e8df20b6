/*
 * Runs the main menu: gamer-tag entry, settings and exit panels, sharing, rating, purchases,
 * progress reset, survival-mode scene changes and a matchmaking flow over Photon. ConnectServer
 * connects or joins a random room, and a failed join creates a room for up to MaxPlayersPerRoom
 * players. Inside the room the master client stores a countdown in the StartTime room property,
 * and every client calls WaitForPlayers once per second. The master decrements and republishes the
 * countdown; when it reaches zero with at least two players, it closes the room and loads
 * GamePlay, which other clients follow through AutomaticallySyncScene.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.UI;
using System.Collections;
using Photon.Pun;
using ExitGames.Client.Photon;
using Photon.Realtime;
using VoxelBusters.NativePlugins;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class GDK_MainMenu : MonoBehaviourPunCallbacks
{

    [VerticalGroup("MainMenu", PaddingTop = 5, PaddingBottom = 5)]
    [BoxGroup("MainMenu/Scene Settings")]
    [SerializeField]
    private Scenes NextScene;
    [BoxGroup("MainMenu/Scene Settings")]
    [SerializeField]
    private bool EnableLoadingScreen;
    [BoxGroup("MainMenu/Scene Settings")]
    [SerializeField]
    private bool EnableSurvivalMode;
    [ShowIf("EnableSurvivalMode", true)]
    [BoxGroup("MainMenu/Scene Settings")]
    [SerializeField]
    private Scenes SurvivalModeScene;
    [BoxGroup("MainMenu/Share Settings")]
    [SerializeField]
    [MultiLineProperty]
    private string ShareMessage;

    [FoldoutGroup("UI References")]
    [SerializeField]
    private GameObject SettingsScreen;
    [FoldoutGroup("UI References")]
    [SerializeField]
    private GameObject ExitScreen;
    [FoldoutGroup("UI References")]
    [SerializeField]
    private GameObject UsernameInput;
    [FoldoutGroup("UI References")]
    [SerializeField]
    private InputField UsernameField;
    [FoldoutGroup("UI References")]
    [SerializeField]
    private Button SaveButton;
    [FoldoutGroup("UI References")]
    [SerializeField]
    private Text GamerTag;
    [FoldoutGroup("UI References")]
    [SerializeField]
    private GameObject GamerTagCloseButton;

    [FoldoutGroup("Server UI References")]
    [SerializeField]
    private GameObject ServerPanel;
    [FoldoutGroup("Server UI References")]
    [SerializeField]
    private GameObject DialogueBox;
    [FoldoutGroup("Server UI References")]
    [SerializeField]
    private Button Close;

    [FoldoutGroup("Server Settings")]
    [SerializeField]
    string GameVersion = "1.0";


    //Private Fields
    private bool EnableAd;
    private int SequenceID;
    private float FadeDuration = 0.5f;
    /// <summary>
    /// Set by PlaySurvivalMode and not cleared here, so a second press is ignored while the scene
    /// loads.
    /// </summary>
    private bool StartLoadNextScene;
    private AdTypes AdType;
    private Scenes CurrentScene;

    private bool sceneload;
    /// <summary>
    /// Player cap for Photon rooms; OnJoinRandomFailed uses it when creating a new room.
    /// </summary>
    byte MaxPlayersPerRoom = 5;
    RoomOptions RO;
    [SerializeField]
    private Text _TimeText;
    [SerializeField]
    private float LevelTime = 30;
    /// <summary>
    /// Seconds left before the match starts; on every client it is overwritten on each tick from
    /// the room's StartTime property.
    /// </summary>
    private float timetostart = 30;
    /// <summary>
    /// Only the master client sets this; it becomes true once the countdown ends with two or more
    /// players.
    /// </summary>
    private bool changelevel;
    /// <summary>
    /// Reused for every StartTime write, and cleared in Awake so each menu visit starts empty.
    /// </summary>
    Hashtable _roomprops = new Hashtable();

    #region Initialization
    //Awake is called when the script instance is being loaded.
    void Awake()
    {
        _roomprops.Clear();
        GameManager.Instance.InitializeGame();
        InitializeAds();
        RO = new RoomOptions();
        RO.IsVisible = true;
        RO.MaxPlayers = MaxPlayersPerRoom;

        // Lets clients in the room follow the master client's PhotonNetwork.LoadLevel call in
        // WaitForPlayers.
        PhotonNetwork.AutomaticallySyncScene = true;
    }
    //Start is called before the first frame update
    void Start()
    {
        InitializeScene();

        if (GameManager.Instance.IsSFXControllerAvailable())
        {
            GDK_SFXController.Instance.PlayMusicLoop(SoundType.MenusMusic);
        }

        //Launch Gamer Tag Input
        if (SaveData.Instance.Username == null)
        {
            // A null username means none has been saved yet, so the entry panel is shown;
            // otherwise the saved name fills the field and becomes the tag.
            UsernameInput.SetActive(true);
        }
        else
        {
            UsernameField.text = SaveData.Instance.Username;
            UsernameInput.SetActive(false);
            SetGamerTag();
        }

        AdsManager.SceneLoadEvent(CurrentScene.ToString());
    }


    //Start Edit Name
    public void EditGamerTag()
    {
        UsernameInput.SetActive(true);
        GamerTagCloseButton.SetActive(false);
    }

    //Apply editing of name or entering new name
    void SetGamerTag()
    {
        GamerTag.text = SaveData.Instance.Username;
        // Photon shares this nickname with other players in the room.
        PhotonNetwork.NickName = GamerTag.text;
    }
    //Validate Username Input
    public void ValidateInput()
    {
        // Any non-empty text, including spaces only, enables Save; clearing the field disables it
        // again.
        if (UsernameField.text != string.Empty)
        {
            SaveButton.interactable = true;
        }
        else
        {
            SaveButton.interactable = false;
        }
    }
    //Set Username Button Save 
    public void SetUserName()
    {
        UsernameInput.SetActive(false);
        SaveData.Instance.Username = UsernameField.text;
        SetGamerTag();
        // Writes progress after the name has been stored in SaveData.
        GDK_SaveLoad.SaveProgress();
    }
    #endregion

    // Update is called once per frame
    void Update()
    {
        //Back Button Pressed
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            // On Android the Escape key code is the system back button, and here it opens the exit
            // confirmation.
            OpenExitScreen();
        }
    }

    //Initialize ads for current scene
    void InitializeAds()
    {
        CurrentScene = Scenes.MainMenu;
        AdType = GDKSettings.GetCurrentSceneAdType(CurrentScene);
        SequenceID = GDKSettings.GetCurrentSceneSequenceID(CurrentScene);
        EnableAd = GDKSettings.GetCurrentSceneAdStatus(CurrentScene);

        // The ads icon needs both the global ads switch and this scene's ad flag.
        if (GDKSettings.IsAdvertisementsEnabled() && EnableAd)
        {
            AdsManager.ShowIcon();
        }

        if (GameManager.Instance.FirstLaunch)
        {
            // On first launch the interstitial and banner are skipped once; clearing the flag
            // makes later returns to the menu show them.
            GameManager.Instance.FirstLaunch = false;
        }
        else
        {
            AdsManager.ShowAds(SequenceID, EnableAd, AdType, CurrentScene);
            AdsManager.ShowBanner(SequenceID);
        }
    }

    //Initialize current scene setup
    void InitializeScene()
    {
        FadeDuration = GDKSettings.GetFadeDuration();
        SettingsScreen.SetActive(false);
        ExitScreen.SetActive(false);
    }

    public void PlaySurvivalMode()
    {
        if(!StartLoadNextScene)
        {
            ButtonPressed();
            StartLoadNextScene = true;
            GameManager.Instance.SessionStartScene = CurrentScene;
            GameManager.Instance.CurrentGameMode = GameMode.SurvivalMode;
            // LoadNextScene reads CurrentGameMode, so the mode must be set first for
            // SurvivalModeScene to be chosen.
            LoadNextScene();
        }
    }

    public void ShareGame()
    {
        string StoreName = string.Empty;

        //Check if build is on Amazon 
        if(GDKSettings.IsAmazonDevice())
        {
            StoreName = "Amazon AppStore";
        }
        else
        {
            StoreName = "Google Play Store";
        }

        ShareSheet Share = new ShareSheet();
        // The share text is the product name, " - ", the store name, a newline, then ShareMessage.
        Share.Text = Application.productName + " - " + StoreName + "\n" + ShareMessage;
        Share.URL = GDKSettings.GetRateUsURL();

        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(Share, FinishedSharing);
    }

    void FinishedSharing(eShareResult _result)
    {
        // Any result other than cancelled shows the thank-you dialog.
        if (!_result.Equals(eShareResult.CANCELLED))
        {
            NPBinding.UI.ShowAlertDialogWithSingleButton("Share Successfull", "Thank you for sharing our game.", "Ok", null);
        }
    }

    public void OpenSettingsScreen()
    {
        ButtonPressed();
        SettingsScreen.SetActive(true);
    }

    public void CloseSettingsScreen()
    {
        ButtonPressed();
        SettingsScreen.SetActive(false);
    }

    public void OpenExitScreen()
    {
        ButtonPressed();
        ExitScreen.SetActive(true);
    }

    public void CloseExitScreen()
    {
        ButtonPressed();
        ExitScreen.SetActive(false);
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void PrivacyDialogue()
    {
        BrireLio.EasyMonetizer.EasyMonetizer.Instance.ShowConsentDialogue();
    }

    public void OpenMoreGames()
    {
        ButtonPressed();
        Application.OpenURL(GDKSettings.GetMoreFunURL());
    }

    public void RateGame()
    {
        // Non-Amazon builds use the native review prompt; Amazon builds open the rate URL instead.
        if (!GDKSettings.IsAmazonDevice())
        {
            NPBinding.Utility.RateMyApp.AskForReviewNow();
        }
        else
        {
            Application.OpenURL(GDKSettings.GetRateUsURL());
        }       
    }

    public void LikeUs()
    {
        Application.OpenURL(GDKSettings.GetFacebookURL());
    }

    public void RemoveAds()
    {
        ButtonPressed();
        GDK_InAppController.Instance.BuyInAppProduct(0); //InAppProduct Index 0 for Remove Ads
    }

    public void RestorePurchases()
    {
        ButtonPressed();
        GDK_InAppController.Instance.RestorePurchases();
    }

    public void ResetGame()
    {
        // Clears the instance, deletes stored progress, then installs a fresh SaveData before
        // LoadProgress runs, in that order.
        SaveData.Instance = null;
        GDK_SaveLoad.DeleteProgress();
        SaveData.Instance = new SaveData();
        GDK_SaveLoad.LoadProgress();
    }

    void ButtonPressed()
    {
        if(GameManager.Instance.IsSFXControllerAvailable())
        {
            GDK_SFXController.Instance.PlaySingleSFX(SoundType.ButtonPressed);
        }        
    }

    void LoadNextScene()
    {
        // NextScene is the fallback for any mode other than the two handled below.
        Scenes SceneToLoad = NextScene;

        switch (GameManager.Instance.CurrentGameMode)
        {
            case GameMode.LevelMode:
                SceneToLoad = NextScene;
                break;
            case GameMode.SurvivalMode:
                SceneToLoad = SurvivalModeScene;
                break;
            default:
                break;
        }

        if (EnableLoadingScreen)
        {          
            // The loading screen reads this to know which scene to load.
            GameManager.Instance.NextSceneToLoad = SceneToLoad; //Set Loading Screen Next Scene
            Fader.Instance.FadeIn(FadeDuration).LoadLevel(Scenes.LoadingScreen.ToString()).FadeOut(FadeDuration);
        }
        else
        {
            Fader.Instance.FadeIn(FadeDuration).LoadLevel(SceneToLoad.ToString()).FadeOut(FadeDuration);
        }
    }


    public void Disconnect()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            // A master client alone in the room sets both TTLs to zero and closes and hides the
            // room before leaving, so random joins no longer match it.
            if (PhotonNetwork.CurrentRoom.PlayerCount == 1)
            {
                PhotonNetwork.CurrentRoom.PlayerTtl = 0;
                PhotonNetwork.CurrentRoom.EmptyRoomTtl = 0;
                PhotonNetwork.CurrentRoom.IsOpen = false;
                PhotonNetwork.CurrentRoom.IsVisible = false;
            }
        }
        // Stops the once-per-second countdown started in OnJoinedRoom.
        CancelInvoke("WaitForPlayers");
        PhotonNetwork.Disconnect();
    }

    IEnumerator HideServerPanel(float sec)
    {
        yield return new WaitForSeconds(sec);
        ServerPanel.SetActive(false);
    }

    public override void OnMasterClientSwitched(Player newMasterClient)
    {
    }

    public void ConnectServer()
    {
        // When not connected, OnConnectedToMaster joins a random room once the connection is up;
        // when already connected, a random room is joined directly.
        if (!PhotonNetwork.IsConnected)
        {
            PhotonNetwork.ConnectUsingSettings();
            _TimeText.text = "CONNECTING...";
        }
        else
        {
            JoinRandomRoom();
        }
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        _TimeText.text = "DISCONNECTED \n RETURNING TO MAINMENU...";
        // Hides the server panel after 5 seconds, leaving the message visible until then.
        StartCoroutine(HideServerPanel(5));
    }

    public override void OnConnectedToMaster()
    {
        _TimeText.text = "CONNECTED, JOINING ROOM...";
        PhotonNetwork.JoinRandomRoom();
    }

    public void JoinRandomRoom()
    {
        PhotonNetwork.JoinRandomRoom();
    }

    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        RoomOptions ro = new RoomOptions();
        ro.MaxPlayers = MaxPlayersPerRoom;

        // A null room name lets the Photon server assign one; the creator becomes master client,
        // and OnJoinedRoom then runs for it.
        PhotonNetwork.CreateRoom(null, ro, null);
    }

    public override void OnJoinedRoom()
    {
        if (PhotonNetwork.IsMasterClient)
        {
        
            // Only the master client resets the countdown to 30 seconds and publishes it as
            // StartTime.
            timetostart = 30;
            if (!_roomprops.ContainsKey("StartTime"))
            {
                _roomprops.Add("StartTime", timetostart);
            }
            else
            {
                _roomprops["StartTime"] = timetostart;
            }
            PhotonNetwork.CurrentRoom.SetCustomProperties(_roomprops);
        }
        // Every client, master or not, starts calling WaitForPlayers locally after 1 second and
        // then once every second.
        InvokeRepeating("WaitForPlayers", 1, 1);
        PhotonView.Get(this).RPC("WaitForPlayers",RpcTarget.MasterClient);
    }
    public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
    {
        base.OnRoomPropertiesUpdate(propertiesThatChanged);
    }


    [PunRPC]
    void WaitForPlayers()
    {
        // The property holds a boxed float, so this cast depends on StartTime always being written
        // as a float, as every write in this class does.
        timetostart = (float)PhotonNetwork.CurrentRoom.CustomProperties["StartTime"];

        if (PhotonNetwork.IsMasterClient)
        {
            // Counting down by whole seconds from 30 lands exactly on 0, so the equality check
            // below is reached after 30 ticks.
            if (timetostart > 0)
            {
                timetostart -= 1F;
              
            }
            else if(timetostart == 0)
            {
                if (PhotonNetwork.CurrentRoom.PlayerCount == 1)
                {
                    changelevel = false;
                    // Alone at zero, the master adds another 30 seconds and keeps waiting.
                    timetostart += 30;
                }
                else
                {
                    changelevel = true;
                    // CancelInvoke with no name stops every repeating invoke on this behaviour,
                    // which ends the countdown before the level loads.
                    CancelInvoke();
                }
           

                if (PhotonNetwork.CurrentRoom.PlayerCount >= 2 && changelevel)
                {
                    PhotonNetwork.CurrentRoom.IsVisible = false;
                    PhotonNetwork.CurrentRoom.IsOpen = false;
                    PhotonNetwork.AutomaticallySyncScene = true;
                    PhotonNetwork.LoadLevel("GamePlay");
                }
            }

            // Republishing the value lets the other clients read it on their next tick.
            _roomprops["StartTime"] = timetostart;
            PhotonNetwork.CurrentRoom.SetCustomProperties(_roomprops);

        }

        // changelevel is only set on the master, so other clients keep showing the waiting text
        // with the shared countdown.
        if (!changelevel)
        {
            _TimeText.text = "WAITING FOR PLAYERS..." + timetostart.ToString() + "\nPLAYERS JOINED: " + PhotonNetwork.CurrentRoom.PlayerCount;
        }
        else
        {
            _TimeText.text = "SERVER IS CHANGING LEVEL...";
        }
    }
}
