// Stand-in for Unity's 2D physics: the Physics2D queries (Raycast, OverlapCircleAll), the layer
// collision matrix, RaycastHit2D, and the fixed step that the host loop runs (Simulate): it moves the
// rigidbodies and sends OnTriggerEnter2D / OnCollisionEnter2D to a pair of colliders that starts to
// overlap. Contacts are not solved; bodies pass through each other.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; set; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        // Every layer but Unity's "Ignore Raycast" (2).
        public const int DefaultRaycastLayers = ~(1 << 2);

        // A circle (r) or a box turned by its right axis (ux, uy) with half sizes hx, hy; x, y is the centre.
        internal struct Shape
        {
            public bool box;
            public float x, y, r, hx, hy, ux, uy;
        }

        struct Pair : IEquatable<Pair>
        {
            readonly Collider2D a, b;

            public Pair(Collider2D a, Collider2D b)
            {
                this.a = a;
                this.b = b;
            }

            public bool Equals(Pair other)
            {
                return (ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b)) || (ReferenceEquals(a, other.b) && ReferenceEquals(b, other.a));
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
            }
        }

        static readonly bool[,] ignoredLayers = new bool[32, 32];
        static HashSet<Pair> touching = new HashSet<Pair>();
        static HashSet<Pair> nowTouching = new HashSet<Pair>();
        static readonly List<(int i, int j)> newTriggers = new List<(int, int)>();
        static readonly List<Collider2D> live = new List<Collider2D>();
        static Shape[] shapes = new Shape[256];
        static Rigidbody2D[] bodies = new Rigidbody2D[256];

        /// <summary>The layer collision matrix of the project's physics settings: contacts only, not queries.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignoredLayers[layer1, layer2] = ignore;
            ignoredLayers[layer2, layer1] = ignore;
        }

        public static void Simulate(float step)
        {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.Step(step);
            }

            live.Clear();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (Counts(c))
                {
                    live.Add(c);
                }
            }
            if (shapes.Length < live.Count)
            {
                shapes = new Shape[live.Count * 2];
                bodies = new Rigidbody2D[live.Count * 2];
            }
            for (int i = 0; i < live.Count; i++)
            {
                shapes[i] = live[i].GetShape();
                bodies[i] = live[i].attachedRigidbody;
            }

            nowTouching.Clear();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Rigidbody2D bodyA = bodies[i], bodyB = bodies[j];
                    // Neither has a body, or both share one: no contact.
                    if (ReferenceEquals(bodyA, bodyB) || !Overlap(ref shapes[i], ref shapes[j]))
                    {
                        continue;
                    }
                    Collider2D a = live[i], b = live[j];
                    // An earlier message of this step may have turned one of them off.
                    if (ignoredLayers[a.gameObject.layer, b.gameObject.layer] || !Counts(a) || !Counts(b))
                    {
                        continue;
                    }
                    Pair pair = new Pair(a, b);
                    if (!touching.Contains(pair) && (a.isTrigger || b.isTrigger))
                    {
                        newTriggers.Add((i, j));
                        continue;
                    }
                    nowTouching.Add(pair);
                    if (!touching.Contains(pair))
                    {
                        Enter(a, bodyA, ref shapes[i], b, bodyB, ref shapes[j]);
                    }
                }
            }
            // New trigger contacts come after the solid ones, so that a trigger within a solid
            // collider of its own object does not reach what that collider touches: the solver would
            // keep them apart (a shot's inner trigger and the enemy its body hits).
            foreach ((int i, int j) in newTriggers)
            {
                Collider2D a = live[i], b = live[j];
                if (Counts(a) && Counts(b) && !Enclosed(a, b) && !Enclosed(b, a))
                {
                    nowTouching.Add(new Pair(a, b));
                    Enter(a, bodies[i], ref shapes[i], b, bodies[j], ref shapes[j]);
                }
            }
            newTriggers.Clear();
            HashSet<Pair> previous = touching;
            touching = nowTouching;
            nowTouching = previous;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D hit = new RaycastHit2D();
            float length = MathF.Sqrt(direction.x * direction.x + direction.y * direction.y);
            if (length == 0f)
            {
                return hit;
            }
            float dx = direction.x / length, dy = direction.y / length;
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || !Counts(c))
                {
                    continue;
                }
                Shape shape = c.GetShape();
                // A ray that starts inside a collider hits it at distance 0.
                if (RayEntry(ref shape, origin.x, origin.y, dx, dy, out float t) && (hit.collider == null ? t <= distance : t < hit.distance))
                {
                    hit.collider = c;
                    hit.distance = t;
                    hit.point = new Vector2(origin.x + dx * t, origin.y + dy * t);
                }
            }
            return hit;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            Shape circle = new Shape { x = point.x, y = point.y, r = radius };
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || !Counts(c))
                {
                    continue;
                }
                Shape shape = c.GetShape();
                if (Overlap(ref circle, ref shape))
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        static bool Enclosed(Collider2D trigger, Collider2D other)
        {
            Shape t = trigger.GetShape();
            foreach (Collider2D solid in trigger.GetComponents<Collider2D>())
            {
                Shape s = solid.GetShape();
                if (trigger.isTrigger && !solid.isTrigger && !other.isTrigger && !s.box && !t.box && nowTouching.Contains(new Pair(solid, other))
                    && MathF.Sqrt((s.x - t.x) * (s.x - t.x) + (s.y - t.y) * (s.y - t.y)) + t.r <= s.r)
                {
                    return true;
                }
            }
            return false;
        }

        static bool Counts(Collider2D c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        static void Enter(Collider2D a, Rigidbody2D bodyA, ref Shape shapeA, Collider2D b, Rigidbody2D bodyB, ref Shape shapeB)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Send(a, bodyA, "OnTriggerEnter2D", b);
                Send(b, bodyB, "OnTriggerEnter2D", a);
                return;
            }
            // A point between them: the nearest point of b to a's centre, halfway back into a.
            Closest(ref shapeB, shapeA.x, shapeA.y, out float bx, out float by);
            Closest(ref shapeA, bx, by, out float ax, out float ay);
            Vector2 point = new Vector2((ax + bx) / 2f, (ay + by) / 2f);
            Send(a, bodyA, "OnCollisionEnter2D", new Collision2D(b, point));
            Send(b, bodyB, "OnCollisionEnter2D", new Collision2D(a, point));
        }

        // The message goes to the collider's object and, when the body is on another object, to the body's.
        static void Send(Collider2D self, Rigidbody2D body, string message, object other)
        {
            GameObject target = self.gameObject;
            target.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != target)
            {
                body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            }
        }

        static bool Overlap(ref Shape a, ref Shape b)
        {
            if (!a.box && !b.box)
            {
                float dx = b.x - a.x, dy = b.y - a.y, r = a.r + b.r;
                return dx * dx + dy * dy <= r * r;
            }
            if (a.box && b.box)
            {
                return OverlapOn(ref a, ref b, a.ux, a.uy) && OverlapOn(ref a, ref b, -a.uy, a.ux)
                    && OverlapOn(ref a, ref b, b.ux, b.uy) && OverlapOn(ref a, ref b, -b.uy, b.ux);
            }
            ref Shape circle = ref a.box ? ref b : ref a;
            ref Shape box = ref a.box ? ref a : ref b;
            Closest(ref box, circle.x, circle.y, out float qx, out float qy);
            float ex = qx - circle.x, ey = qy - circle.y;
            return ex * ex + ey * ey <= circle.r * circle.r;
        }

        // True when the two boxes' projections on axis (nx, ny) overlap.
        static bool OverlapOn(ref Shape a, ref Shape b, float nx, float ny)
        {
            float centreDistance = Math.Abs((b.x - a.x) * nx + (b.y - a.y) * ny);
            return centreDistance <= Extent(ref a, nx, ny) + Extent(ref b, nx, ny);
        }

        static float Extent(ref Shape s, float nx, float ny)
        {
            return s.hx * Math.Abs(s.ux * nx + s.uy * ny) + s.hy * Math.Abs(-s.uy * nx + s.ux * ny);
        }

        // The point of the shape nearest to (px, py); the point itself when it is inside.
        static void Closest(ref Shape s, float px, float py, out float qx, out float qy)
        {
            float dx = px - s.x, dy = py - s.y;
            if (s.box)
            {
                float lx = Math.Clamp(dx * s.ux + dy * s.uy, -s.hx, s.hx);
                float ly = Math.Clamp(-dx * s.uy + dy * s.ux, -s.hy, s.hy);
                qx = s.x + s.ux * lx - s.uy * ly;
                qy = s.y + s.uy * lx + s.ux * ly;
                return;
            }
            float d = MathF.Sqrt(dx * dx + dy * dy);
            if (d <= s.r)
            {
                qx = px;
                qy = py;
                return;
            }
            qx = s.x + dx / d * s.r;
            qy = s.y + dy / d * s.r;
        }

        // Distance along the unit ray (dx, dy) from (ox, oy) to where it enters the shape; 0 from inside.
        static bool RayEntry(ref Shape s, float ox, float oy, float dx, float dy, out float t)
        {
            t = 0f;
            float mx = ox - s.x, my = oy - s.y;
            if (!s.box)
            {
                float c = mx * mx + my * my - s.r * s.r;
                if (c <= 0f)
                {
                    return true;
                }
                float b = mx * dx + my * dy;
                float disc = b * b - c;
                if (b > 0f || disc < 0f)
                {
                    return false;
                }
                t = -b - MathF.Sqrt(disc);
                return true;
            }
            float lo = float.NegativeInfinity, hi = float.PositiveInfinity;
            if (!Slab(mx * s.ux + my * s.uy, dx * s.ux + dy * s.uy, s.hx, ref lo, ref hi)
                || !Slab(-mx * s.uy + my * s.ux, -dx * s.uy + dy * s.ux, s.hy, ref lo, ref hi)
                || lo > hi || hi < 0f)
            {
                return false;
            }
            t = Math.Max(lo, 0f);
            return true;
        }

        // Narrows [lo, hi] to where the ray (local start l, step ld) lies within -h..h on one box axis.
        static bool Slab(float l, float ld, float h, ref float lo, ref float hi)
        {
            if (Math.Abs(ld) < 1e-9f)
            {
                return Math.Abs(l) <= h;
            }
            float t1 = (-h - l) / ld, t2 = (h - l) / ld;
            lo = Math.Max(lo, Math.Min(t1, t2));
            hi = Math.Min(hi, Math.Max(t1, t2));
            return true;
        }
    }
}
