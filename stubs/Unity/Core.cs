// A plain stand-in for the Unity engine's object model and frame loop, written from what the
// game's scripts call. It is not Unity.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>Removes a GameObject and its children from the world at once.</summary>
        public static void Destroy(Object obj)
        {
            ((GameObject)obj).Remove();
        }

        /// <summary>Copies the object with its children and components; the copy is active.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = GameObject.Copy(original);
            // Every copy is made active, unlike Unity, which keeps the original's active state.
            copy.SetActive(true);
            copy.transform.SetPositionAndRotation(position, rotation);
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return GameObject.Live<T>().FirstOrDefault();
        }

        internal Object Clone()
        {
            return (Object)MemberwiseClone();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the routine to its first yield at once; the engine loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            if (coroutine.Advance())
            {
                Engine.coroutines.Add(coroutine);
            }
            return coroutine;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float resumeAt;

        /// <summary>Steps to the next yield; false once the routine has ended.</summary>
        internal bool Advance()
        {
            if (!routine.MoveNext())
            {
                return false;
            }
            frame = Time.frameCount;
            resumeAt = Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0);
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;
        private bool removed;

        public string tag = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !removed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable is called, unlike Unity.
            active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // No Awake or OnEnable runs here, unlike Unity with an active object.
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public bool CompareTag(string tag) => this.tag == tag;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>The components on this object and its active descendants.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            return components.OfType<T>()
                .Concat(transform.children.Where(c => c.gameObject.activeSelf).SelectMany(c => c.gameObject.GetComponentsInChildren<T>()))
                .ToArray();
        }

        /// <summary>Calls the named method, private or not, on each MonoBehaviour that has it.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value });
            }
        }

        public static GameObject FindWithTag(string tag)
        {
            // An undefined tag gives null here, unlike Unity, which throws.
            return all.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        }

        internal static List<T> Live<T>()
        {
            return all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();
        }

        internal void Remove()
        {
            removed = true;
            transform.SetParent(null);
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.Remove();
            }
            all.Remove(this);
        }

        internal static GameObject Copy(GameObject original)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, active = original.active };
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                // Fields pointing inside the copied hierarchy still point at the original; Unity's
                // Instantiate redirects them to the copies.
                Component clone = (Component)component.Clone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour)
                {
                    behaviour.started = false;
                }
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject).transform.SetParent(copy.transform);
            }
            return copy;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public int childCount => children.Count;

        /// <summary>Hangs this transform under another, keeping its local position and rotation.</summary>
        public void SetParent(Transform newParent)
        {
            // This keeps local values, whereas Unity's one-argument SetParent keeps the world
            // position.
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Matches a direct child's exact name only, whereas Unity's Find also follows paths like
        /// "a/b".
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.gameObject.name == childName);
        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            position = newPosition;
            rotation = newRotation;
        }
    }

    /// <summary>
    /// The engine's part for the example and tests: runs frames of 0.02 s, feeds input and clears
    /// the world.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void Frame()
        {
            Time.frameCount++;
            List<MonoBehaviour> fresh;
            while ((fresh = Behaviours().Where(b => !b.started).ToList()).Count > 0)
            {
                foreach (MonoBehaviour behaviour in fresh)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            // Frames last exactly 0.02 s scaled, with one FixedUpdate each unless time is stopped.
            // Unity measures real time and may run FixedUpdate zero or several times a frame.
            if (Time.timeScale > 0)
            {
                Time.deltaTime = Time.fixedDeltaTime;
                Behaviours().ForEach(b => Call(b, "FixedUpdate"));
                Physics.Step();
            }
            Time.deltaTime = 0.02f * Time.timeScale;
            Time.time += Time.deltaTime;
            Behaviours().ForEach(b => Call(b, "Update"));
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                // Coroutines on inactive objects pause and later resume, whereas Unity stops them
                // when their object is deactivated.
                if (coroutine.owner.gameObject.activeInHierarchy && Time.frameCount > coroutine.frame && Time.time >= coroutine.resumeAt && !coroutine.Advance())
                {
                    coroutines.Remove(coroutine);
                }
            }
            Behaviours().ForEach(b => Call(b, "LateUpdate"));
            Input.keysDown.Clear();
        }

        public static void SetAxis(string axis, float value)
        {
            Input.axes[axis] = value;
        }

        /// <summary>The key counts as pressed in the next frame only.</summary>
        public static void Press(KeyCode key)
        {
            Input.keysDown.Add(key);
        }

        public static void Clear()
        {
            GameObject.all.Clear();
            coroutines.Clear();
            Physics.contacts.Clear();
            Input.axes.Clear();
            Input.keysDown.Clear();
            Time.timeScale = 1;
            Time.time = 0;
            Time.frameCount = 0;
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return GameObject.Live<MonoBehaviour>().Where(b => b.enabled).ToList();
        }

        private static void Call(MonoBehaviour behaviour, string methodName)
        {
            if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, System.Type.EmptyTypes)?.Invoke(behaviour, null);
            }
        }
    }
}
