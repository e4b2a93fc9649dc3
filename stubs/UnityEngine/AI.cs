// A plain stand-in of the Unity engine's navigation: the walkable surface is the top of static
// non-trigger colliders, and an agent moves straight to its destination. Only the members that the
// game's scripts call.
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathInvalid }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The point of the surface straight above or below, within maxDistance.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            bool found = false;
            foreach (var c in Physics.Colliders(-1))
            {
                Vector3 min = c.Min(), max = c.Max();
                if (!c.gameObject.isStatic || c.isTrigger || Math.Abs(max.y - sourcePosition.y) > maxDistance
                    || sourcePosition.x < min.x || sourcePosition.x > max.x || sourcePosition.z < min.z || sourcePosition.z > max.z)
                    continue;
                maxDistance = Math.Abs(max.y - sourcePosition.y);
                hit.position = new Vector3(sourcePosition.x, max.y, sourcePosition.z);
                found = true;
            }
            return found;
        }
    }

    /// <summary>Moves straight to its destination at its speed, facing the way it goes.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public int avoidancePriority = 50;
        public bool isStopped;
        public NavMeshPathStatus pathStatus { get; private set; } = NavMeshPathStatus.PathInvalid;
        Vector3 destination;

        public float remainingDistance => pathStatus == NavMeshPathStatus.PathComplete ? (destination - transform.position).magnitude : 0;
        public bool hasPath => remainingDistance > 0;
        public Vector3 velocity => enabled && !isStopped && hasPath ? (destination - transform.position).normalized * speed : Vector3.zero;

        /// <summary>A path is found when the destination lies over or under the walkable surface.</summary>
        public bool SetDestination(Vector3 target)
        {
            bool found = NavMesh.SamplePosition(target, out var hit, float.PositiveInfinity, NavMesh.AllAreas);
            pathStatus = found ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;
            destination = hit.position;
            return found;
        }

        internal override void Simulate()
        {
            var step = velocity * Time.deltaTime;
            if (step.sqrMagnitude == 0)
                return;
            transform.position = step.magnitude < remainingDistance ? transform.position + step : destination;
            if (step.x != 0 || step.z != 0)
                transform.rotation = Quaternion.LookRotation(new Vector3(step.x, 0, step.z), Vector3.up);
        }
    }
}
