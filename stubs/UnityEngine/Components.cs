// Stand-in for the Unity engine: components and assets that only hold state for the scripts and
// the player's screen. Nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class Animator : Behaviour
    {
        public bool applyRootMotion;
        private readonly Dictionary<string, float> m_floats = new();
        private readonly Dictionary<string, bool> m_bools = new();
        public void SetFloat(string name, float value) => m_floats[name] = value;
        public void SetBool(string name, bool value) => m_bools[name] = value;
        public float GetFloat(string name) => m_floats.GetValueOrDefault(name);
        public bool GetBool(string name) => m_bools.GetValueOrDefault(name);
    }

    public class Animation : Behaviour
    {
        public int playCount;
        public void Play() => playCount++;
    }

    public class ParticleSystem : Component
    {
        public int playCount;
        public void Play() => playCount++;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        private float m_volume = 1f;
        public float volume { get => m_volume; set => m_volume = Mathf.Clamp(value, 0f, 1f); }
        public bool loop;
        public bool isPlaying;
        /// <summary>
        /// Play only sets the flag here, and nothing clears it, so isPlaying stays true for good,
        /// unlike Unity, where it turns false once a clip that does not loop has finished.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class CanvasRenderer : Component
    {
        private float m_alpha = 1f;
        public void SetAlpha(float alpha) => m_alpha = alpha;
        public float GetAlpha() => m_alpha;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_values = new();

        /// <summary>
        /// Any name is accepted and stored, and the result is always true, unlike Unity, which
        /// returns false for a name the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            m_values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => m_values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Playables
{
    /// <summary>Plays its timeline from the start for duration seconds of scaled time, then stops.</summary>
    public class PlayableDirector : Behaviour
    {
        public double duration;
        public double time;
        private bool m_stopped;
        public event Action<PlayableDirector> stopped;

        private void Update()
        {
            time += Time.deltaTime;
            if (time < duration || m_stopped)
                return;
            m_stopped = true;
            stopped?.Invoke(this);
        }
    }
}

namespace UnityEngine.Rendering
{
    // Imported by a script, with nothing in it used.
    internal class Unused { }
}

namespace Cinemachine
{
    using UnityEngine;

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public T GetCinemachineComponent<T>() => GetComponent<T>();
    }

    public class CinemachineBasicMultiChannelPerlin : MonoBehaviour
    {
        public float m_AmplitudeGain;
    }
}
