// Stand-in of the Unity engine's player loop: what the start and the tests use to drive the scripts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Every frame lasts exactly 0.02 s, whereas Unity's frame time varies.
        /// </summary>
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string sceneName = "";
        internal static string pendingScene;
        internal static int frame;

        public static bool QuitRequested { get; internal set; }
        public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed);

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        // Destroys every object not kept, then builds the scene registered under that name
        public static void LoadScene(string name)
        {
            destroyQueue.AddRange(objects.Where(o => !o.kept));
            FlushDestroyed();
            sceneName = name;
            // The scene is built before LoadScene returns; Unity's SceneManager.LoadScene finishes
            // only in the next frame, as the pendingScene path at the end of Frame does.
            scenes[name]();
            FlushDestroyed();
            StartPending();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0 && !QuitRequested; i--)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            frame++;
            Time.deltaTime = FrameTime;
            Time.time = frame * FrameTime;
            StartPending();
            // One physics step per frame, before Update; Unity steps physics on its own fixed
            // timestep, which can mean zero or several steps in a frame.
            Physics.Step();
            foreach (MonoBehaviour behaviour in Running(true))
            {
                Send(behaviour, "Update");
            }
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.Ready)
                {
                    coroutine.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (MonoBehaviour behaviour in Running(true))
            {
                Send(behaviour, "LateUpdate");
            }
            Input.keyDown = null;
            Input.mouseDown = false;
            FlushDestroyed();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        public static void PressKey(KeyCode key) => Input.keyDown = key;

        public static void ClickAt(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            Input.mouseDown = true;
        }

        // Clicks a UI button; returns why it was refused, or null
        public static string ClickButton(string name)
        {
            Button button = Find(name)?.GetComponent<Button>();
            if (button == null)
            {
                return $"no button {name}";
            }
            if (!Visible(button.gameObject))
            {
                return $"{name} is hidden";
            }
            if (!button.interactable)
            {
                return $"{name} is not interactable";
            }
            button.onClick.Invoke();
            return null;
        }

        public static GameObject Find(string name) => Objects.FirstOrDefault(o => o.name == name);

        // Active, and under no disabled canvas
        public static bool Visible(GameObject target)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                Canvas canvas = t.gameObject.GetComponent<Canvas>();
                if (!t.gameObject.activeSelf || (canvas != null && !canvas.enabled))
                {
                    return false;
                }
            }
            return true;
        }

        public static void Reset()
        {
            destroyQueue.AddRange(objects);
            FlushDestroyed();
            coroutines.Clear();
            touching.Clear();
            PlayerPrefs.values.Clear();
            Time.time = 0;
            frame = 0;
            pendingScene = null;
            sceneName = "";
            QuitRequested = false;
        }

        // Calls a message (a private method such as Update) on a behaviour, logging what it throws
        internal static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(behaviour, method.GetParameters().Length == args.Length ? args : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        // Start is called once, before the first Update, on enabled behaviours
        static void StartPending()
        {
            foreach (MonoBehaviour behaviour in Running(false))
            {
                if (!behaviour.awoken)
                {
                    behaviour.Awaken();
                }
                if (behaviour.enabled && !behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
        }

        static IEnumerable<MonoBehaviour> Running(bool startedOnly) =>
            objects.ToList().Where(o => o.activeInHierarchy && !o.destroyed)
                .SelectMany(o => o.components.OfType<MonoBehaviour>().ToList())
                .Where(b => !b.destroyed && (!startedOnly || (b.enabled && b.started)));

        static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                Object target = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (target is null || target.destroyed)
                {
                    continue;
                }
                if (target is GameObject gameObject)
                {
                    destroyQueue.AddRange(gameObject.transform.children.Select(c => c.gameObject));
                    destroyQueue.AddRange(gameObject.components);
                    gameObject.transform.SetParent(null);
                    objects.Remove(gameObject);
                }
                else if (target is Component component)
                {
                    component.gameObject.components.Remove(component);
                    if (component is MonoBehaviour behaviour)
                    {
                        if (behaviour.awoken)
                        {
                            Send(behaviour, "OnDestroy");
                        }
                        behaviour.StopAllCoroutines();
                    }
                }
                target.destroyed = true;
            }
        }
    }
}
