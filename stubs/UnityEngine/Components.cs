// Stand-in for the Unity engine's built-in components and assets: sprites, camera, audio (a device that reports what plays), animator, particles, UI text and image.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        // Orthographic: the screen's centre is the camera's position, and the screen's height is 2 x orthographicSize world units.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float _unit = 2 * orthographicSize / Screen.height;
            Vector3 _centre = transform.position;
            return new Vector3(_centre.x + (position.x - Screen.width / 2f) * _unit, _centre.y + (position.y - Screen.height / 2f) * _unit, _centre.z + position.z);
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop. In Unity it turns false once the clip ends, and
            // here no sound is made, only a log line.
            isPlaying = true;
            Debug.Log("[audio] " + name + " plays " + clip?.name);
        }

        public void Stop()
        {
            isPlaying = false;
            Debug.Log("[audio] " + name + " stops");
        }

        public void PlayOneShot(AudioClip clip) => Debug.Log("[audio] " + name + " plays once " + clip?.name);
    }

    public class Animator : Behaviour
    {
        internal string state;
        public void Play(string stateName) => state = stateName;
    }

    public class ParticleSystem : Component
    {
        internal bool isPlaying;
        public void Play() => isPlaying = true;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>
        /// Any name is stored and true returned. Unity returns false for a parameter the mixer does
        /// not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }
}
