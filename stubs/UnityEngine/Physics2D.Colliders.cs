// Stand-in for Unity's 2D physics: the colliders (circle, box, polygon as its points' bounding circle)
// and what a contact hands to OnCollisionEnter2D (Collision2D, ContactPoint2D).
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        // The collider's place in the world: centre of its local origin, its right axis and its scale.
        internal void Frame(out float x, out float y, out float ux, out float uy, out float sx, out float sy)
        {
            Transform t = transform;
            Vector3 position = t.position;
            Vector3 right = t.right;
            Vector3 scale = t.lossyScale;
            sx = scale.x;
            sy = scale.y;
            x = position.x;
            y = position.y;
            ux = right.x;
            uy = right.y;
        }

        // Local point (already scaled) to world.
        internal static void ToWorld(float x, float y, float ux, float uy, float lx, float ly, out float wx, out float wy)
        {
            wx = x + ux * lx - uy * ly;
            wy = y + uy * lx + ux * ly;
        }

        internal virtual Physics2D.Shape GetShape()
        {
            Frame(out float x, out float y, out float ux, out float uy, out float sx, out float sy);
            Physics2D.Shape shape = new Physics2D.Shape();
            ToWorld(x, y, ux, uy, offset.x * sx, offset.y * sy, out shape.x, out shape.y);
            return shape;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Physics2D.Shape GetShape()
        {
            Frame(out float x, out float y, out float ux, out float uy, out float sx, out float sy);
            Physics2D.Shape shape = new Physics2D.Shape();
            ToWorld(x, y, ux, uy, offset.x * sx, offset.y * sy, out shape.x, out shape.y);
            shape.r = radius * Math.Max(Math.Abs(sx), Math.Abs(sy));
            return shape;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override Physics2D.Shape GetShape()
        {
            Frame(out float x, out float y, out float ux, out float uy, out float sx, out float sy);
            Physics2D.Shape shape = new Physics2D.Shape();
            ToWorld(x, y, ux, uy, offset.x * sx, offset.y * sy, out shape.x, out shape.y);
            shape.box = true;
            shape.hx = Math.Abs(size.x * sx) / 2f;
            shape.hy = Math.Abs(size.y * sy) / 2f;
            shape.ux = ux;
            shape.uy = uy;
            return shape;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        // Unity's default path when there is no sprite: a pentagon.
        public Vector2[] points { get; set; } =
        {
            new Vector2(0f, 0.5f), new Vector2(-0.4755f, 0.1545f), new Vector2(-0.2939f, -0.4045f),
            new Vector2(0.2939f, -0.4045f), new Vector2(0.4755f, 0.1545f)
        };

        /// <summary>
        /// Unlike Unity, which collides with the exact polygon, this stub returns one circle: its
        /// centre is the middle of the scaled points' bounding box and its radius reaches the
        /// farthest point, so any corners it covers between vertices still touch.
        /// </summary>
        internal override Physics2D.Shape GetShape()
        {
            Frame(out float x, out float y, out float ux, out float uy, out float sx, out float sy);
            Vector2[] path = points;
            float minX = 0f, minY = 0f, maxX = 0f, maxY = 0f;
            for (int i = 0; i < path.Length; i++)
            {
                float px = path[i].x * sx, py = path[i].y * sy;
                if (i == 0 || px < minX) minX = px;
                if (i == 0 || px > maxX) maxX = px;
                if (i == 0 || py < minY) minY = py;
                if (i == 0 || py > maxY) maxY = py;
            }
            float cx = (minX + maxX) / 2f, cy = (minY + maxY) / 2f;
            float r2 = 0f;
            for (int i = 0; i < path.Length; i++)
            {
                float dx = path[i].x * sx - cx, dy = path[i].y * sy - cy;
                r2 = Math.Max(r2, dx * dx + dy * dy);
            }
            Physics2D.Shape shape = new Physics2D.Shape();
            ToWorld(x, y, ux, uy, cx + offset.x * sx, cy + offset.y * sy, out shape.x, out shape.y);
            shape.r = MathF.Sqrt(r2);
            return shape;
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; }

        internal ContactPoint2D(Vector2 point)
        {
            this.point = point;
        }
    }

    public class Collision2D
    {
        readonly Vector2 point;

        /// <summary>The other collider of the contact.</summary>
        public Collider2D collider { get; }
        /// <summary>
        /// Unity lists every contact point of the touch, but this stub always hands back a
        /// one-element array built from the single point given to the constructor.
        /// </summary>
        public ContactPoint2D[] contacts => new[] { new ContactPoint2D(point) };

        internal Collision2D(Collider2D collider, Vector2 point)
        {
            this.collider = collider;
            this.point = point;
        }
    }
}
