// Stand-in of Unity's scene manager, audio mixer, Unity UI and TextMeshPro: the members the scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // Takes effect at the end of the frame
        public static void LoadScene(string sceneName) => Host.pendingScene = sceneName;

        public static Scene GetActiveScene() => new Scene { name = Host.sceneName };
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>
        /// Any name is stored and true returned, unlike Unity, which returns false for a name the
        /// mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        /// <summary>
        /// Gives false for a name never set, where Unity reads the current value of an exposed
        /// parameter.
        /// </summary>
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        event Action listeners;

        public void AddListener(Action call) => listeners += call;
        public void Invoke() => listeners?.Invoke();
    }

    public class UnityEvent<T0>
    {
        event Action<T0> listeners;

        public void AddListener(Action<T0> call) => listeners += call;
        public void Invoke(T0 arg) => listeners?.Invoke(arg);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Slider : Behaviour
    {
        float current;
        public float minValue;
        public float maxValue = 1f;
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        // Kept within minValue and maxValue; a change calls onValueChanged
        public float value
        {
            get => current;
            set
            {
                float clamped = Math.Clamp(value, minValue, maxValue);
                if (clamped != current)
                {
                    current = clamped;
                    onValueChanged.Invoke(current);
                }
            }
        }
    }

    public class Image : Behaviour { }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : Behaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }
}
