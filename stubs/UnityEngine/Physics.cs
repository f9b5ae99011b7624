// Stand-in for the Unity engine, not Unity's code: bodies moved by their velocity, box-shaped
// colliders, contact messages and ray tests.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Moves its object by its velocity each frame; it has no gravity of its own.
    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    // Every collider is a box of size around center, in its object's space.
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal Vector3 worldCenter { get { return transform.position + transform.rotation * center; } }

        internal bool Overlaps(Collider other)
        {
            Vector3 gap = worldCenter - other.worldCenter;
            for (int axis = 0; axis < 3; axis++)
            {
                if (System.Math.Abs(gap[axis]) >= (size[axis] + other.size[axis]) / 2f)
                {
                    return false;
                }
            }
            return true;
        }

        // Distance along a unit direction to where the ray enters the box, or infinity.
        internal float RayDistance(Vector3 origin, Vector3 direction)
        {
            Vector3 middle = worldCenter;
            float near = 0f;
            float far = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float low = middle[axis] - size[axis] / 2f - origin[axis];
                float high = middle[axis] + size[axis] / 2f - origin[axis];
                if (direction[axis] == 0f)
                {
                    if (low > 0f || high < 0f)
                    {
                        return float.PositiveInfinity;
                    }
                    continue;
                }
                float t1 = low / direction[axis];
                float t2 = high / direction[axis];
                near = System.Math.Max(near, System.Math.Min(t1, t2));
                far = System.Math.Min(far, System.Math.Max(t1, t2));
            }
            return near <= far ? near : float.PositiveInfinity;
        }
    }

    public class BoxCollider : Collider
    {
    }

    public class SphereCollider : Collider
    {
    }

    public class CapsuleCollider : Collider
    {
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            direction.Normalize();
            // A ray starting inside a box counts as a hit at distance 0 here, while Unity's
            // raycast misses colliders its origin lies in.
            return Colliders().Any(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.RayDistance(origin, direction) <= maxDistance);
        }

        private static List<Collider> Colliders()
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled).ToList();
        }

        // Moves the bodies, then tells both sides of each pair of objects that have just begun to overlap.
        internal static void Step(float deltaTime)
        {
            foreach (Rigidbody body in Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null))
            {
                // Bodies only move here; nothing stops them at a collider, unlike Unity, which
                // pushes non-trigger colliders apart.
                body.transform.position += body.velocity * deltaTime;
            }
            List<Collider> colliders = Colliders();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    // Any two colliders under different roots get messages here, while Unity needs
                    // a Rigidbody on at least one side; only entry is reported, with no Stay or
                    // Exit messages.
                    if (colliders[i].transform.root != colliders[j].transform.root && colliders[i].Overlaps(colliders[j]))
                    {
                        now.Add((colliders[i], colliders[j]));
                    }
                }
            }
            List<(Collider, Collider)> begun = now.Where(pair => !touching.Contains(pair)).ToList();
            touching = now;
            foreach ((Collider a, Collider b) in begun)
            {
                Send(a, b);
                Send(b, a);
            }
        }

        // To the collider's own object and to its nearest parent holding a Rigidbody.
        private static void Send(Collider self, Collider other)
        {
            Transform body = self.transform;
            while (body != null && body.gameObject.GetComponent<Rigidbody>() == null)
            {
                body = body.parent;
            }
            bool trigger = self.isTrigger || other.isTrigger;
            foreach (GameObject target in new[] { self.gameObject, body?.gameObject }.Where(t => t != null).Distinct())
            {
                foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToList())
                {
                    if (trigger)
                    {
                        behaviour.Call("OnTriggerEnter", other);
                    }
                    else
                    {
                        behaviour.Call("OnCollisionEnter", new Collision { collider = other });
                    }
                }
            }
        }
    }
}
