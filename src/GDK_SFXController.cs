using System.Collections;
using UnityEngine;

/// <summary>
/// Music and sound effects, kept across scenes. Clips holds one clip for each SoundType, in its order.
/// </summary>
public class GDK_SFXController : MonoBehaviour
{
    public static GDK_SFXController Instance;

    [SerializeField]
    private AudioClip[] Clips;

    private AudioSource Music;
    private AudioSource SFX;

    void Awake()
    {
        // A scene that holds another controller keeps the first one.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        Music = gameObject.AddComponent<AudioSource>();
        SFX = gameObject.AddComponent<AudioSource>();
    }

    // A loop that already plays goes on.
    public void PlayMusicLoop(SoundType type)
    {
        if (Music.isPlaying && Music.clip == Clips[(int)type])
        {
            return;
        }
        Music.clip = Clips[(int)type];
        Music.loop = true;
        Music.Play();
    }

    public void CrossFadeMusicLoop(SoundType type)
    {
        StartCoroutine(CrossFade(type));
    }

    public void PlaySingleSFX(SoundType type)
    {
        SFX.PlayOneShot(Clips[(int)type]);
    }

    IEnumerator CrossFade(SoundType type)
    {
        yield return FadeVolume(1, 0);
        PlayMusicLoop(type);
        yield return FadeVolume(0, 1);
    }

    IEnumerator FadeVolume(float from, float to)
    {
        float duration = GDKSettings.GetFadeDuration();
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            Music.volume = Mathf.Lerp(from, to, t / duration);
            yield return null;
        }
        Music.volume = to;
    }
}
