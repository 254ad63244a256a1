// Stand-in for Unity, written for this project: the host's part (Host is not a Unity API). What Unity does
// with scenes, assets and devices is done here by the program that runs the game (example/ and tests/):
// build scenes and prefabs as code, step frames, give input, set the platform and the services' answers,
// and reset everything between runs.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        private const float DefaultFrameTime = 1f / 60f;
        private static float s_FrameTime = DefaultFrameTime;
        private static string s_DataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistentData");

        // ---------------------------------------------------------------- objects and scenes

        /// <summary>A new active GameObject (with a Transform) in the current scene; a child of parent (at local
        /// position zero) when given.</summary>
        public static GameObject Create(string name, GameObject parent = null)
        {
            GameObject go = new GameObject(name);
            if (!ReferenceEquals(parent, null))
            {
                if (parent.m_Destroyed)
                    throw new ArgumentException("Host.Create: the parent has been destroyed.", "parent");
                go.transform.SetParent(parent.transform, false);
            }
            return go;
        }

        /// <summary>The builder used for that scene name, by LoadScene and SceneManager.LoadSceneAsync (Awake of
        /// the scripts it adds waits until it returns).</summary>
        public static void RegisterScene(string name, Action build)
        {
            Engine.RegisterScene(name, build);
        }

        /// <summary>Loads now: destroys every object not kept by DontDestroyOnLoad (prefabs stay), then runs
        /// the registered builder.</summary>
        public static void LoadScene(string name)
        {
            Engine.LoadSceneNow(name);
        }

        /// <summary>The last loaded scene ("" before any).</summary>
        public static string SceneName { get { return Engine.s_SceneName; } }

        /// <summary>go (and its tree) becomes an asset outside any scene: never woken or updated, not found by
        /// FindObjectOfType(s) or FindGameObjectWithTag, not destroyed by scene loads. Object.Instantiate clones
        /// it into the current scene. Make it a prefab before adding scripts (or inside a scene builder) so that they
        /// are never woken.</summary>
        public static void MakePrefab(GameObject go)
        {
            if (Object.IsNullOrDestroyed(go))
                throw new ArgumentException("Host.MakePrefab: the GameObject is null or destroyed.", "go");
            if (!ReferenceEquals(go.transform.m_Parent, null))
                go.transform.SetParent(null, true);
            Engine.SetSceneFlags(go, false, true);
            Engine.OnMadePrefab(go);
        }

        // ---------------------------------------------------------------- frames

        /// <summary>Unscaled seconds per frame (default 1/60, the frame rate the game asks for).</summary>
        public static float FrameTime
        {
            get { return s_FrameTime; }
            set
            {
                if (!(value > 0f) || float.IsInfinity(value))
                    throw new ArgumentOutOfRangeException("value", "FrameTime must be a positive number of seconds.");
                s_FrameTime = value;
            }
        }

        /// <summary>Steps that many frames. One frame: Time.deltaTime = FrameTime * Time.timeScale; FixedUpdate
        /// in fixed 0.02 s scaled steps (each followed by the physics step); Start for new components; Update;
        /// the Invokes, coroutines and timers that are due; then the destroys queued by Destroy.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
                Engine.Step(s_FrameTime);
        }

        /// <summary>Steps frames until that much unscaled time has passed.</summary>
        public static void Run(float seconds)
        {
            if (seconds <= 0f)
                return;
            int frames = (int)Math.Ceiling(seconds / s_FrameTime - 1e-4);
            Step(Math.Max(frames, 1));
        }

        // ---------------------------------------------------------------- input

        /// <summary>The pointer goes down at (x, y) screen pixels. Pointer events are queued and each takes
        /// effect at the start of its own frame: Input.GetMouseButtonDown(0) is true during that frame,
        /// Input.touchCount is 1 until the up.</summary>
        public static void PointerDown(float x, float y) { Input.QueueDown(x, y); }

        /// <summary>The pointer moves to (x, y) (one frame per move).</summary>
        public static void PointerMove(float x, float y) { Input.QueueMove(x, y); }

        /// <summary>The pointer is released (Input.GetMouseButtonUp(0) during that frame).</summary>
        public static void PointerUp() { Input.QueueUp(); }

        /// <summary>The back key: Input.GetKeyDown(KeyCode.Escape) is true during the next frame stepped.</summary>
        public static void PressBack() { Input.QueueKey(KeyCode.Escape); }

        /// <summary>The event system's tap on a UI element, now: OnPointerDown, OnPointerUp and OnPointerClick
        /// go to the enabled components that handle them on go or, as Unity's event system bubbles, on its
        /// nearest parent that has such a handler; at the click, that object's Button.onClick is invoked when
        /// the Button is enabled and interactable. Nothing happens on an inactive object.</summary>
        public static void Click(GameObject go)
        {
            if (Object.IsNullOrDestroyed(go))
                throw new ArgumentException("Host.Click: the GameObject is null or destroyed.", "go");
            if (!Engine.IsLive(go))
            {
                Debug.LogWarning("Host.Click: '" + go.name + "' is not active; the tap does nothing.");
                return;
            }
            PointerEventData data = new PointerEventData();

            foreach (IPointerDownHandler h in Handlers<IPointerDownHandler>(HandlerObject<IPointerDownHandler>(go, false)))
                Send(h, "OnPointerDown", () => h.OnPointerDown(data));
            foreach (IPointerUpHandler h in Handlers<IPointerUpHandler>(HandlerObject<IPointerUpHandler>(go, false)))
                Send(h, "OnPointerUp", () => h.OnPointerUp(data));
            GameObject clickTarget = HandlerObject<IPointerClickHandler>(go, true);
            foreach (IPointerClickHandler h in Handlers<IPointerClickHandler>(clickTarget))
                Send(h, "OnPointerClick", () => h.OnPointerClick(data));
            if (clickTarget != null && Engine.IsLive(clickTarget))
            {
                Button button = clickTarget.GetComponent<Button>();
                if (button != null && button.enabled && button.interactable)
                    Send(button, "Button.onClick", () => button.onClick.Invoke());
            }
        }

        // go or its nearest parent with an enabled handler of T (or, for clicks, a Button); null when none.
        private static GameObject HandlerObject<T>(GameObject go, bool buttonCounts) where T : class
        {
            for (Transform t = go.transform; !ReferenceEquals(t, null); t = t.m_Parent)
            {
                GameObject g = t.m_GameObject;
                if (Handlers<T>(g).Count > 0)
                    return g;
                if (buttonCounts)
                {
                    Button b = g.GetComponent<Button>();
                    if (b != null && b.enabled)
                        return g;
                }
            }
            return null;
        }

        private static List<T> Handlers<T>(GameObject go) where T : class
        {
            List<T> result = new List<T>();
            if (ReferenceEquals(go, null) || !Engine.IsLive(go))
                return result;
            foreach (Component c in go.m_Components.ToArray())
            {
                T h = c as T;
                if (h == null || c.m_Destroyed)
                    continue;
                Behaviour b = c as Behaviour;
                if (!ReferenceEquals(b, null) && !b.m_Enabled)
                    continue;
                result.Add(h);
            }
            return result;
        }

        private static void Send(object handler, string what, Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Engine.ReportException(e, handler as Object, what);
            }
        }

        /// <summary>Screen size in pixels, used by the camera conversions (default 1280 x 720).</summary>
        public static int ScreenWidth { get; set; } = 1280;

        public static int ScreenHeight { get; set; } = 720;

        /// <summary>Application.platform (default Android).</summary>
        public static void SetPlatform(RuntimePlatform p)
        {
            Application.s_Platform = p;
        }

        // ---------------------------------------------------------------- services

        /// <summary>Advertisement.IsReady() answers ready; Show answers result to its callback on a later frame.</summary>
        public static void SetAdReady(bool ready, ShowResult result = ShowResult.Finished)
        {
            Advertisement.hostReady = ready;
            Advertisement.hostResult = result;
        }

        /// <summary>A Remote Settings value (string, int or bool).</summary>
        public static void SetRemoteSetting(string key, object value)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            RemoteSettings.hostValues[key] = value;
        }

        /// <summary>Raises RemoteSettings.Updated, as when the server's values arrive.</summary>
        public static void RaiseRemoteSettingsUpdated()
        {
            RemoteSettings.RaiseUpdatedForHost();
        }

        /// <summary>Every AnalyticsEvent recorded since the last Reset (name and data).</summary>
        public static IReadOnlyList<KeyValuePair<string, IDictionary<string, object>>> AnalyticsEvents
        {
            get { return AnalyticsEvent.recorded; }
        }

        /// <summary>The localized price string the store gives the product.</summary>
        public static void SetStorePrice(string productId, string price)
        {
            if (productId == null)
                throw new ArgumentNullException("productId");
            UnityPurchasing.hostPrices[productId] = price;
        }

        /// <summary>Only tests call this: makes the store complete purchases (and Apple restores). By default
        /// it answers unpaid.</summary>
        public static void MakeStorePayForTest(bool pays)
        {
            UnityPurchasing.hostPays = pays;
        }

        /// <summary>When Animator.SetTrigger(trigger) is called, after clipLength scaled seconds `method` is sent
        /// (SendMessage) to the Animator's GameObject, as an animation event at the clip's end.</summary>
        public static void RegisterAnimationEvent(string trigger, string method, float clipLength = 0.5f)
        {
            Animator.RegisterEventForHost(trigger, method, clipLength);
        }

        // ---------------------------------------------------------------- state and errors

        /// <summary>Unity's persistentDataPath: where PlayerPrefs are saved (default a folder under the
        /// system temp folder).</summary>
        public static string DataPath
        {
            get { return s_DataPath; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentException("DataPath must be a folder path.", "value");
                s_DataPath = value;
                PlayerPrefs.OnDataPathChanged();
            }
        }

        /// <summary>True once the game called Application.Quit().</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Silences Debug.Log and Debug.LogWarning (errors are always printed).</summary>
        public static bool Quiet { get; set; }

        /// <summary>Errors logged since the last Reset: exceptions thrown by game code during the frame loop,
        /// Debug.LogError calls, and the engine's own errors (a missing Invoke method, a message without a
        /// receiver, a coroutine started on an inactive object...).</summary>
        public static int ErrorCount { get; private set; }

        /// <summary>The text of the last error logged (null when none).</summary>
        public static string LastError { get; private set; }

        internal static void RecordError(string text)
        {
            ErrorCount++;
            LastError = text;
        }

        /// <summary>Destroys every object and prefab at once (no game code runs), clears registered scenes,
        /// Invokes, coroutines and timers, Time (timeScale 1, time 0), frame time, input, screen size, platform,
        /// errors, Quit, ads, remote settings, analytics, store, animation events, tweens, and PlayerPrefs in
        /// memory; deletes the saved PlayerPrefs file unless keepSavedData (then it is read back on next use,
        /// as on a new run of the program). Random's seed goes back to a fixed value.</summary>
        public static void Reset(bool keepSavedData = false)
        {
            Engine.ResetForHost();
            Time.ResetForHost();
            Input.ResetForHost();
            Application.ResetForHost();
            s_FrameTime = DefaultFrameTime;
            ScreenWidth = 1280;
            ScreenHeight = 720;
            QuitRequested = false;
            PlayerPrefs.ResetForHost(keepSavedData);
            Random.InitState(12345);

            Physics.ResetForHost();
            Animator.ResetForHost();
            Advertisement.ResetForHost();
            RemoteSettings.ResetForHost();
            AnalyticsEvent.ResetForHost();
            UnityPurchasing.ResetForHost();
            LeanTween.ResetForHost();

            ErrorCount = 0;
            LastError = null;
        }
    }
}
