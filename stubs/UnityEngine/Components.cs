// Stand-in for the Unity engine's built-in components. Drawing and sound keep their state only;
// the camera converts between screen and world points and Physics2D finds box colliders.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }
    }

    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear
    }

    public class AudioSource : Behaviour
    {
        double _playStart;
        bool _playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public float spatialBlend { get; set; }
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
        public float dopplerLevel { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }

        public bool isPlaying
        {
            get { return _playing && clip != null && (loop || Engine._time - _playStart < clip.length); }
        }

        public void Play()
        {
            _playing = clip != null;
            _playStart = Engine._time;
        }

        public void Pause()
        {
            _playing = false;
        }

        public void Stop()
        {
            _playing = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot == null)
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class Renderer : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        Color _color = Color.white;

        public Sprite sprite { get; set; }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }

    public class ParticleSystem : Component
    {
        bool _playing;

        public bool isPlaying
        {
            get { return _playing; }
        }

        public void Play()
        {
            _playing = true;
        }

        public void Stop()
        {
            _playing = false;
        }

        public void Clear()
        {
        }
    }

    public class Camera : Behaviour
    {
        float _orthographicSize = 5f;

        public float orthographicSize
        {
            get { return _orthographicSize; }
            set { _orthographicSize = value; }
        }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine._objects)
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.isActiveAndEnabled)
                        return camera;
                }
                return null;
            }
        }

        float UnitsPerPixel
        {
            get { return 2f * _orthographicSize / Screen.height; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 center = transform.position;
            return new Vector3(center.x + (position.x - Screen.width / 2f) * UnitsPerPixel, center.y + (position.y - Screen.height / 2f) * UnitsPerPixel, center.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 center = transform.position;
            return new Vector3(Screen.width / 2f + (position.x - center.x) / UnitsPerPixel, Screen.height / 2f + (position.y - center.y) / UnitsPerPixel, position.z - center.z);
        }
    }

    public class Collider2D : Behaviour
    {
        Vector2 _offset;

        public Vector2 offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        internal virtual bool OverlapPoint(Vector2 point)
        {
            return false;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        Vector2 _size = new Vector2(1f, 1f);

        public Vector2 size
        {
            get { return _size; }
            set { _size = value; }
        }

        internal override bool OverlapPoint(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 center = transform.position + Vector3.Scale(scale, offset);
            return System.Math.Abs(point.x - center.x) <= System.Math.Abs(_size.x * scale.x) / 2f && System.Math.Abs(point.y - center.y) <= System.Math.Abs(_size.y * scale.y) / 2f;
        }
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (GameObject go in Engine._objects)
            {
                foreach (Collider2D collider in go.GetComponents<Collider2D>())
                {
                    if (collider.isActiveAndEnabled && collider.OverlapPoint(point))
                        found.Add(collider);
                }
            }
            return found.ToArray();
        }
    }

    /// <summary>
    /// Immediate-mode buttons: a button is pressed in the frame for which the host pressed the button
    /// with that title.
    /// </summary>
    public static class GUI
    {
        internal static string _pressed;

        public static bool Button(Rect position, string text)
        {
            return _pressed == text;
        }
    }
}
