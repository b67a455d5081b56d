// Stand-in for the Unity engine's UI (UnityEngine.UI), events (UnityEngine.Events) and scene
// manager (UnityEngine.SceneManagement): state only, no drawing.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            _listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction listener in _listeners.ToArray())
                listener();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        Color _color = Color.white;

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public class Image : Graphic
    {
        float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = value; }
        }

        public void SetNativeSize()
        {
            if (sprite != null)
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Text : Graphic
    {
        string _text = string.Empty;
        int _fontSize = 40;

        public string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        public Font font { get; set; }

        public float preferredWidth
        {
            // Unity measures the glyphs of the font, but this stub estimates the width as length
            // times a fixed size of 40 times 0.5, so "Play" gives 4 × 40 × 0.5 = 80.
            get { return _text.Length * _fontSize * 0.5f; }
        }
    }

    public class Selectable : Behaviour
    {
        bool _interactable = true;

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return _onClick; }
        }

        /// <summary>
        /// A tap by the player: only an active, enabled and interactable button answers it.
        /// </summary>
        public bool Press()
        {
            if (!isActiveAndEnabled || !interactable)
                return false;
            _onClick.Invoke();
            return true;
        }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public class AsyncOperation
    {
    }

    public static class SceneManager
    {
        /// <summary>
        /// Loads at the end of the frame: every object not kept by DontDestroyOnLoad is destroyed
        /// and the scene's builder, registered by the host, builds the new one.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine._pendingScene = sceneName;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            return new AsyncOperation();
        }
    }
}
