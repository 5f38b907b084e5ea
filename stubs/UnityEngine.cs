// Stand-in for the Unity engine, not the engine: the objects, values, bodies, camera, input, sound
// and settings that the scripts in src/ call, written from those calls. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    public class Object {
        internal bool destroyed;
        public virtual string name { get; set; }
        internal virtual bool Gone => this.destroyed;

        public static void Destroy(Object obj) {
            // Only a GameObject is accepted here; any other Object fails the cast, while Unity's
            // Destroy also takes components.
            Engine.doomed.Add((GameObject) obj);
        }

        public static void DontDestroyOnLoad(Object target) {
            // The argument must be a Component here, while Unity also takes a GameObject.
            Transform root = ((Component) target).transform;
            while (root.parent != null) {
                root = root.parent;
            }
            root.gameObject.kept = true;
        }

        public static GameObject Instantiate(GameObject original) {
            return Engine.Instantiate(original);
        }

        /// <summary>
        /// As in Unity, a destroyed object equals null.
        /// </summary>
        public static bool operator ==(Object a, Object b) {
            return a is null || a.Gone ? b is null || b.Gone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, kept;
        public string tag = "Untagged";

        public GameObject(string name) {
            this.name = name;
            this.Add(new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform) this.components[0];
        public bool activeSelf => this.active;
        public bool activeInHierarchy => this.active && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            // Only the flag changes: unlike Unity, no OnEnable, OnDisable or first Awake follows.
            this.active = value;
        }

        public T GetComponent<T>() {
            return this.components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new() {
            return (T) this.Add(new T());
        }

        internal Component Add(Component component) {
            component.gameObject = this;
            this.components.Add(component);
            return component;
        }

        /// <summary>
        /// Calls the method of that name, public or private, on each component of this object.
        /// </summary>
        public void SendMessage(string methodName, object value = null) {
            foreach (Component component in this.components.ToArray()) {
                Engine.Send(component, methodName, value);
            }
        }

        public static GameObject Find(string name) {
            // Matches the exact name only, while Unity's Find also follows a path containing '/'.
            return Engine.Scene().FirstOrDefault(o => o.name == name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) {
            return Engine.Scene().Where(o => o.tag == tag).ToArray();
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => this.gameObject.transform;
        internal override bool Gone => this.destroyed || this.gameObject.destroyed;

        public override string name {
            get => this.gameObject.name;
            set => this.gameObject.name = value;
        }

        public T GetComponent<T>() {
            return this.gameObject.GetComponent<T>();
        }

        internal Component Clone() {
            return (Component) this.MemberwiseClone();
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
        internal bool started;
    }

    public class MonoBehaviour : Behaviour {
    }

    /// <summary>
    /// Position only: no rotation or scale. position is the parent's position plus localPosition.
    /// </summary>
    public class Transform : Component {
        internal Transform parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;

        public Vector3 position {
            get => this.parent == null ? this.localPosition : this.parent.position + this.localPosition;
            set => this.localPosition = this.parent == null ? value : value - this.parent.position;
        }

        public void SetParent(Transform parent) {
            Vector3 position = this.position;
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
            this.position = position;
        }

        public Transform GetChild(int index) {
            return this.children[index];
        }

        public void Translate(float x, float y, float z) {
            this.localPosition += new Vector3(x, y, z);
        }

        public Transform Find(string path) {
            Transform found = this;
            foreach (string name in path.Split('/', System.StringSplitOptions.RemoveEmptyEntries)) {
                found = found?.children.Find(child => child.name == name);
            }
            return found;
        }
    }

    public class RectTransform : Component {
        public Vector2 anchoredPosition, sizeDelta;
    }

    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
    }

    public struct Vector3 {
        public float x, y, z;
        public static readonly Vector3 zero = new Vector3();

        public Vector3(float x, float y, float z = 0) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public void Set(float x, float y, float z) {
            this = new Vector3(x, y, z);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Bounds {
        public Vector3 min, max;

        public bool Intersects(Bounds bounds) {
            return this.min.x <= bounds.max.x && this.max.x >= bounds.min.x && this.min.y <= bounds.max.y && this.max.y >= bounds.min.y;
        }
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf {
        public static int Min(int a, int b) => System.Math.Min(a, b);
        /// <summary>
        /// System.Math.Clamp throws when min exceeds max, where Unity's Clamp returns a value.
        /// </summary>
        public static float Clamp(float value, float min, float max) => System.Math.Clamp(value, min, max);
        public static float Abs(float f) => System.Math.Abs(f);
        public static float Sqrt(float f) => System.MathF.Sqrt(f);
        public static float Pow(float f, float p) => System.MathF.Pow(f, p);
    }

    public static class Random {
        private static System.Random random = new System.Random();

        public static void InitState(int seed) {
            random = new System.Random(seed);
        }

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
        /// <summary>
        /// NextDouble stays below 1, so max is never returned, though Unity's float Range includes
        /// it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float) random.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Time {
        /// <summary>
        /// A fixed 0.02 s, while Unity's deltaTime varies between frames outside FixedUpdate.
        /// </summary>
        public const float deltaTime = 0.02f;
    }

    /// <summary>
    /// The host may set the size.
    /// </summary>
    public static class Screen {
        public static int width = 1080, height = 1920;
    }

    /// <summary>
    /// Unlike Unity, there is no gravity, mass or collision response: the Engine loop only adds
    /// velocity times deltaTime to the position.
    /// </summary>
    public class Rigidbody2D : Component {
        public Vector2 velocity;

        public Vector2 position {
            get => this.transform.position;
            set => this.transform.position = value;
        }
    }

    /// <summary>
    /// A box whose bottom-left corner is the object's position and whose size the host sets.
    /// </summary>
    public class Collider2D : Behaviour {
        public Vector2 size;
        public Bounds bounds => new Bounds { min = this.transform.position, max = this.transform.position + (Vector3) this.size };
    }

    public class Renderer : Component {
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer {
        public Vector2 size;
        public Bounds bounds => new Bounds { min = this.transform.position, max = this.transform.position + (Vector3) this.size };
    }

    /// <summary>
    /// Orthographic, centred on its object's position.
    /// </summary>
    public class Camera : Behaviour {
        public float orthographicSize;

        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault()?.GetComponent<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position) {
            Vector3 centre = this.transform.position;
            return new Vector3(centre.x + (position.x / Screen.width - 0.5f) * 2 * this.orthographicSize * Screen.width / Screen.height,
                centre.y + (position.y / Screen.height - 0.5f) * 2 * this.orthographicSize);
        }
    }

    public enum KeyCode { LeftArrow, RightArrow }

    /// <summary>
    /// Held keys and the held touch, which the host sets.
    /// </summary>
    public static class Input {
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static bool mouse;
        public static Vector3 mousePosition;

        public static bool GetKey(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// The button number is ignored, so every button reads as the single touch the host sets.
        /// </summary>
        public static bool GetMouseButton(int button) => mouse;
    }

    /// <summary>
    /// Kept while the program runs.
    /// </summary>
    public static class PlayerPrefs {
        private static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out int value) ? value : defaultValue;

        public static void SetInt(string key, int value) {
            values[key] = value;
        }

        public static void DeleteAll() {
            values.Clear();
        }
    }

    public static class Application {
        public static void OpenURL(string url) {
            Engine.log.Add("url " + url);
        }
    }

    public class AudioClip : Object {
    }

    /// <summary>
    /// Unlike Unity's AudioSource, which plays on awake by default, nothing starts here until Play
    /// is called.
    /// </summary>
    public class AudioSource : Behaviour {
        public AudioClip clip;

        public void Play() {
            if (this.enabled) {
                Engine.log.Add("sound " + this.clip.name);
            }
        }
    }

    public class Shader : Object {
        /// <summary>
        /// Never null: any name gives a new Shader, where Unity returns null for a shader it can't
        /// find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(Shader shader) {
        }

        public void SetFloat(string name, float value) {
            this.floats[name] = value;
        }

        public float GetFloat(string name) => this.floats.GetValueOrDefault(name);
    }

    public class RenderTexture : Object {
    }

    /// <summary>
    /// The renderer is not rebuilt: Blit draws nothing and keeps the material for the host.
    /// </summary>
    public static class Graphics {
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat) {
            Engine.blit = mat;
        }
    }

}
