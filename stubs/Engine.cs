// Stand-in of the Unity engine: time, input, log, prefs, camera, simple physics and the other
// UnityEngine members that the scripts call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// Only these five keys exist here, so Enum.TryParse rejects any other name; Unity's KeyCode
    /// has many more.
    /// </summary>
    public enum KeyCode
    {
        None,
        Space,
        C,
        X,
        Z
    }

    public static class Input
    {
        /// <summary>
        /// Holds one key per frame, so a second press in the same frame replaces the first; Unity
        /// reports every key pressed that frame.
        /// </summary>
        internal static KeyCode? keyDown;
        internal static bool mouseDown;

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKeyDown(KeyCode key) => keyDown == key;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    // Kept in memory
    public static class PlayerPrefs
    {
        /// <summary>
        /// Values are lost when the process ends, unlike Unity's PlayerPrefs, which keep them
        /// between runs.
        /// </summary>
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void DeleteKey(string key) => values.Remove(key);
    }

    public static class Application
    {
        // The host ends
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Host.QuitRequested = true;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Material : Object
    {
        public string name;
        public Color color;
    }

    public class Renderer : Component
    {
        /// <summary>
        /// A plain field that returns the Material exactly as assigned; Unity's Renderer.material
        /// makes a copy for the renderer when it still shares its material.
        /// </summary>
        public Material material;
    }

    public class Canvas : Behaviour { }

    // Looks along +z; one pixel is 0.01 units, the middle of a 1920 x 1080 screen is the camera's position
    public class Camera : Behaviour
    {
        const float UnitsPerPixel = 0.01f;
        static readonly Vector3 ScreenCentre = new Vector3(960, 540, 0);

        public float nearClipPlane = 0.3f;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 offset = (position - ScreenCentre) * UnitsPerPixel;
            return new Ray(transform.position + new Vector3(offset.x, offset.y, 0), new Vector3(0, 0, 1));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return ScreenCentre + new Vector3(offset.x, offset.y, 0) * (1 / UnitsPerPixel) + new Vector3(0, 0, offset.z);
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    // A box of this size around the object's position
    public class Collider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);

        internal bool Touches(Collider other)
        {
            Vector3 gap = transform.position - other.transform.position;
            Vector3 reach = (size + other.size) * 0.5f;
            // These boxes ignore the object's rotation and scale, both of which Unity colliders
            // follow.
            return Math.Abs(gap.x) < reach.x && Math.Abs(gap.y) < reach.y && Math.Abs(gap.z) < reach.z;
        }

        // Distance along the ray to the box, or null when the ray misses it
        internal float? Hit(Ray ray)
        {
            float near = 0, far = float.MaxValue;
            float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] centre = { transform.position.x, transform.position.y, transform.position.z };
            float[] half = { size.x / 2, size.y / 2, size.z / 2 };
            for (int axis = 0; axis < 3; axis++)
            {
                float low = centre[axis] - half[axis] - origin[axis];
                float high = centre[axis] + half[axis] - origin[axis];
                if (direction[axis] == 0)
                {
                    if (low > 0 || high < 0)
                    {
                        return null;
                    }
                    continue;
                }
                float t1 = low / direction[axis], t2 = high / direction[axis];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : null;
        }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = Object.FindObjectsOfType<Collider>()
                .Select(c => new { collider = c, distance = c.Hit(ray) })
                .Where(h => h.distance != null)
                .OrderBy(h => h.distance)
                .Select(h => new RaycastHit { collider = h.collider, distance = h.distance.Value })
                .FirstOrDefault();
            return hitInfo.collider != null;
        }

        // Moves each rigidbody by its velocity, then sends OnCollisionEnter to both sides of each new contact
        internal static void Step()
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                // Velocity is applied with no gravity, even though useGravity defaults to true; a
                // Unity Rigidbody with useGravity set falls.
                body.transform.position += body.velocity * Time.deltaTime;
            }
            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    var pair = (colliders[i], colliders[j]);
                    if (!colliders[i].Touches(colliders[j]))
                    {
                        Host.touching.Remove(pair);
                    }
                    else if (Host.touching.Add(pair))
                    {
                        Enter(colliders[i], colliders[j]);
                        Enter(colliders[j], colliders[i]);
                    }
                }
            }
        }

        static void Enter(Collider self, Collider other)
        {
            foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                Host.Send(behaviour, "OnCollisionEnter", new Collision { collider = other });
            }
        }
    }
}
