// Stand-in of Unity's NavMeshAgent, NavMesh and NavMeshHit: the whole world is walkable; an agent walks straight to its destination.
using System;

namespace UnityEngine
{
    public struct NavMeshHit
    {
        public Vector3 position;
        public float distance;
        public bool hit;
    }

    public static class NavMesh
    {
        // Every point is on the mesh, so the nearest mesh point is the point itself.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, distance = 0f, hit = true };
            return true;
        }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool updateRotation = true;
        [NonSerialized] bool hasPath, stopped;
        [NonSerialized] Vector3 target;

        public Vector3 velocity { get; private set; }
        public bool pathPending => false;
        public bool isOnNavMesh => isActiveAndEnabled;
        public bool isStopped => stopped;
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, target) : 0f;
        public Vector3 destination { get => hasPath ? target : transform.position; set => SetDestination(value); }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
            this.target = target; hasPath = true;
            return true;
        }
        public void Stop() { stopped = true; velocity = Vector3.zero; }
        public void Resume() => stopped = false;
        public void ResetPath() { hasPath = false; velocity = Vector3.zero; }

        // Each frame: walks toward the destination at speed until within stoppingDistance, facing where it goes.
        void Update()
        {
            velocity = Vector3.zero;
            if (!hasPath || stopped || Time.deltaTime <= 0f) return;
            Vector3 from = transform.position, to = target - from;
            float step = Mathf.Min(speed * Time.deltaTime, to.magnitude - stoppingDistance);
            if (step <= 0f) return;
            transform.position = from + to.normalized * step;
            velocity = (transform.position - from) / Time.deltaTime;
            Vector3 flat = new Vector3(to.x, 0f, to.z);
            if (updateRotation && flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }
}
