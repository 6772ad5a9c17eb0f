// Stand-in for the Unity engine's physics: bodies move by their velocity each fixed step, colliders
// are boxes from their transforms, Linecast tests them. Nothing is solved: the host sends contacts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps registries of bodies and colliders that fill as components attach. The engine's fixed
    /// step and Linecast read them, dropping destroyed entries before each use.
    /// </summary>
    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic;
        public float mass = 1f, maxAngularVelocity = 7f;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        internal override void OnAttach() => Physics._bodies.Add(this);

        /// <summary>Kinematic bodies take no force.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            velocity += mode == ForceMode.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
        }
    }

    /// <summary>A unit box scaled by its transform.</summary>
    public class Collider : Behaviour
    {
        public bool isTrigger;
        internal override void OnAttach() => Physics._colliders.Add(this);
    }

    public class Collision
    {
        public Collision(GameObject other) { gameObject = other; }
        public GameObject gameObject { get; }
    }

    public static class Physics
    {
        internal static readonly List<Rigidbody> _bodies = new List<Rigidbody>();
        internal static readonly List<Collider> _colliders = new List<Collider>();

        internal static void Step(float dt)
        {
            _bodies.RemoveAll(b => b == null);
            foreach (var b in _bodies.ToArray())
                if (!b.isKinematic && b.gameObject.activeInHierarchy) b.position += b.velocity * dt;
        }

        /// <summary>True if the segment meets an active collider's box that it does not start inside.</summary>
        public static bool Linecast(Vector3 start, Vector3 end)
        {
            _colliders.RemoveAll(c => c == null);
            foreach (var c in _colliders)
            {
                if (!c.isActiveAndEnabled) continue;
                Vector3 center = c.transform.position, half = c.transform.lossyScale / 2f;
                if (Inside(start, center, half)) continue;
                float enter = 0f, exit = 1f;
                if (Slab(start.x, end.x, center.x, Math.Abs(half.x), ref enter, ref exit)
                    && Slab(start.y, end.y, center.y, Math.Abs(half.y), ref enter, ref exit)
                    && Slab(start.z, end.z, center.z, Math.Abs(half.z), ref enter, ref exit)) return true;
            }
            return false;
        }

        private static bool Inside(Vector3 p, Vector3 c, Vector3 h) =>
            Math.Abs(p.x - c.x) <= Math.Abs(h.x) && Math.Abs(p.y - c.y) <= Math.Abs(h.y) && Math.Abs(p.z - c.z) <= Math.Abs(h.z);

        private static bool Slab(float from, float to, float center, float half, ref float enter, ref float exit)
        {
            float d = to - from;
            if (Math.Abs(d) < 1e-9f) return Math.Abs(from - center) <= half;
            float t1 = (center - half - from) / d, t2 = (center + half - from) / d;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }
    }
}
