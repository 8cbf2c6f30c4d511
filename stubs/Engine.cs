// Stand-in for the Unity engine's services (not Unity): logging, PlayerPrefs kept in memory,
// JsonUtility over System.Text.Json, layers, box-collider raycasts, a top-down orthographic camera,
// pointer input and the renderer types as plain holders.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }

        public string menuName { get; set; }

        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
            menuItem = itemName;
        }

        public string menuItem { get; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => _values.TryGetValue(key, out object v) ? (int)v : defaultValue;

        public static void SetInt(string key, int value) => _values[key] = value;

        public static string GetString(string key, string defaultValue = "") => _values.TryGetValue(key, out object v) ? (string)v : defaultValue;

        public static void SetString(string key, string value) => _values[key] = value;

        public static void DeleteAll() => _values.Clear();
    }

    /// <summary>Maps public fields only, as Unity does; get-only properties are left out.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Public settable properties are still mapped and private fields marked SerializeField are
        /// not, unlike Unity, which skips all properties and includes such fields.
        /// </summary>
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, _options);

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), _options);
    }

    public struct LayerMask
    {
        /// <summary>The project's 32 layer names; the host fills them.</summary>
        public static readonly string[] LayerNames = new string[32];

        public static int NameToLayer(string layerName) => Array.IndexOf(LayerNames, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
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
        public Vector3 point { get; internal set; }

        public Collider collider { get; internal set; }

        public float distance { get; internal set; }
    }

    public class Collider : Component
    {
    }

    /// <summary>An axis-aligned box of the given size centred on its object's position.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal bool Intersect(Ray ray, float maxDistance, out float distance)
        {
            // With near starting at 0, a ray that begins inside the box hits at distance 0, unlike
            // Unity, whose raycasts miss colliders they start inside; rotation, scale and a
            // collider centre offset are also ignored here.
            float near = 0f, far = maxDistance;
            Vector3 center = transform.position;
            for (int axis = 0; axis < 3; axis++)
            {
                float origin = ray.origin[axis], direction = ray.direction[axis];
                float low = center[axis] - size[axis] / 2f, high = center[axis] + size[axis] / 2f;
                if (Math.Abs(direction) < 1e-6f)
                {
                    if (origin < low || origin > high)
                    {
                        far = -1f;
                    }
                    continue;
                }
                float t1 = (low - origin) / direction, t2 = (high - origin) / direction;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }
    }

    public static class Physics
    {
        /// <summary>The nearest active box collider on a layer in the mask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool found = false;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if ((layerMask & (1 << box.gameObject.layer)) != 0 && box.Intersect(ray, maxDistance, out float distance)
                    && (!found || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * distance, collider = box, distance = distance };
                    found = true;
                }
            }
            return found;
        }
    }

    /// <summary>An orthographic camera looking straight down: screen is the (x, z) offset times PixelsPerUnit.</summary>
    public class Camera : Behaviour
    {
        public const float PixelsPerUnit = 20f;

        /// <summary>
        /// The first camera found is main here, unlike Unity, which picks an enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) * PixelsPerUnit, (position.z - c.z) * PixelsPerUnit, c.y - position.y);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Ray(new Vector3(c.x + position.x / PixelsPerUnit, c.y, c.z + position.y / PixelsPerUnit), new Vector3(0f, -1f, 0f));
        }
    }

    public static class Input
    {
        /// <summary>Set by the host.</summary>
        public static Vector3 mousePosition { get; set; }
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    /// <summary>Blend shapes are drawn by the renderer, which is not here.</summary>
    public class SkinnedMeshRenderer : Renderer
    {
        public void SetBlendShapeWeight(int index, float value)
        {
        }
    }

    /// <summary>Particles are drawn by the renderer, which is not here.</summary>
    public class ParticleSystem : Component
    {
        public void Play()
        {
        }
    }
}
