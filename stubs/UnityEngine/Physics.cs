// Stand-in of Unity's 2D physics queries and trigger messages (boxes and circles, no simulation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal Vector2 center { get { return transform.TransformPoint(offset); } }
        internal float angle { get { return transform.eulerAngles.z * (float)Math.PI / 180f; } }

        internal Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D r = t.GetComponent<Rigidbody2D>();
                    if (r) return r;
                }
                return null;
            }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal Vector2 half
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(size.x * Math.Abs(s.x), size.y * Math.Abs(s.y)) * 0.5f;
            }
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float world_radius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }
    }

    /// <summary>
    /// Rigidbody2D has no members here, while Unity's carries velocity, mass and the simulation;
    /// here it only groups colliders for attachedRigidbody.
    /// </summary>
    public sealed class Rigidbody2D : Component { }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider; }
    }

    public class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        const float skin = 1e-4f;
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        // A box or circle in world space: centre, rotation and half extents (radius in half.x for a circle).
        struct Shape
        {
            public Vector2 center, half;
            public float angle;
            public bool circle;
        }

        static Shape ShapeOf(Collider2D c)
        {
            if (c is CircleCollider2D cc) return new Shape { center = c.center, half = new Vector2(cc.world_radius, cc.world_radius), circle = true };
            return new Shape { center = c.center, half = ((BoxCollider2D)c).half, angle = c.angle };
        }

        static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            return Engine.scene_objects.Where(g => g && g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.components).OfType<Collider2D>().Where(c => c && c.enabled);
        }

        static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }

        static Vector2 Rotate(Vector2 v, float a)
        {
            float cos = (float)Math.Cos(a), sin = (float)Math.Sin(a);
            return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
        }

        static bool Overlap(Shape a, Shape b)
        {
            if (a.circle && b.circle) return (a.center - b.center).magnitude < a.half.x + b.half.x - skin;
            if (a.circle) return Overlap(b, a);
            if (b.circle)
            {
                Vector2 local = Rotate(b.center - a.center, -a.angle);
                Vector2 near = new Vector2(Math.Max(-a.half.x, Math.Min(a.half.x, local.x)), Math.Max(-a.half.y, Math.Min(a.half.y, local.y)));
                bool inside = Math.Abs(local.x) < a.half.x && Math.Abs(local.y) < a.half.y;
                return inside || (local - near).magnitude < b.half.x - skin;
            }
            Vector2[] axes = { Rotate(new Vector2(1f, 0f), a.angle), Rotate(new Vector2(0f, 1f), a.angle), Rotate(new Vector2(1f, 0f), b.angle), Rotate(new Vector2(0f, 1f), b.angle) };
            Vector2 d = b.center - a.center;
            foreach (Vector2 axis in axes)
            {
                float ra = Extent(a, axis), rb = Extent(b, axis);
                if (Math.Abs(Dot(d, axis)) >= ra + rb - skin) return false;
            }
            return true;
        }

        static float Extent(Shape s, Vector2 axis)
        {
            return s.half.x * Math.Abs(Dot(Rotate(new Vector2(1f, 0f), s.angle), axis)) + s.half.y * Math.Abs(Dot(Rotate(new Vector2(0f, 1f), s.angle), axis));
        }

        // Distance along the ray where it enters the shape (0 when it starts inside), or -1.
        static float Enter(Shape s, Vector2 origin, Vector2 dir)
        {
            if (s.circle)
            {
                Vector2 m = origin - s.center;
                float c = Dot(m, m) - s.half.x * s.half.x;
                if (c <= 0f) return 0f;
                float b = Dot(m, dir), disc = b * b - c;
                if (b > 0f || disc < 0f) return -1f;
                return -b - (float)Math.Sqrt(disc);
            }
            Vector2 o = Rotate(origin - s.center, -s.angle), d = Rotate(dir, -s.angle);
            float tmin = 0f, tmax = float.PositiveInfinity;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y, h = i == 0 ? s.half.x : s.half.y;
                if (Math.Abs(di) < 1e-8f)
                {
                    if (Math.Abs(oi) > h) return -1f;
                    continue;
                }
                float t1 = (-h - oi) / di, t2 = (h - oi) / di;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            return tmin <= tmax ? tmin : -1f;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction * (1f / direction.magnitude);
            var best = new RaycastHit2D();
            float best_t = float.PositiveInfinity;
            foreach (Collider2D c in Colliders(layerMask))
            {
                float t = Enter(ShapeOf(c), origin, dir);
                if (t >= 0f && t <= distance && t < best_t)
                {
                    best_t = t;
                    best = new RaycastHit2D { collider = c, point = origin + dir * t, distance = t };
                }
            }
            return best;
        }

        static IEnumerable<Collider2D> InBox(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            var box = new Shape { center = point, half = size * 0.5f, angle = angle * (float)Math.PI / 180f };
            return Colliders(layerMask).Where(c => Overlap(box, ShapeOf(c)));
        }

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            return InBox(point, size, angle, layerMask).FirstOrDefault();
        }

        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            return InBox(point, size, angle, layerMask).ToArray();
        }

        public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            int n = 0;
            foreach (Collider2D c in InBox(point, size, angle, layerMask).Take(results.Length)) results[n++] = c;
            return n;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var circle = new Shape { center = point, half = new Vector2(radius, radius), circle = true };
            return Colliders(layerMask).Where(c => Overlap(circle, ShapeOf(c))).ToArray();
        }

        // Each frame before Update: enter, stay and exit messages for overlapping pairs where one is a trigger.
        internal static void SendTriggers()
        {
            List<Collider2D> all = Colliders(~0).ToList();
            Shape[] shapes = all.Select(ShapeOf).ToArray();
            Rigidbody2D[] bodies = all.Select(c => c.attachedRigidbody).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (!a.isTrigger && !b.isTrigger || a.gameObject == b.gameObject) continue;
                    // As in Unity, two colliders under the same Rigidbody2D never trigger each
                    // other.
                    if (bodies[i] && bodies[i] == bodies[j]) continue;
                    if ((shapes[i].center - shapes[j].center).magnitude > shapes[i].half.magnitude + shapes[j].half.magnitude) continue;
                    if (Overlap(shapes[i], shapes[j])) now.Add((a, b));
                }
            }
            foreach (var pair in now) Message(pair, touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList()) Message(pair, "OnTriggerExit2D");
            touching.Clear();
            touching.UnionWith(now);
        }

        // A collider disabled by an earlier message of this frame gets no more of them.
        static void Message((Collider2D a, Collider2D b) pair, string message)
        {
            if (!pair.a || !pair.b || !pair.a.enabled || !pair.b.enabled) return;
            Tell(pair.a, pair.b, message);
            if (pair.a && pair.b) Tell(pair.b, pair.a, message);
        }

        static void Tell(Collider2D self, Collider2D other, string message)
        {
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody2D r = self.attachedRigidbody;
            if (r && r.gameObject != self.gameObject) targets.Add(r.gameObject);
            foreach (GameObject g in targets)
            {
                foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>())
                {
                    if (b.awoken && g.activeInHierarchy) Engine.Send(b, message, other); // disabled behaviours get trigger messages too, as in Unity
                }
            }
        }

        internal static void ResetState() { touching.Clear(); }
    }
}
