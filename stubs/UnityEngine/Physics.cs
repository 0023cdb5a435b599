// Stand-in for the Unity engine (headless): camera (screen <-> world: the canvas sits at the world
// origin, one unit per pixel) and 2D point tests against colliders' world bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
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

        Vector3 CamPos => transform.position;
        public Vector3 ScreenToWorldPoint(Vector3 p) =>
            new Vector3(p.x - Screen.width / 2f + CamPos.x, p.y - Screen.height / 2f + CamPos.y, p.z + CamPos.z);
        public Vector3 WorldToScreenPoint(Vector3 p) =>
            new Vector3(p.x - CamPos.x + Screen.width / 2f, p.y - CamPos.y + Screen.height / 2f, p.z - CamPos.z);
    }

    public abstract class Collider2D : Behaviour
    {
        /// <summary>World bounds (rotation ignored).</summary>
        public abstract Bounds bounds { get; }
        public bool OverlapPoint(Vector2 point) => bounds.Contains(point);
        internal Vector3 Centre(Vector2 localShift)
        {
            Vector3 s = transform.lossyScale;
            return transform.position + new Vector3(localShift.x * s.x, localShift.y * s.y, 0);
        }
    }

    /// <summary>Its bounds are its RectTransform's rect.</summary>
    public sealed class BoxCollider2D : Collider2D
    {
        public override Bounds bounds
        {
            get
            {
                var rt = (RectTransform)transform;
                Vector2 shift = rt.rect.center;
                Vector3 s = transform.lossyScale;
                Vector2 sz = rt.rect.size;
                return new Bounds(Centre(shift), new Vector3(Math.Abs(sz.x * s.x), Math.Abs(sz.y * s.y), 0));
            }
        }
    }

    public struct RaycastHit2D
    {
        internal Collider2D m_collider;
        public Collider2D collider => m_collider;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        // Enabled colliders on active objects that contain the point, topmost (drawn last) first.
        static List<Collider2D> At(Vector2 p)
        {
            var hits = Stage.AllObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.m_components.OfType<Collider2D>())
                .Where(c => !c.m_destroyed && c.enabled && c.OverlapPoint(p)).ToList();
            hits.Reverse();
            return hits;
        }
        static RaycastHit2D Hit(Collider2D c) => new RaycastHit2D { m_collider = c };

        /// <summary>Point test at origin (the direction is not followed).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            var c = At(origin).FirstOrDefault();
            return c == null ? default : Hit(c);
        }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) =>
            At(origin).Select(Hit).ToArray();
    }
}
