using UnityEngine;

/// <summary>
/// The session's state across scenes. Made on first use and kept across scene loads.
/// </summary>
public class GameManager : MonoBehaviour
{
    private static GameManager instance;

    public Scenes NextSceneToLoad;
    public Scenes SessionStartScene;
    public int CurrentLevel;
    public GameMode CurrentGameMode;
    // True until the first main menu, which skips its full ads once.
    public bool FirstLaunch = true;
    private bool Initialized;

    public static GameManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("GameManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<GameManager>();
            }
            return instance;
        }
    }

    // The save is loaded once, before the menus read it.
    public void InitializeGame()
    {
        if (!Initialized)
        {
            Initialized = true;
            SaveData.Instance = new SaveData();
            GDK_SaveLoad.LoadProgress();
        }
    }

    public bool IsSFXControllerAvailable()
    {
        return GDK_SFXController.Instance != null;
    }
}
