/*
 * Drives a match through Commands and Engine frames: joining and the waiting countdown, leaving,
 * the two-minute round and its end, a joined room's clock, the launcher's shots, and which copy of
 * a player reacts to the fall zone. Photon room state such as StartTime is set directly to reach a
 * case without waiting for it.
 */
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MatchTests : GameTest
{
    /// <summary>
    /// The waiting text spans lines, so newlines become spaces and one string can be compared.
    /// </summary>
    static string Countdown() => TextOf("TimeText").Replace("\n", " ");

    [Fact]
    public void PlayConnectsCreatesARoomAndCountsDownUntilASecondPlayerIsThere()
    {
        Named("Alice");
        Run("click Play");
        Assert.True(Active("ServerPanel"));
        Assert.Equal("CONNECTED, JOINING ROOM...", Countdown());
        Run("wait 0.1");
        Assert.True(PhotonNetwork.IsMasterClient);
        Assert.Equal("WAITING FOR PLAYERS...29 PLAYERS JOINED: 1", Countdown());
        // Alone in the room, the count shows 29 at 0.1 s, reaches 0 at 29.1 s, and one second
        // later starts over at 30.
        Run("wait 29");
        Assert.Equal("WAITING FOR PLAYERS...0 PLAYERS JOINED: 1", Countdown());
        Run("wait 1");
        Assert.Equal("WAITING FOR PLAYERS...30 PLAYERS JOINED: 1", Countdown());

        // With a second player the count still runs to 0, and one second later the round's scene
        // loads and the room closes.
        Run("join Bob", "wait 30");
        Assert.Equal("WAITING FOR PLAYERS...0 PLAYERS JOINED: 2", Countdown());
        Run("wait 1");
        Assert.Equal("GamePlay", Engine.Scene);
        Assert.False(PhotonNetwork.CurrentRoom.IsOpen || PhotonNetwork.CurrentRoom.IsVisible);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CloseDisconnectsStopsTheCountdownAndHidesTheServerPanel(bool inAnotherPlayersRoom)
    {
        // A room that is already open with a StartTime makes Play join it as a client that is not
        // the master.
        if (inAnotherPlayersRoom) Room.Open("Carol").CustomProperties["StartTime"] = 30f;
        Named("Alice");
        Run("click Play", "wait 0.1", "click Close");
        Assert.False(PhotonNetwork.IsConnected);
        Run("wait 5");
        Assert.False(Active("ServerPanel"));
        // Engine.Run logs a script's exception by its type name, so a thrown
        // NullReferenceException or the like would show here.
        Assert.DoesNotContain("Exception", Log.ToString());
    }

    [Fact]
    public void TheRoundCountsDownFrom120AndEndsWellPlayed()
    {
        StartRound();
        Run("wait 3");
        Assert.Equal("01:59", TextOf("TimeText"));
        Assert.Equal("Alice", Find("Player(Clone)").GetComponentInChildren<UnityEngine.UI.Text>().text);
        Run("wait 119");
        Assert.Equal("00:00", TextOf("TimeText"));
        Assert.Equal("WELL PLAYED", TextOf("GameState"));
        Assert.Contains("Sound: Win", Log.ToString());
        Assert.Contains("Ads: ShowAdvertisement(3, GamePlay)", Log.ToString());
        Assert.True(Active("DisconnectPanel"));
    }

    [Fact]
    public void AClientThatIsNotTheMasterShowsTheRoomsTime()
    {
        Room.Open("Carol").CustomProperties["StartTime"] = 75f;
        Named("Alice");
        Run("click Play", "wait 0.1");
        Assert.False(PhotonNetwork.IsMasterClient);
        // The scene is loaded directly rather than through the countdown; the room's StartTime of
        // 75 then shows as 01:15.
        SceneManager.LoadScene("GamePlay");
        Run("wait 3.1");
        Assert.Equal("01:15", TextOf("TimeText"));
    }

    [Fact]
    public void KnockedOutGivesGameOverAndLobbyReturnsToTheMainMenu()
    {
        StartRound();
        Run("wait 2.1", "click Options");
        Assert.True(Active("OptionPanel"));
        Run("click Resume", "hit Player(Clone) FallZone");
        Assert.Equal("GAMEOVER", TextOf("GameState"));
        Assert.False(Find("Player(Clone)").activeSelf);
        Assert.True(Active("DisconnectPanel"));
        Assert.Contains("Sound: Lose", Log.ToString());
        Run("wait 121");
        Assert.Equal("00:00", TextOf("TimeText"));
        Assert.Equal("GAMEOVER", TextOf("GameState"));
        Assert.DoesNotContain("Sound: Win", Log.ToString());
        Run("click Lobby");
        Until(() => Engine.Scene == "MainMenu");
        Assert.False(PhotonNetwork.IsConnected);
    }

    static GameObject[] Balls() => Engine.Objects.Where(o => o.name.EndsWith("Ball(Clone)")).ToArray();

    /// <summary>
    /// Counts frames until the number of balls changes, that is, until the next shot.
    /// </summary>
    static int FramesToNextShot()
    {
        int count = Balls().Length, frames = 0;
        while (Balls().Length == count) { Engine.Frame(); frames++; }
        return frames;
    }

    [Fact]
    public void TheLauncherFiresBallsTowardTheConeFasterAsTheClockRunsDown()
    {
        StartRound();
        Run("wait 12");
        Assert.Equal("01:50", TextOf("TimeText"));
        Assert.Empty(Balls());
        foreach (var (clock, delay) in new[] { (100f, 3f), (60f, 2.5f), (20f, 2f) })
        {
            PhotonNetwork.CurrentRoom.CustomProperties["StartTime"] = clock;
            // The first call lines up with a shot after StartTime changes, so the second measures
            // one full gap, compared to one decimal place.
            FramesToNextShot();
            Assert.Equal(delay, FramesToNextShot() * Engine.FrameTime, 1);
        }
        var ball = Balls().Last();
        var start = ball.transform.position;
        Assert.Contains(Get<GamePlay>("Launcher").Spawnpoint, p => p.position.Equals(start));
        var velocity = ball.GetComponent<Rigidbody>().velocity;
        // The vertical speed divided by the height up to the cone gives the launch factor, and the
        // horizontal speed must be minus x times it: a spawn point at x = 2 with a factor of 1000
        // gives -2000.
        float power = velocity.y / (Find("Cone").transform.position.y - start.y);
        Assert.InRange(power, 800, 1500);
        Assert.Equal(-start.x * power, velocity.x, 1);
    }

    [Fact]
    public void OnlyTheOwnerHidesItsBodyAndLosesInTheFallZoneAndOnlyRemoteCopiesTurnOffCameraAndScripts()
    {
        StartRound();
        Run("wait 2.1");
        var mine = Find("Player(Clone)").GetComponent<PlayerNetworkControl>();
        var remote = Object.Instantiate(Engine.Prefabs["Player"], new Vector3(), Quaternion.identity).GetComponent<PlayerNetworkControl>();
        // Owned by another joined player, this copy acts as a remote one; the one-frame wait lets
        // Start run on it.
        remote.GetComponent<PhotonView>().Owner = PhotonNetwork.CurrentRoom.Join("Dana");
        Run("wait 0.02");
        Assert.False(mine.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
        Assert.True(mine._Camera.gameObject.activeSelf && mine.GetComponent<ColliderScript>().enabled);
        Assert.True(remote.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
        Assert.False(remote._Camera.gameObject.activeSelf || remote.GetComponent<ColliderScript>().enabled);
        Find("FallZone").SendMessage("OnTriggerEnter", remote.GetComponent<Collider>());
        Assert.Equal("", TextOf("GameState"));

        mine.gameObject.SendMessage("OnTriggerEnter", Get<Collider>("FallZone"));
        // The owner's copy writes into a sending stream, and the remote copy reads those bytes as
        // the network would carry them.
        var sent = new PhotonStream(true, null);
        mine.OnPhotonSerializeView(sent, new PhotonMessageInfo());
        remote.OnPhotonSerializeView(new PhotonStream(false, sent.ToArray()), new PhotonMessageInfo());
        Assert.True((bool)Field(remote, "playerAliveStatus"));
    }
}
