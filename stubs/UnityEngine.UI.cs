// Stand-in for the Unity engine's UI, events and scene management (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.SceneManagement): what the widgets would show stays as state, and a click invokes its listeners.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour { public string text = ""; }
    public class Image : Behaviour { public float fillAmount = 1; }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class InputField : Behaviour
    {
        string value = "";
        public Events.UnityEvent<string> onValueChanged = new Events.UnityEvent<string>();
        public string text { get => value; set { this.value = value; onValueChanged.Invoke(value); } }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (var call in calls.ToArray()) Engine.Run(() => call()); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (var call in calls.ToArray()) Engine.Run(() => call(arg0)); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // A load takes place at the end of the frame, as in the engine.
        public static void LoadScene(string sceneName) => Engine.pending = sceneName;

        // Progress climbs to 0.9 over frames and stops there until allowSceneActivation is true.
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.operation = new AsyncOperation { scene = sceneName };
    }
}
