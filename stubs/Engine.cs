// Stand-in for the Unity player's loop, not the engine: the host registers scenes and runs frames
// of 0.02 s, in which the scripts get their messages in Unity's order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

    public static class Engine {

        /// <summary>
        /// The clips, sounds, ads and URLs that played, for the host to show.
        /// </summary>
        public static readonly List<string> log = new List<string>();
        /// <summary>
        /// The material of the last image effect, or null when none drew this frame.
        /// </summary>
        public static Material blit;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static string next;

        public static void AddScene(string name, Action build) {
            scenes[name] = build;
        }

        /// <summary>
        /// Active scene objects in the order they were made; prefabs are not among them.
        /// </summary>
        public static IEnumerable<GameObject> Scene() {
            return objects.Where(o => o.activeInHierarchy);
        }

        /// <summary>
        /// Takes a built object and its children out of the scene, to be copied by Instantiate.
        /// </summary>
        public static GameObject Prefab(GameObject prefab) {
            objects.Remove(prefab);
            foreach (Transform child in prefab.transform.children) {
                Prefab(child.gameObject);
            }
            return prefab;
        }

        /// <summary>
        /// Now: destroys what DontDestroyOnLoad did not keep, builds the scene and wakes its
        /// behaviours in the order they were made.
        /// </summary>
        public static void LoadScene(string name) {
            Action build = scenes[name];
            foreach (GameObject o in objects.ToArray()) {
                if (!Root(o).kept) {
                    o.destroyed = true;
                    objects.Remove(o);
                }
            }
            touching.Clear();
            int first = objects.Count;
            build();
            foreach (GameObject o in objects.Skip(first).ToArray()) {
                // Unlike Unity, Awake reaches every new object here, inactive ones included. Unity
                // waits until an inactive object is first activated.
                o.SendMessage("Awake");
            }
        }

        /// <summary>
        /// SceneManager.LoadScene: the scene loads at the end of the frame.
        /// </summary>
        internal static void Request(string name) {
            if (!scenes.ContainsKey(name)) {
                throw new ArgumentException("Scene '" + name + "' is not registered");
            }
            next = name;
        }

        /// <summary>
        /// Unlike Unity's loop, this sends no Update and runs FixedUpdate exactly once per frame.
        /// OnTriggerExit2D and OnEnable are never sent.
        /// </summary>
        public static void Frame() {
            Behaviour[] live = Scene().SelectMany(o => o.components).OfType<Behaviour>().Where(b => b.enabled).ToArray();
            foreach (Behaviour behaviour in live.Where(b => !b.started)) {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            SendLive(live, "FixedUpdate");
            foreach (Rigidbody2D body in Scene().Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null)) {
                body.position += body.velocity * Time.deltaTime;
            }
            Collider2D[] colliders = Scene().Select(o => o.GetComponent<Collider2D>()).Where(c => c != null && c.enabled).ToArray();
            foreach (Collider2D a in colliders.Where(c => c.GetComponent<Rigidbody2D>() != null)) {
                foreach (Collider2D b in colliders.Where(c => c != a)) {
                    if (!a.bounds.Intersects(b.bounds)) {
                        touching.Remove((a, b));
                    }
                    else if (touching.Add((a, b))) {
                        a.gameObject.SendMessage("OnTriggerEnter2D", b);
                        b.gameObject.SendMessage("OnTriggerEnter2D", a);
                    }
                }
            }
            foreach (Animation animation in objects.Select(o => o.GetComponent<Animation>()).Where(a => a != null).ToArray()) {
                animation.Advance();
            }
            SendLive(live, "LateUpdate");
            blit = null;
            Camera camera = Camera.main;
            if (camera != null) {
                SendLive(camera.gameObject.components.OfType<Behaviour>().ToArray(), "OnRenderImage", null, null);
            }
            foreach (GameObject o in doomed) {
                o.transform.parent?.children.Remove(o.transform);
                Kill(o);
            }
            doomed.Clear();
            if (next != null) {
                string name = next;
                next = null;
                LoadScene(name);
            }
        }

        /// <summary>
        /// Sends a message, such as OnApplicationPause, to every scene object.
        /// </summary>
        public static void SendToAll(string message, object value) {
            foreach (GameObject o in Scene().ToArray()) {
                o.SendMessage(message, value);
            }
        }

        internal static void Send(Component component, string name, params object[] args) {
            var key = (component.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo method)) {
                method = methods[key] = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            method?.Invoke(component, method.GetParameters().Length == 0 ? null : args);
        }

        internal static GameObject Instantiate(GameObject original) {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, copies);
            copy.active = true;
            foreach (Component component in copies.Values.OfType<Component>()) {
                for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType) {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (field.GetValue(component) is Object value && copies.TryGetValue(value, out Object inCopy)) {
                            field.SetValue(component, inCopy);
                        }
                    }
                }
            }
            foreach (GameObject o in copies.Values.OfType<GameObject>().ToArray()) {
                o.SendMessage("Awake");
            }
            return copy;
        }

        private static GameObject Copy(GameObject original, Dictionary<Object, Object> copies) {
            var copy = new GameObject(original.name) { tag = original.tag, active = original.active };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            foreach (Component component in original.components.Skip(1)) {
                copies[component] = copy.Add(component.Clone());
            }
            foreach (Transform child in original.transform.children) {
                Transform childCopy = Copy(child.gameObject, copies).transform;
                childCopy.SetParent(copy.transform);
                childCopy.localPosition = child.localPosition;
            }
            return copy;
        }

        private static void SendLive(IEnumerable<Behaviour> behaviours, string name, params object[] args) {
            foreach (Behaviour behaviour in behaviours) {
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy && !behaviour.Gone) {
                    Send(behaviour, name, args);
                }
            }
        }

        private static void Kill(GameObject o) {
            o.destroyed = true;
            objects.Remove(o);
            foreach (Transform child in o.transform.children) {
                Kill(child.gameObject);
            }
        }

        private static GameObject Root(GameObject o) {
            return o.transform.parent == null ? o : Root(o.transform.parent.gameObject);
        }
    }

}
