// Stand-in for the Unity engine's renderers, TextMesh, Animator and audio (AudioSource, AudioClip), written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class Animator : Behaviour { }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>Plays nothing; keeps Unity's state: isPlaying from Play (or play-on-awake when the source first becomes
    /// active) until Stop or the end of a non-looping clip.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        [NonSerialized] bool playing, awoken;
        [NonSerialized] float startedAt;

        static readonly List<AudioSource> waking = new List<AudioSource>();
        static AudioSource() => PlayerLoopStandIn.OnFrame += () => waking.RemoveAll(a => a.Wake());
        public AudioSource() => waking.Add(this);

        /// <summary>True once the source is done waiting to become active (or is gone).</summary>
        bool Wake()
        {
            if (destroyed || awoken) return true;
            if (go == null || !go.activeInHierarchy) return false;
            awoken = true;
            if (playOnAwake && enabled) Play();
            return true;
        }

        public bool isPlaying
        {
            get
            {
                Wake();
                return playing && isActiveAndEnabled && clip != null && (loop || Time.time - startedAt < clip.length);
            }
        }
        public void Play() { playing = true; startedAt = Time.time; }
        public void Stop() => playing = false;
    }
}
