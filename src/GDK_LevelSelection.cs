/*
 * Drives the level-select screen. On start it reads the playable-level count, lock mode and fade
 * time from GDKSettings, numbers every Button under LevelsPanel from 1 upward, and wires each
 * button to SelectLevel. SelectLevel records the choice in GameManager, shows that level's
 * LevelInfo text and calls SwitchLevelState, which moves the single HighlightState object onto the
 * chosen button and disables buttons outside the unlocked range. NextButton and BackButton fade to
 * another scene, and they share one flag so only the first press on this screen loads anything.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GDK_LevelSelection : MonoBehaviour
{
 
    [VerticalGroup("LevelSelection", PaddingTop = 5)]
    [BoxGroup("LevelSelection/Scene Settings")]
    [SerializeField]
    private Scenes PreviousScene;
    [BoxGroup("LevelSelection/Scene Settings")]
    [SerializeField]
    private Scenes NextScene;
    [BoxGroup("LevelSelection/Scene Settings")]
    [SerializeField]
    private bool EnableLoadingScreen;
    [BoxGroup("LevelSelection/Scene Settings")]
    [SerializeField]
    private bool EnableLevelInfo;
    [BoxGroup("LevelSelection/Scene Settings")]
    [SerializeField]
    private bool EnableDynamicLabels;

    [VerticalGroup("UI", PaddingTop = 5)]
    [FoldoutGroup("UI/UI References")]
    [SerializeField]
    private GameObject LevelsPanel;
    [FoldoutGroup("UI/UI References")]
    [SerializeField]
    private GameObject HighlightState;
    [FoldoutGroup("UI/UI References")]
    [SerializeField]
    private GameObject InfoPanel;
    [FoldoutGroup("UI/UI References")]
    [SerializeField]
    private Text InfoText;

    [VerticalGroup("LevelInfo", PaddingTop = 5)]
    [ListDrawerSettings(Expanded = false, ShowIndexLabels = true, DraggableItems = false, ShowPaging = true, NumberOfItemsPerPage = 10)]
    [Multiline]
    [ShowIf("EnableLevelInfo", true)]
    [SerializeField]
    private string[] LevelInfo;

    //Private Fields
    private bool EnableAd;
    private AdTypes AdType;
    private int SequenceID;
    private float FadeDuration = 0.5f;
    /// <summary>
    /// The 10 is only a default; InitializeScene replaces it from GDKSettings before any level is
    /// selected.
    /// </summary>
    private int PlayableLevels = 10;
    private bool LockLevels;
    private Scenes CurrentScene;
    /// <summary>
    /// Set by the first NextButton or BackButton press and never cleared here, so later presses on
    /// this screen are ignored while the fade and load run.
    /// </summary>
    private bool StartLoadNextScene;
    private List<Button> LevelButtons = new List<Button>();

    //Awake is called when the script instance is being loaded.
    void Awake()
    {
        // Runs in Awake so that InitializeAds sets CurrentScene before Start reports it through
        // SceneLoadEvent.
        GameManager.Instance.InitializeGame();
        AdsManager.DestroyIcon();
        InitializeAds();
    }
    //Start is called before the first frame update
    void Start()
    {
        // InitializeScene must run first, because InitializeLevels and SwitchLevelState read
        // PlayableLevels and LockLevels, and selection moves and shows HighlightState.
        InitializeScene();
        InitializeLevels();

        if (GameManager.Instance.IsSFXControllerAvailable())
        {
            GDK_SFXController.Instance.PlayMusicLoop(SoundType.MenusMusic);
        }

        AdsManager.SceneLoadEvent(CurrentScene.ToString());
    }

    //Initialize ads for current scene
    void InitializeAds()
    {
        CurrentScene = Scenes.LevelSelection;
        AdType = GDKSettings.GetCurrentSceneAdType(CurrentScene);
        SequenceID = GDKSettings.GetCurrentSceneSequenceID(CurrentScene);
        EnableAd = GDKSettings.GetCurrentSceneAdStatus(CurrentScene);
        AdsManager.ShowAds(SequenceID, EnableAd, AdType, CurrentScene);
    }
    //Initialize current scene setup
    void InitializeScene()
    {
        PlayableLevels = GDKSettings.GetPlayableLevels();
        LockLevels = GDKSettings.GetLevelLockStatus();
        FadeDuration = GDKSettings.GetFadeDuration();
        HighlightState.SetActive(false);

        if (EnableLevelInfo)
        {
            InfoPanel.SetActive(true);
        }
        else
        {
            InfoPanel.SetActive(false);
        }
    }
    //Initialize Level list
    void InitializeLevels()
    {
        // Buttons come back in hierarchy order, active ones only since includeInactive is not
        // passed, and each is renamed to its 1-based position, so the third becomes "3".
        Button[] buttons = LevelsPanel.transform.GetComponentsInChildren<Button>();
        for (int c = 0; c < buttons.Length; c++)
        {
            buttons[c].gameObject.name = (c + 1).ToString();
            LevelButtons.Add(buttons[c]);
        }

        // Sorting by the parsed names keeps the hierarchy order just assigned; int.Parse cannot
        // fail here because every name was set from an integer above.
        LevelButtons = LevelButtons.OrderBy(x => int.Parse(x.gameObject.name)).ToList();

        for (int i = 0; i < LevelButtons.Count; i++)
        {
            // Declared inside the loop so each listener lambda captures its own number; capturing
            // i instead would give every button the loop's final value.
            int Level = i + 1;

            if (EnableDynamicLabels) //Setup dynamic label for locked and unlocked levels
            {
                LevelButtons[i].GetComponentInChildren<Text>().text = Level.ToString();
                LevelButtons[i].GetComponentInChildren<Text>().enabled = true;
            }
            else //Deactivate locked and unlocked levels
            {
                LevelButtons[i].GetComponentInChildren<Text>().enabled = false;
            }

            LevelButtons[i].onClick.AddListener(() => SelectLevel(Level));

            if (GameManager.Instance.IsSFXControllerAvailable())
            {
                LevelButtons[i].onClick.AddListener(() => GDK_SFXController.Instance.PlaySingleSFX(SoundType.ButtonPressed));
            }

            // Each call reruns SwitchLevelState over all buttons and overwrites
            // GameManager.CurrentLevel; only the selection made after this loop remains.
            SelectLevel(Level);
        }

        if(LockLevels)
        {
            // With locking, the saved level is clamped to the playable count: a save at level 12
            // with 10 playable levels selects level 10.
            if (SaveData.Instance.Level > PlayableLevels)
            {
                SelectLevel(PlayableLevels);
            }
            else
            {
                SelectLevel(SaveData.Instance.Level);
            }
        }
        else
        {
            SelectLevel(1);
        } 

    }

    //Select level to play
    void SelectLevel(int Level)
    {
        GameManager.Instance.CurrentLevel = Level;
        // Level is 1-based, so with level info on, LevelInfo must have at least as many entries as
        // the highest level that can be selected, or this throws.
        if (EnableLevelInfo)
        {
            InfoText.text = LevelInfo[Level - 1];
        }

        SwitchLevelState(Level);
    }

    //Switch level state between highlight , locked or unlocked
    void SwitchLevelState(int Level)
    {
        // Only one of the two blocks below runs, since LockLevels does not change during the loop.
        // A button is unlocked when its 0-based index is below PlayableLevels and, with locking,
        // also below SaveData.Level; saved level 3 with 10 playable unlocks indices 0 to 2.
        for (int i = 0; i < LevelButtons.Count; i++)
        {
            //Enable all playable levels from Playable Levels Setting
            if (!LockLevels)
            {
                if (i < PlayableLevels)
                {
                    // The chosen button gets the highlight and keeps whatever interactable state
                    // it already had; the other unlocked buttons are made interactable.
                    if (i == Level - 1)
                    {
                        HighlightState.SetActive(true);
                        // HighlightState is one shared object reparented onto the chosen button;
                        // zero offsetMin and offsetMax pin its edges to its anchors inside that
                        // button.
                        HighlightState.transform.SetParent(LevelButtons[i].gameObject.transform);
                        HighlightState.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                        HighlightState.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                    }
                    else
                    {
                        LevelButtons[i].interactable = true;
                    }
                }
                else //Deactivate Locked levels
                {
                    // Locked buttons are disabled and their label hidden, overriding the label
                    // setup done in InitializeLevels.
                    LevelButtons[i].interactable = false;
                    LevelButtons[i].GetComponentInChildren<Text>().enabled = false;
                }
            }

            if(LockLevels)
            {
                if (i < SaveData.Instance.Level && i < PlayableLevels)
                {
                    if (i == Level - 1)
                    {
                        HighlightState.SetActive(true);
                        HighlightState.transform.SetParent(LevelButtons[i].gameObject.transform);
                        HighlightState.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                        HighlightState.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                    }
                    else
                    {
                        LevelButtons[i].interactable = true;
                    }
                }
                else //Deactivate Locked levels
                {
                    LevelButtons[i].interactable = false;
                    LevelButtons[i].GetComponentInChildren<Text>().enabled = false;
                }
            }
          
        }
    }

    void ButtonPressed()
    {
        if (GameManager.Instance.IsSFXControllerAvailable())
        {
            GDK_SFXController.Instance.PlaySingleSFX(SoundType.ButtonPressed);
        }
    }

    public void NextButton()
    {
        if(!StartLoadNextScene)
        {
            StartLoadNextScene = true;
            GameManager.Instance.SessionStartScene = CurrentScene;
            ButtonPressed();

            if (EnableLoadingScreen)
            {
                // The loading screen reads NextSceneToLoad from GameManager to know which scene to
                // load in the background.
                GameManager.Instance.NextSceneToLoad = NextScene;
                Fader.Instance.FadeIn(FadeDuration).LoadLevel(Scenes.LoadingScreen.ToString()).FadeOut(FadeDuration);
            }
            else
            {
                Fader.Instance.FadeIn(FadeDuration).LoadLevel(NextScene.ToString()).FadeOut(FadeDuration);
            }
        }      
    }

    public void BackButton()
    {
        if (!StartLoadNextScene)
        {
            // Shares StartLoadNextScene with NextButton, so once either is pressed the other does
            // nothing.
            ButtonPressed();
            StartLoadNextScene = true;
            LoadPreviousScene();
        }
    }

    void LoadPreviousScene()
    {
        Fader.Instance.FadeIn(FadeDuration).LoadLevel(PreviousScene.ToString()).FadeOut(FadeDuration);
    }
}
