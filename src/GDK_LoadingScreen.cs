/*
 * Loads the scene stored in GameManager.NextSceneToLoad in the background while showing native ads
 * and filling LoadingBar. The StartLevelLoad coroutine waits DelayTime, then starts the async load
 * with activation held back. Update eases the bar toward the load's progress and, once the bar is
 * nearly full and the load is ready, starts ActivateLevel a single time; that coroutine fades,
 * lets the scene activate and hides the native ad.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GDK_LoadingScreen : MonoBehaviour
{

    [VerticalGroup("MainMenu", PaddingTop = 5, PaddingBottom = 5)]
    [BoxGroup("MainMenu/Scene Settings")]
    [SerializeField]
    private float DelayTime;

    [FoldoutGroup("UI References")]
    [SerializeField]
    private Image LoadingBar;

    //Private Fields
    private bool EnableAd;
    private AdTypes AdType;
    private int SequenceID;
    private float FadeDuration = 0.5f;
    private AsyncOperation Async;
    /// <summary>
    /// Guards ActivateLevel so Update starts it only once.
    /// </summary>
    private bool LevelLoadComplete;
    private Scenes CurrentScene;

    #region Initialization
    //Awake is called when the script instance is being loaded.
    void Awake()
    {
        InitializeAds();
    }
    //Start is called before the first frame update
    void Start()
    {
        InitializeScene();
        StartCoroutine(StartLevelLoad());
    }

    //Initialize ads for current scene
    void InitializeAds()
    {
        CurrentScene = Scenes.LevelSelection;
        AdType = GDKSettings.GetCurrentSceneAdType(CurrentScene);
        SequenceID = GDKSettings.GetCurrentSceneSequenceID(CurrentScene);
        EnableAd = GDKSettings.GetCurrentSceneAdStatus(CurrentScene);
        AdsManager.ShowRavenNativeAd();
        AdsManager.ShowNativeAd(SequenceID);
    }
    //Initialize current scene setup
    void InitializeScene()
    {
        FadeDuration = GDKSettings.GetFadeDuration();
        LoadingBar.fillAmount = 0f;

        if (GameManager.Instance.IsSFXControllerAvailable())
        {
            GDK_SFXController.Instance.PlayMusicLoop(SoundType.MenusMusic);
        }
    }
    #endregion

    //Update is called every frame, if the MonoBehaviour is enabled.
    void Update()
    {
        // Async is null until DelayTime has passed, and isDone stays false while activation is
        // held back, so this runs every frame until the scene switches.
        if(Async != null && !Async.isDone)
        {
            if (LoadingBar.fillAmount < 0.8f)
            {
                // Lerping by Time.deltaTime closes about 1.6% of the gap per frame at 60 fps.
                // Unity caps progress at 0.9 while activation is disallowed, so the bar can still
                // climb past 0.8.
                LoadingBar.fillAmount = Mathf.Lerp(LoadingBar.fillAmount, Async.progress, Time.deltaTime);
            }
            else if (LoadingBar.fillAmount >= 0.8f && LoadingBar.fillAmount != 1)
            {
                LoadingBar.fillAmount = Mathf.Lerp(LoadingBar.fillAmount, 1, Time.deltaTime * 5f);

                // 0.9 is the progress Unity reports when loading has finished but activation is
                // still waiting.
                if (LoadingBar.fillAmount >= 0.98f && Async.progress >= 0.9f && !LevelLoadComplete)
                {
                    LevelLoadComplete = true;
                    StartCoroutine(ActivateLevel());
                }
            }
        }
    }

    #region Coroutines
    IEnumerator StartLevelLoad()
    {
        yield return new WaitForSeconds(DelayTime);

        Async = SceneManager.LoadSceneAsync(GameManager.Instance.NextSceneToLoad.ToString());
        Async.allowSceneActivation = false;

        yield return Async;
    }

    IEnumerator ActivateLevel()
    {
        if(GameManager.Instance.NextSceneToLoad.Equals(Scenes.GamePlay) && GameManager.Instance.IsSFXControllerAvailable())
        {
            GDK_SFXController.Instance.CrossFadeMusicLoop(SoundType.GamePlayMusic);
        }

        Fader.Instance.FadeIn(FadeDuration);
        // Waits for the fade plus 0.2 s so the screen is covered before the new scene activates.
        yield return new WaitForSeconds(FadeDuration + 0.2f);

        Async.allowSceneActivation = true;

        AdsManager.HideRavenNativeAd();
        Fader.Instance.FadeOut(FadeDuration);
    }
    #endregion
}
