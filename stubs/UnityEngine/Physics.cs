// Stand-in for the Unity engine (headless): camera (screen <-> world: the canvas sits at the world
// origin, one unit per pixel) and 2D point tests against colliders' world bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        internal static Camera s_main;
        /// <summary>The first camera tagged MainCamera (or any camera); one is made if the scene has none.</summary>
        public static Camera main
        {
            get
            {
                if (!Object.IsNull(s_main) && s_main.gameObject.InScene) return s_main;
                var cams = Stage.AllComponents().OfType<Camera>().ToList();
                s_main = cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
                if (Object.IsNull(s_main))
                {
                    var go = new GameObject("Main Camera") { tag = "MainCamera" };
                    go.transform.position = new Vector3(0, 0, -10);
                    s_main = go.AddComponent<Camera>();
                }
                return s_main;
            }
        }
        public static Camera current => main;
        public static Camera[] allCameras => Stage.AllComponents().OfType<Camera>().ToArray();
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 960f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = Color.black;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)Screen.width / Screen.height;

        Vector3 CamPos => transform.position;
        public Vector3 ScreenToWorldPoint(Vector3 p) =>
            new Vector3(p.x - Screen.width / 2f + CamPos.x, p.y - Screen.height / 2f + CamPos.y, p.z + CamPos.z);
        public Vector3 WorldToScreenPoint(Vector3 p) =>
            new Vector3(p.x - CamPos.x + Screen.width / 2f, p.y - CamPos.y + Screen.height / 2f, p.z - CamPos.z);
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
        public Vector3 WorldToViewportPoint(Vector3 p) => ScreenToViewportPoint(WorldToScreenPoint(p));
        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(ViewportToScreenPoint(p));
        public Ray ScreenPointToRay(Vector3 p) { var w = ScreenToWorldPoint(p); return new Ray(new Vector3(w.x, w.y, CamPos.z), Vector3.forward); }
        public void Render() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { m_width = width; m_height = height; }
        public static RenderTexture active { get; set; }
        public bool Create() => true;
        public void Release() { }
    }

    public abstract class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Material material { get; set; }
        public Material sharedMaterial { get => material; set => material = value; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }

    public struct LayerMask
    {
        public int value { get; set; }
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int GetMask(params string[] layerNames) => -1;
        public static int NameToLayer(string layerName) => 0;
        public static string LayerToName(int layer) => "Default";
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public bool usedByEffector { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => gameObject.Existing(typeof(Rigidbody2D)) as Rigidbody2D;
        /// <summary>World bounds (rotation ignored).</summary>
        public abstract Bounds bounds { get; }
        public virtual bool OverlapPoint(Vector2 point)
        {
            var b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
        internal Vector3 Centre(Vector2 localShift)
        {
            Vector3 s = transform.lossyScale;
            Vector2 o = offset + localShift;
            return transform.position + new Vector3(o.x * s.x, o.y * s.y, 0);
        }
    }

    /// <summary>Size defaults to its RectTransform's rect (until set); offset as set.</summary>
    public sealed class BoxCollider2D : Collider2D
    {
        bool m_sizeSet;
        Vector2 m_size;
        public Vector2 size
        {
            get => m_sizeSet ? m_size : ((RectTransform)transform).rect.size;
            set { m_size = value; m_sizeSet = true; }
        }
        public float edgeRadius { get; set; }
        public bool autoTiling { get; set; }
        public override Bounds bounds
        {
            get
            {
                var rt = (RectTransform)transform;
                Vector2 shift = m_sizeSet ? Vector2.zero : rt.rect.center;
                Vector3 s = transform.lossyScale;
                Vector2 sz = size;
                return new Bounds(Centre(shift), new Vector3(Math.Abs(sz.x * s.x), Math.Abs(sz.y * s.y), 0));
            }
        }
    }

    /// <summary>Radius defaults to half its RectTransform's smaller side (until set).</summary>
    public sealed class CircleCollider2D : Collider2D
    {
        bool m_set; float m_radius;
        public float radius
        {
            get { if (m_set) return m_radius; var r = ((RectTransform)transform).rect; return Math.Min(r.width, r.height) / 2f; }
            set { m_radius = value; m_set = true; }
        }
        float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        public override Bounds bounds => new Bounds(Centre(Vector2.zero), new Vector3(WorldRadius * 2, WorldRadius * 2, 0));
        public override bool OverlapPoint(Vector2 point) => ((Vector2)Centre(Vector2.zero) - point).magnitude <= WorldRadius;
    }

    /// <summary>Treated as its RectTransform's rect.</summary>
    public sealed class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];
        public int pathCount { get; set; } = 1;
        public override Bounds bounds
        {
            get
            {
                var rt = (RectTransform)transform; var r = rt.rect; var s = transform.lossyScale;
                return new Bounds(Centre(r.center), new Vector3(Math.Abs(r.width * s.x), Math.Abs(r.height * s.y), 0));
            }
        }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public sealed class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic { get; set; }
        public float gravityScale { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        public bool simulated { get; set; } = true;
    }

    public struct RaycastHit2D
    {
        internal Collider2D m_collider;
        public Collider2D collider => m_collider;
        public Transform transform => Object.IsNull(m_collider) ? null : m_collider.transform;
        public Rigidbody2D rigidbody => Object.IsNull(m_collider) ? null : m_collider.attachedRigidbody;
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 centroid { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public static implicit operator bool(RaycastHit2D hit) => !Object.IsNull(hit.m_collider);
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

        // Enabled colliders on active objects that contain the point, topmost (drawn last) first.
        static List<Collider2D> At(Vector2 p)
        {
            var hits = Stage.AllObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.m_components.OfType<Collider2D>())
                .Where(c => !c.m_destroyed && c.enabled && c.OverlapPoint(p)).ToList();
            hits.Reverse();
            return hits;
        }
        static RaycastHit2D Hit(Collider2D c, Vector2 p) => new RaycastHit2D { m_collider = c, point = p, centroid = p };

        /// <summary>Point test at origin (the direction is not followed).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, float.PositiveInfinity);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            var c = At(origin).FirstOrDefault();
            return c == null ? default : Hit(c, origin);
        }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) => RaycastAll(origin, direction, float.PositiveInfinity);
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) =>
            At(origin).Select(c => Hit(c, origin)).ToArray();
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, Vector2.zero);
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            RaycastAll(ray.origin, Vector2.zero);
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) => At(point).FirstOrDefault();
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) => At(point).ToArray();
    }

    public struct RaycastHit
    {
        public Collider collider => null;
        public Transform transform => null;
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }
    public class Collider : Component { public bool enabled { get; set; } = true; }
    /// <summary>No 3D physics: nothing is ever hit.</summary>
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
        public static RaycastHit[] RaycastAll(Ray ray) => new RaycastHit[0];
    }
}
