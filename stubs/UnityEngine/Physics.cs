// A plain stand-in of the Unity engine's physics: every collider is an axis-aligned box (center,
// size) on its transform. Only the members that the game's scripts and the host call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal Vector3 Min(Vector3 shift = default) => transform.position + shift + center - size / 2;
        internal Vector3 Max(Vector3 shift = default) => transform.position + shift + center + size / 2;
        internal bool Overlaps(Collider other, Vector3 shift = default) => Physics.Overlap(Min(shift), Max(shift), other.Min(), other.Max());
    }

    /// <summary>
    /// A box with a center and size, like every collider here, unlike Unity's capsule, which is
    /// rounded and sized by radius and height.
    /// </summary>
    public class CapsuleCollider : Collider
    {
    }

    public class CharacterController : Collider
    {
        /// <summary>Moves by motion, keeping the bottom on top of the non-trigger collider below.</summary>
        public void Move(Vector3 motion)
        {
            Vector3 min = Min(motion), max = Max(motion);
            float bottom = Min().y, lift = 0;
            foreach (var c in Physics.Colliders(-1))
            {
                Vector3 cmin = c.Min(), cmax = c.Max();
                // Only colliders whose top is at or below the bottom can lift the controller, and
                // nothing at the sides stops the motion in this stub, unlike Unity's
                // CharacterController, which is blocked by any collider in its way and slides
                // along it.
                if (c != this && !c.isTrigger && cmax.y <= bottom + 0.01f
                    && min.x < cmax.x && cmin.x < max.x && min.z < cmax.z && cmin.z < max.z)
                    lift = Math.Max(lift, cmax.y - min.y);
            }
            transform.position += motion + Vector3.up * lift;
        }
    }

    public enum ForceMode { VelocityChange }

    /// <summary>
    /// A non-kinematic body falls, moves by its velocity and stops on a non-trigger collider of
    /// another object. Forces on a kinematic body do nothing.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity, angularVelocity;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic)
                velocity += force;
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (!isKinematic)
                angularVelocity += torque;
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        internal override void Simulate()
        {
            if (isKinematic)
                return;
            velocity += Vector3.down * (9.81f * Time.deltaTime);
            var step = velocity * Time.deltaTime;
            // A step that would overlap leaves the body where it is with all velocity cleared,
            // unlike Unity, which resolves the contact and lets the body slide or bounce; it also
            // steps by Time.deltaTime, where Unity simulates at its fixed timestep.
            if (Hits(step) && !Hits(Vector3.zero))
            {
                velocity = angularVelocity = Vector3.zero;
                return;
            }
            transform.position += step;
            transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * Time.deltaTime * 57.29578f, angularVelocity) * transform.rotation;
        }

        /// <summary>Whether a collider of this body, moved by shift, overlaps a non-trigger collider of another object.</summary>
        bool Hits(Vector3 shift) => GetComponentsInChildren<Collider>().Any(a => a.enabled && Physics.Colliders(-1).Any(b => !b.isTrigger
            && b.transform.root != transform.root && a.Overlaps(b, shift)));
    }

    public struct LayerMask
    {
        int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Transform transform;
    }

    /// <summary>Casts and overlaps see triggers too; a mask keeps the layers whose bit (1 &lt;&lt; layer) is set.</summary>
    public static class Physics
    {
        internal static IEnumerable<Collider> Colliders(int mask) =>
            Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (mask & (1 << c.gameObject.layer)) != 0);

        internal static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax) =>
            amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) =>
            Cast(start, end - start, 0, layerMask, out hitInfo);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Cast(origin, direction.normalized * maxDistance, radius, layerMask, out hitInfo);

        /// <summary>The nearest box, grown by radius, that the segment from start to start + delta enters.</summary>
        static bool Cast(Vector3 start, Vector3 delta, float radius, int mask, out RaycastHit hit)
        {
            hit = default;
            float best = 2;
            foreach (var c in Colliders(mask))
            {
                Vector3 min = c.Min() - Vector3.one * radius, max = c.Max() + Vector3.one * radius;
                float enter = 0, exit = 1;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(delta[i]) < 1e-9f)
                    {
                        if (start[i] < min[i] || start[i] > max[i])
                            enter = 2;
                        continue;
                    }
                    float a = (min[i] - start[i]) / delta[i], b = (max[i] - start[i]) / delta[i];
                    enter = Math.Max(enter, Math.Min(a, b));
                    exit = Math.Min(exit, Math.Max(a, b));
                }
                // A cast that starts inside a box hits it at its start with enter 0, unlike Unity,
                // whose raycasts and sphere casts skip colliders they begin inside.
                if (enter <= exit && enter < best)
                {
                    best = enter;
                    hit = new RaycastHit { point = start + delta * enter, transform = c.transform };
                }
            }
            return best <= 1;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Colliders(layerMask).Where(c => Touches(c, position, radius)).ToArray();

        static bool Touches(Collider c, Vector3 center, float radius)
        {
            var closest = Vector3.Max(c.Min(), Vector3.Min(center, c.Max()));
            return (closest - center).sqrMagnitude <= radius * radius;
        }

        /// <summary>Tested as five spheres along the segment.</summary>
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask) =>
            Colliders(layerMask).Where(c => Enumerable.Range(0, 5).Any(i => Touches(c, point0 + (point1 - point0) * (i / 4f), radius))).ToArray();

        /// <summary>The turned box against each collider, on the world axes and on the box's own.</summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            var box = Corners(-halfExtents, halfExtents).Select(p => center + orientation * p).ToArray();
            var inverse = Quaternion.Inverse(orientation);
            return Colliders(layerMask).Where(c =>
            {
                Vector3 min = c.Min(), max = c.Max();
                var local = Corners(min, max).Select(p => inverse * (p - center)).ToArray();
                return Overlap(box.Aggregate(Vector3.Min), box.Aggregate(Vector3.Max), min, max)
                    && Overlap(local.Aggregate(Vector3.Min), local.Aggregate(Vector3.Max), -halfExtents, halfExtents);
            }).ToArray();
        }

        static IEnumerable<Vector3> Corners(Vector3 min, Vector3 max) =>
            Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z));

        /// <summary>OnTriggerStay(other) on both sides of each overlapping pair of which one is a trigger.</summary>
        internal static void Triggers()
        {
            var all = Colliders(-1).ToArray();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    // Neither side needs a Rigidbody and only OnTriggerStay is sent, unlike Unity,
                    // which sends trigger messages only when one side has a Rigidbody and also
                    // sends OnTriggerEnter and OnTriggerExit.
                    if ((a.isTrigger || b.isTrigger) && a.transform.root != b.transform.root && a.Overlaps(b))
                    {
                        foreach (var c in a.gameObject.components.ToArray())
                            Engine.Send(c, "OnTriggerStay", b);
                        foreach (var c in b.gameObject.components.ToArray())
                            Engine.Send(c, "OnTriggerStay", a);
                    }
                }
        }
    }
}
