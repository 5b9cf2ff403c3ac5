// Stand-in of the Unity engine: objects, components, behaviours and coroutines, run by Host.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        // A destroyed object compares equal to null, as in Unity
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj) => Host.destroyQueue.Add(obj);

        /// <summary>
        /// Only a GameObject is accepted here; Unity also takes a component and keeps its
        /// GameObject, where this cast throws InvalidCastException.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        public static T FindObjectOfType<T>() where T : Component => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Component =>
            Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        /// <summary>
        /// Only the components are copied, as shallow copies, and child objects are left out,
        /// unlike Unity, which clones the whole hierarchy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.transform.position = position;
            foreach (Component component in original.components)
            {
                Component clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour)
                {
                    behaviour.awoken = behaviour.started = false;
                }
                copy.Attach(clone);
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Host.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes in this stub; Unity also calls OnEnable or OnDisable and, on a
        /// first activation, Awake.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public bool CompareTag(string value) => tag == value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            Attach(component);
            return component;
        }

        // AddComponent calls Awake at once on an active object
        internal void Attach(Component component)
        {
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
            {
                behaviour.Awaken();
            }
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// An undefined tag gives null here, while Unity throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Host.objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public string name => gameObject.name;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public bool CompareTag(string value) => gameObject.CompareTag(value);
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Transform parent { get; private set; }
        internal readonly List<Transform> children = new List<Transform>();

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        internal void Awaken()
        {
            awoken = true;
            Host.Send(this, "Awake");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            Host.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in Host.coroutines.Where(c => c.owner == this))
            {
                coroutine.done = true;
            }
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int steppedFrame = -1;
        internal float resumeTime;
        internal Coroutine inner;

        internal bool Ready => !done && steppedFrame != Host.frame && Time.time >= resumeTime && (inner == null || inner.done);

        // Runs the routine up to its next yield and keeps what it waits for
        internal void Step()
        {
            steppedFrame = Host.frame;
            inner = null;
            try
            {
                done = !routine.MoveNext();
            }
            catch (System.Exception e)
            {
                done = true;
                Debug.LogError(e);
                return;
            }
            if (!done && routine.Current is WaitForSeconds wait)
            {
                resumeTime = Time.time + wait.seconds;
            }
            inner = routine.Current as Coroutine;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
