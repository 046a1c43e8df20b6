/*
 * Builds the game's world in code. Start empties the engine and Photon, makes the prefabs and
 * registers one builder method per scene, then loads MainMenu. Each builder makes its objects with
 * Obj, Txt and Btn and wires button clicks straight to methods of the scene's main component. It
 * then fills that component's fields by name through Set. The prefabs must exist before any scene
 * builder runs, because GamePlay looks them up by name in Engine.Prefabs.
 */
using System;
using System.Linq;
using System.Reflection;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The engine's part: builds the four scenes and the prefabs in code, as the scene files would hold them
/// (art and sound are blank placeholders), with serialized fields set before Awake.
/// </summary>
public static class GameScenes
{
    /// <summary>A fresh start: the engine and Photon emptied, then MainMenu loaded and its first frame run.</summary>
    public static void Start(string saveFolder = null)
    {
        // Both resets come first, so a second Start begins from nothing rather than adding to the
        // previous session's objects and rooms.
        Engine.Reset();
        PhotonNetwork.Reset();
        // The save folder redirects persistentDataPath, which GDK_SaveLoad combines with
        // progress.json.
        if (saveFolder != null) Application.persistentDataPath = saveFolder;
        Prefabs();
        // The registered names must equal the Scenes member names, because a scene is asked for by
        // turning a Scenes value into text.
        Engine.RegisterScene("MainMenu", MainMenu);
        Engine.RegisterScene("LevelSelection", LevelSelection);
        Engine.RegisterScene("LoadingScreen", LoadingScreen);
        Engine.RegisterScene("GamePlay", GamePlay);
        Engine.Load("MainMenu");
        Engine.Frame();
    }

    static void Prefabs()
    {
        var ragDoll = Engine.Prefab("RagDoll", go => { });
        foreach (var ball in new[] { "SmallBall", "BigBall" })
            Engine.Prefab(ball, go => { go.AddComponent<PhotonView>(); go.AddComponent<Rigidbody>(); });
        Engine.Prefab("Player", go =>
        {
            go.tag = "Player";
            go.AddComponent<PhotonView>();
            go.AddComponent<Collider>();
            var camera = Obj("Camera", go).AddComponent<Camera>();
            var body = Obj("Body", go).AddComponent<SkinnedMeshRenderer>();
            Txt("NameTag", go);
            // The control is added after the Camera and Body children so both exist when its
            // fields are assigned; playerScripts and render are private, hence Set.
            var control = go.AddComponent<PlayerNetworkControl>();
            control.RagDoll = ragDoll;
            control._Camera = camera;
            Set(control, "playerScripts", new MonoBehaviour[] { go.AddComponent<ColliderScript>() }, "render", body);
        });
    }

    static void MainMenu()
    {
        var sfx = Obj("SFXController").AddComponent<GDK_SFXController>();
        // Clips are made in SoundType's declaration order, so GDK_SFXController's Clips[(int)type]
        // finds the matching one: ButtonPressed is 2, the third clip.
        Set(sfx, "Clips", Enum.GetNames(typeof(SoundType)).Select(n => new AudioClip { name = n }).ToArray());
        var root = Obj("MainMenu");
        root.AddComponent<PhotonView>();
        var menu = root.AddComponent<GDK_MainMenu>();
        var settings = Obj("SettingsScreen", root);
        Btn("CloseSettings", settings, menu.CloseSettingsScreen);
        Btn("Privacy", settings, menu.PrivacyDialogue);
        Btn("RemoveAds", settings, menu.RemoveAds);
        Btn("Restore", settings, menu.RestorePurchases);
        Btn("Reset", settings, menu.ResetGame);
        var exit = Obj("ExitScreen", root);
        Btn("Yes", exit, menu.ExitGame);
        Btn("No", exit, menu.CloseExitScreen);
        var input = Obj("UsernameInput", root);
        var field = Obj("UsernameField", input).AddComponent<InputField>();
        field.onValueChanged.AddListener(text => menu.ValidateInput());
        var save = Btn("SaveButton", input, menu.SetUserName);
        // The save button starts non-interactable, so the click command refuses it until something
        // sets interactable back to true.
        save.interactable = false;
        var close = Btn("GamerTagCloseButton", input, () => input.SetActive(false));
        var gamerTag = Txt("GamerTag", root);
        Btn("EditName", root, menu.EditGamerTag);
        Btn("Settings", root, menu.OpenSettingsScreen);
        Btn("Exit", root, menu.OpenExitScreen);
        Btn("Share", root, menu.ShareGame);
        Btn("Rate", root, menu.RateGame);
        Btn("Like", root, menu.LikeUs);
        Btn("MoreGames", root, menu.OpenMoreGames);
        Btn("Survival", root, menu.PlaySurvivalMode);
        // ServerPanel starts inactive, and the command lookup skips objects that are not active in
        // the hierarchy, so Close inside it can't be clicked until Play shows the panel.
        var server = Obj("ServerPanel", root, false);
        Btn("Play", root, () => { server.SetActive(true); menu.ConnectServer(); });
        // Field names must match the GDK_MainMenu fields exactly; GamerTagCloseButton takes the
        // button's GameObject, while Close takes the Button itself.
        Set(menu, "NextScene", Scenes.LevelSelection, "EnableLoadingScreen", true, "EnableSurvivalMode", true,
            "SurvivalModeScene", Scenes.LevelSelection, "ShareMessage", "Knock your friends off the platform!",
            "SettingsScreen", settings, "ExitScreen", exit, "UsernameInput", input, "UsernameField", field,
            "SaveButton", save, "GamerTag", gamerTag, "GamerTagCloseButton", close.gameObject, "ServerPanel", server,
            "_TimeText", Txt("TimeText", server), "DialogueBox", Obj("DialogueBox", server), "Close", Btn("Close", server, menu.Disconnect));
    }

    static void LevelSelection()
    {
        var root = Obj("LevelSelection");
        var selection = root.AddComponent<GDK_LevelSelection>();
        var panel = Obj("LevelsPanel", root);
        // Twelve buttons, Level1 to Level12, each with a child Text named Text and no click
        // listener of its own.
        for (int i = 1; i <= 12; i++) Txt("Text", Btn("Level" + i, panel, null).gameObject);
        var highlight = Obj("HighlightState", root);
        highlight.AddComponent<RectTransform>();
        var info = Obj("InfoPanel", root);
        Btn("Next", root, selection.NextButton);
        Btn("Back", root, selection.BackButton);
        // LevelInfo has twelve entries, one per level button: entry 0 reads "Level 1: stay on the
        // platform".
        Set(selection, "PreviousScene", Scenes.MainMenu, "NextScene", Scenes.GamePlay, "EnableLoadingScreen", true,
            "EnableLevelInfo", true, "EnableDynamicLabels", true, "LevelsPanel", panel, "HighlightState", highlight,
            "InfoPanel", info, "InfoText", Txt("InfoText", info),
            "LevelInfo", Enumerable.Range(1, 12).Select(i => "Level " + i + ": stay on the platform").ToArray());
    }

    static void LoadingScreen()
    {
        var root = Obj("LoadingScreen");
        var screen = root.AddComponent<GDK_LoadingScreen>();
        Set(screen, "DelayTime", 1f, "LoadingBar", Obj("LoadingBar", root).AddComponent<Image>());
    }

    static void GamePlay()
    {
        var zone = Obj("FallZone");
        var trigger = zone.AddComponent<Collider>();
        trigger.isTrigger = true;
        zone.AddComponent<PhotonView>();
        var sound = zone.AddComponent<AudioSource>();
        var room = zone.AddComponent<RoomManager>();
        var lobbyCamera = Obj("LobbyCamera");
        lobbyCamera.AddComponent<Camera>();
        var canvas = Obj("Canvas");
        var options = Obj("OptionPanel", canvas, false);
        Btn("Resume", options, () => options.SetActive(false));
        Btn("Leave", options, room.disconnecttheplayer);
        var disconnect = Obj("DisconnectPanel", canvas, false);
        Btn("Lobby", disconnect, room.disconnecttheplayer);
        Btn("Options", canvas, room.ShowDisconnectPanel);
        // Nine player spawn points on a circle of radius 2; the Player prefab is the one made in
        // Start.
        Set(room, "playerPrefab", Engine.Prefabs["Player"], "spawnPoint", Points("SpawnPoint", 9, 2), "_lobbyCamera", lobbyCamera,
            "optionpanel", options, "disconnectpanel", disconnect, "ColliderObj", trigger, "_sound", sound,
            "_win", new AudioClip { name = "Win" }, "_lose", new AudioClip { name = "Lose" },
            "_playersLeft", Txt("PlayersLeft", canvas), "_TimeText", Txt("TimeText", canvas), "_GameStateText", Txt("GameState", canvas));
        var launcher = Obj("Launcher");
        launcher.AddComponent<PhotonView>();
        var gamePlay = launcher.AddComponent<GamePlay>();
        gamePlay.Cone = Obj("Cone");
        gamePlay.SceneObject = new[] { Engine.Prefabs["SmallBall"], Engine.Prefabs["BigBall"] };
        gamePlay.Spawnpoint = Points("BallSpawn", 4, 10);
        gamePlay._roomManager = room;
    }

    /// <summary>
    /// Spreads count points evenly on a horizontal circle at height 5, named from 1. With 9 points
    /// and radius 2, SpawnPoint1 sits at (2, 5, 0) and each next point turns 40 degrees.
    /// BallSpawn's four points at radius 10 land near (10, 5, 0), (0, 5, 10) and so on.
    /// </summary>
    static Transform[] Points(string name, int count, float radius) => Enumerable.Range(0, count).Select(i =>
    {
        var point = Obj(name + (i + 1)).transform;
        point.position = new Vector3(radius * (float)Math.Cos(i * 2 * Math.PI / count), 5, radius * (float)Math.Sin(i * 2 * Math.PI / count));
        return point;
    }).ToArray();

    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // A null parent leaves the object at the root, which is where the show command starts its
        // walk.
        go.transform.SetParent(parent?.transform);
        go.SetActive(active);
        return go;
    }

    static Text Txt(string name, GameObject parent) => Obj(name, parent).AddComponent<Text>();

    static Button Btn(string name, GameObject parent, UnityAction click)
    {
        var button = Obj(name, parent).AddComponent<Button>();
        // A null click leaves the button without a listener, as for the level buttons.
        if (click != null) button.onClick.AddListener(click);
        return button;
    }

    /// <summary>Sets serialized fields, private ones too, from name and value pairs.</summary>
    public static void Set(object component, params object[] fields)
    {
        // Names sit at even indexes with their values right after them, so an odd count throws on
        // the missing value. A name with no such field makes GetField return null and the call
        // throws, and so does a value of the wrong type.
        for (int i = 0; i < fields.Length; i += 2)
            component.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
    }
}
