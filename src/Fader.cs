using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Covers the screen between scenes. FadeIn, LoadLevel and FadeOut run one after another in the order
/// called; a call made while a step runs waits its turn. Made on first use and kept across scene loads.
/// </summary>
public class Fader : MonoBehaviour
{
    private static Fader instance;
    private CanvasGroup Cover;
    private readonly Queue<IEnumerator> Steps = new Queue<IEnumerator>();
    private bool Running;

    public static Fader Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("Fader");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<Fader>();
                instance.Cover = go.AddComponent<CanvasGroup>();
            }
            return instance;
        }
    }

    public Fader FadeIn(float duration)
    {
        return Enqueue(Fade(1, duration));
    }

    public Fader LoadLevel(string sceneName)
    {
        return Enqueue(Load(sceneName));
    }

    public Fader FadeOut(float duration)
    {
        return Enqueue(Fade(0, duration));
    }

    Fader Enqueue(IEnumerator step)
    {
        Steps.Enqueue(step);
        if (!Running)
        {
            StartCoroutine(RunSteps());
        }
        return this;
    }

    IEnumerator RunSteps()
    {
        Running = true;
        while (Steps.Count > 0)
        {
            yield return Steps.Dequeue();
        }
        Running = false;
    }

    IEnumerator Fade(float target, float duration)
    {
        float start = Cover.alpha;
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            Cover.alpha = Mathf.Lerp(start, target, t / duration);
            yield return null;
        }
        Cover.alpha = target;
    }

    IEnumerator Load(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
        yield return null;
    }
}
