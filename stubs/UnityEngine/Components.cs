// Stand-in for Unity (UnityEngine, UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events,
// UnityEngine.SceneManagement): sprites, sound, 2D physics hooks, camera, UI widgets, scene loading
// and the Android bridge. Nothing is drawn or simulated; what plays or is pushed is logged.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        /// <summary>
        /// The rect and pivot are ignored and every sprite is named "texture", unlike Unity, which
        /// cuts the sprite from that rect.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, name = "texture" }; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1;
        public void Play() { Engine.Log("play " + clip.name); }
        public void Stop() { Engine.Log("stop music"); }
        public void PlayOneShot(AudioClip oneShot) { Engine.Log("play " + oneShot.name); }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public bool flipX;
    }

    public class Rigidbody2D : Component
    {
        /// <summary>The forces added so far; nothing moves.</summary>
        public Vector2 force;
        public void AddForce(Vector2 f) { force = force + f; Engine.Log(name + " pushed " + f); }
    }

    public class Collider2D : Behaviour { }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public class Animator : Behaviour { }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            // Unity's main camera must also be an enabled Camera; this checks only the tag and
            // that the object is active.
            get { return Engine.Live.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(); }
        }
    }

    public class AndroidJavaObject
    {
        protected readonly string className;
        public AndroidJavaObject(string className) { this.className = className; }
    }

    /// <summary>The advertising-id plug-in answers a frame later through SendMessage, as Android does;
    /// other classes answer nothing.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public const string StandInAdsId = "00000000-stand-in-ads-id";
        public AndroidJavaClass(string className) : base(className) { }
        /// <summary>
        /// Always the default value here; Unity reads the Java static field.
        /// </summary>
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void CallStatic(string methodName, params object[] args)
        {
            if (methodName == "GetAdsId") Answer("ReturnGetId", StandInAdsId);
            if (methodName == "GetTrackingEnabled") Answer("ReturnGetTrackingEnabled", "true");
        }
        static void Answer(string method, string value)
        {
            Engine.NextFrame(() => { GameObject g = GameObject.Find("PluginsControl"); if (g != null) g.SendMessage(method, value); });
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>As in Unity, the load happens on the next frame.</summary>
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 delta;
    }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        event Action calls;
        public void AddListener(Action call) { calls += call; }
        public void Invoke() { if (calls != null) calls(); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public bool interactable = true;
        public UnityEngine.Events.UnityEvent onClick = new UnityEngine.Events.UnityEvent();
        /// <summary>
        /// Unity also ignores the click while the button or its object is disabled; only
        /// interactable is checked here.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (interactable) onClick.Invoke(); }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition;
    }
}
