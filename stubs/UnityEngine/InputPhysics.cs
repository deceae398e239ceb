// Stand-in for the Unity engine's Input (set by the host for one frame), Camera, Physics raycasts against
// BoxColliders, LayerMask and the collider/rigidbody types.
// Projection: every camera looks along +z. Its viewport (0..1) covers the world rectangle of height
// 2*orthographicSize and width 2*orthographicSize*aspect (aspect = Screen.width/Screen.height) centred on
// the camera's world position; viewport z is the distance along +z from the camera. Screen point =
// viewport * (Screen.width, Screen.height). Rotation and fieldOfView do not enter it.
// ScreenPointToRay starts on the camera's plane and points along +z.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
        static bool pendingDown, pendingUp, mouseDown, mouseUp;
        static Vector3 pendingPos;

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        // Each takes effect for the next PlayerLoop.Step only; mousePosition keeps the last position.
        public static void SimulateKeyDown(KeyCode key) { pendingKeys.Add(key); }
        public static void SimulateMouseDown(Vector3 screenPos) { pendingDown = true; pendingPos = screenPos; mousePosition = screenPos; }
        public static void SimulateMouseUp(Vector3 screenPos) { pendingUp = true; pendingPos = screenPos; mousePosition = screenPos; }

        internal static void BeginFrame()
        {
            keysDown.Clear();
            keysDown.UnionWith(pendingKeys);
            pendingKeys.Clear();
            mouseDown = pendingDown;
            mouseUp = pendingUp;
            if (pendingDown || pendingUp) mousePosition = pendingPos;
            pendingDown = pendingUp = false;
        }
        internal static void EndFrame() { keysDown.Clear(); mouseDown = mouseUp = false; }
        internal static void Reset()
        {
            pendingKeys.Clear();
            EndFrame();
            pendingDown = pendingUp = false;
            mousePosition = pendingPos = Vector3.zero;
            multiTouchEnabled = true;
        }
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float hh = orthographicSize, hw = orthographicSize * aspect;
            return new Vector3((position.x - c.x) / (2f * hw) + 0.5f, (position.y - c.y) / (2f * hh) + 0.5f, position.z - c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float hh = orthographicSize, hw = orthographicSize * aspect;
            return new Vector3(c.x + (position.x - 0.5f) * 2f * hw, c.y + (position.y - 0.5f) * 2f * hh, c.z + position.z);
        }
        public Ray ScreenPointToRay(Vector3 pos)
        {
            return new Ray(ViewportToWorldPoint(new Vector3(pos.x / Screen.width, pos.y / Screen.height, 0f)), Vector3.forward);
        }
    }

    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
            names[8] = "Drill"; names[9] = "Unit"; names[10] = "SellStone"; names[11] = "PremiumShop"; names[12] = "Chest"; names[13] = "StoneMount";
        }
        public static int NameToLayer(string layerName) { return System.Array.IndexOf(names, layerName); }
    }

    public struct RaycastHit
    {
        internal Collider hitCollider;
        public Collider collider { get { return hitCollider; } }
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        // Nearest enabled BoxCollider on an active object whose layer is in the mask, within maxDistance.
        // Note: Raycast(ray, out hit, 1 << layer) binds the int to maxDistance, as in Unity.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            float best = float.PositiveInfinity;
            foreach (GameObject go in World.objects.ToArray())
            {
                if (!go.alive || (layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    Collider col = c as Collider;
                    float d;
                    if (col is null || !col.enabled || !col.bounds.IntersectRay(ray, out d)) continue;
                    if (d > maxDistance || d >= best) continue;
                    best = d;
                    hitInfo = new RaycastHit { hitCollider = col, point = ray.GetPoint(d), distance = d };
                }
            }
            return !(hitInfo.hitCollider is null);
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    // World bounds: centre = transform.TransformPoint(center), size scaled by lossyScale.
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(transform.lossyScale, size);
                return new Bounds(transform.TransformPoint(center), new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)));
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }
}
