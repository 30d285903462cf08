// Stand-in for the Unity engine: 2D bodies, box colliders, trigger messages and line casts. There is
// no solid collision response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        Vector2? target;
        public void MovePosition(Vector2 position) => target = position;

        internal void Move(float dt)
        {
            Vector3 p = transform.position;
            // No gravity acts on bodies in this stub, unlike Unity, where a dynamic Rigidbody2D
            // falls with its default gravity scale of 1.
            Vector2 next = target ?? (Vector2)p + linearVelocity * dt;
            target = null;
            if (next != (Vector2)p) transform.position = new Vector3(next.x, next.y, p.z);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        /// <summary>
        /// Colliders other than BoxCollider2D have no size in this stub, unlike Unity, where each
        /// collider shape covers its own area.
        /// </summary>
        internal virtual Vector2 Extents => Vector2.zero;
        internal Vector2 Center => transform.TransformPoint(offset);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 Extents
        {
            // The box ignores rotation here, unlike Unity's BoxCollider2D, which turns with its
            // transform.
            get { Vector3 s = transform.lossyScale; return new Vector2(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y)) / 2; }
        }
    }

    public class Collision2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float fraction;
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> Colliders() => Host.Live<Collider2D>().Where(c => c.enabled).ToList();

        static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector2 d = a.Center - b.Center, e = a.Extents + b.Extents;
            return Mathf.Abs(d.x) < e.x && Mathf.Abs(d.y) < e.y;
        }

        // Moves the bodies, then sends OnTriggerEnter2D for each pair that starts to overlap: one
        // a trigger, one with a body, not both on the same body.
        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in Host.Live<Rigidbody2D>()) body.Move(dt);
            List<Collider2D> all = Colliders();
            List<Rigidbody2D> bodies = all.Select(c => c.attachedRigidbody).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    // Only OnTriggerEnter2D is ever sent here, while Unity also sends
                    // OnTriggerStay2D and OnTriggerExit2D.
                    if (!(a.isTrigger || b.isTrigger) || (ra is null && rb is null) || ReferenceEquals(ra, rb) || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    if (!contacts.Contains((a, b))) entered.Add((a, b));
                }
            contacts = now;
            foreach (var (a, b) in entered)
            {
                Enter(a, b);
                Enter(b, a);
            }
        }

        static void Enter(Collider2D self, Collider2D other)
        {
            Host.Send(self.gameObject, "OnTriggerEnter2D", other);
            Rigidbody2D body = self.attachedRigidbody;
            if (!(body is null) && body.gameObject != self.gameObject) Host.Send(body.gameObject, "OnTriggerEnter2D", other);
        }

        /// <summary>The colliders that the segment from start to end crosses, nearest first.</summary>
        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 d = end - start;
            foreach (Collider2D c in Colliders())
            {
                Vector2 lo = c.Center - c.Extents, hi = c.Center + c.Extents;
                float t0 = 0f, t1 = 1f;
                if (Slab(start.x, d.x, lo.x, hi.x, ref t0, ref t1) && Slab(start.y, d.y, lo.y, hi.y, ref t0, ref t1))
                    hits.Add(new RaycastHit2D { collider = c, fraction = t0 });
            }
            return hits.OrderBy(h => h.fraction).ToArray();
        }

        static bool Slab(float s, float d, float lo, float hi, ref float t0, ref float t1)
        {
            if (Mathf.Abs(d) < 1e-7f) return s >= lo && s <= hi;
            float a = (lo - s) / d, b = (hi - s) / d;
            if (a > b) (a, b) = (b, a);
            t0 = Mathf.Max(t0, a);
            t1 = Mathf.Min(t1, b);
            return t0 <= t1;
        }
    }
}
