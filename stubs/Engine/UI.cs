// Stand-in for the Unity engine's UI, video player and analytics: they keep what the game sets; the host reads it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);

        public void Invoke()
        {
            foreach (var call in _listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent : UnityEvent
        {
        }
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip,
        Url
    }

    public class VideoPlayer : Behaviour
    {
        bool _preparing;

        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler prepareCompleted;

        public VideoSource source;
        public string url;

        public bool isPlaying { get; private set; }

        public void Prepare()
        {
            _preparing = true;
        }

        // Preparing completes once the file behind the URL exists on this machine.
        void Update()
        {
            string path = url != null && url.StartsWith("file://") ? new Uri(url).LocalPath : url;
            if (_preparing && File.Exists(path))
            {
                _preparing = false;
                prepareCompleted?.Invoke(this);
            }
        }

        /// <summary>
        /// Decodes and shows no video, unlike Unity's player; it only flags isPlaying and prints
        /// the URL.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("[Video] playing " + url);
        }

        public void Pause() => isPlaying = false;
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Only prints the event and returns nothing, while Unity's version sends it to the
        /// analytics service and returns a result.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Console.WriteLine("[Analytics] " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
    }
}
