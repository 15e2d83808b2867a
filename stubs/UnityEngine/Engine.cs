// A stand-in of the Unity engine's API, written for Speed Art Puzzles; not Unity's code.
// It holds the scene, its objects and components, coroutines and the frame loop that the host calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static bool reload;
        static List<Routine> routines = new List<Routine>();
        static int frame;
        const BindingFlags anyMethod = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static Action loader;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int due;
        }

        internal static object Call(MonoBehaviour behaviour, string method, object[] args = null) => behaviour.GetType().GetMethod(method, anyMethod)?.Invoke(behaviour, args);

        internal static void Run(MonoBehaviour owner, IEnumerator body)
        {
            Routine routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
        }

        static void Step(Routine routine)
        {
            if (!routine.owner || !routine.body.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            WaitForSeconds wait = routine.body.Current as WaitForSeconds;
            // A WaitForSeconds is rounded up to whole frames of the fixed deltaTime, and the
            // routine resumes on that frame count. Unity instead resumes once the scaled game time
            // has passed.
            routine.due = frame + (wait == null ? 1 : Math.Max(1, (int)Math.Ceiling(wait.seconds / Time.deltaTime - 0.001)));
        }

        public static void Load()
        {
            foreach (GameObject gameObject in objects.ToArray())
            {
                Remove(gameObject);
            }
            routines.Clear();
            reload = false;
            loader();
        }

        internal static void Remove(GameObject gameObject)
        {
            gameObject.destroyed = true;
            gameObject.components.ForEach(component => component.destroyed = true);
            objects.Remove(gameObject);
            foreach (Transform child in gameObject.transform.children)
            {
                Remove(child.gameObject);
            }
        }

        public static void Frame()
        {
            frame++;
            Time.time = frame * Time.deltaTime;
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject gameObject in objects)
            {
                if (gameObject.activeInHierarchy)
                {
                    live.AddRange(gameObject.components.OfType<MonoBehaviour>());
                }
            }
            foreach (MonoBehaviour behaviour in live)
            {
                if (!behaviour.started && Live(behaviour))
                {
                    behaviour.started = true;
                    if (Call(behaviour, "Start") is IEnumerator body)
                    {
                        Run(behaviour, body);
                    }
                }
            }
            // Here FixedUpdate runs exactly once per frame, just before Update; Unity may run it
            // zero or several times in a frame.
            foreach (string method in new[] { "FixedUpdate", "Update" })
            {
                foreach (MonoBehaviour behaviour in live)
                {
                    if (Live(behaviour))
                    {
                        Call(behaviour, method);
                    }
                }
            }
            foreach (Routine routine in routines.ToArray())
            {
                if (routine.due <= frame)
                {
                    Step(routine);
                }
            }
            Input.wasHeld = Input.mouseHeld;
            if (reload)
            {
                Load();
            }
        }

        static bool Live(MonoBehaviour behaviour) => behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
    }

    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        /// <summary>
        /// The rotation argument is ignored, and the copy keeps the original's name, whereas Unity
        /// applies the rotation and adds "(Clone)" to the name. Only public fields of non-Transform
        /// components are copied, while Unity also copies private fields marked SerializeField.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = Copy((GameObject)original, null, copies);
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    foreach (FieldInfo field in pair.Key.GetType().GetFields())
                    {
                        field.SetValue(pair.Value, Map(field.GetValue(pair.Key), copies));
                    }
                }
            }
            copy.transform.position = position;
            return copies[original];
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(original.name);
            copy.tag = original.tag;
            copy.SetActive(original.activeSelf);
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component component in original.components)
            {
                if (!(component is Transform))
                {
                    copies[component] = copy.Add((Component)Activator.CreateInstance(component.GetType()));
                }
            }
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject, copy.transform, copies);
            }
            return copy;
        }

        static object Map(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object obj && copies.TryGetValue(obj, out Object copy))
            {
                return copy;
            }
            if (!(value is Array array))
            {
                return value;
            }
            Array mapped = (Array)array.Clone();
            for (int i = 0; i < array.Length; i++)
            {
                mapped.SetValue(Map(array.GetValue(i), copies), i);
            }
            return mapped;
        }

        public static void DestroyImmediate(Object obj)
        {
            // Only a GameObject is accepted, and any other Object fails the cast; Unity can also
            // destroy a single component.
            GameObject gameObject = (GameObject)obj;
            gameObject.transform.parent?.children.Remove(gameObject.transform);
            Engine.Remove(gameObject);
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = Add(new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new() => Add(new T());

        internal T Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// An undefined tag gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.FindAll(gameObject => gameObject.tag == tag && gameObject.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;

        public Vector3 position
        {
            // World position here is only the sum of local offsets; Unity also applies the
            // parents' rotation and scale.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 keep = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = keep;
            }
        }

        public void Translate(Vector3 translation) => position = position + translation;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(string methodName) => Engine.Run(this, (IEnumerator)Engine.Call(this, methodName));

        public void StartCoroutine(string methodName, object value) => Engine.Run(this, (IEnumerator)Engine.Call(this, methodName, new[] { value }));
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 for every frame; in Unity deltaTime varies from frame to frame.
        /// </summary>
        public const float deltaTime = 0.02f;

        public static float time { get; internal set; }
    }

    public class HideInInspector : Attribute
    {
    }
}
