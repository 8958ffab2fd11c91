// Stand-in for Unity's navigation (UnityEngine.AI): an agent that walks straight to its destination.
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public struct NavMeshHit
    {
        Vector3 hitPosition;
        bool hitFound;

        public Vector3 position
        {
            get { return hitPosition; }
            set { hitPosition = value; }
        }

        public bool hit
        {
            get { return hitFound; }
            set { hitFound = value; }
        }
    }

    // The whole world is walkable: every point is on the mesh.
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            hit.position = sourcePosition;
            hit.hit = true;
            return true;
        }

        // Unity's built-in areas: Walkable 0, Not Walkable 1, Jump 2; names compare case-insensitively.
        public static int GetAreaFromName(string areaName)
        {
            if (string.Equals(areaName, "Walkable", StringComparison.OrdinalIgnoreCase))
            {
                return 0;
            }
            if (string.Equals(areaName, "Not Walkable", StringComparison.OrdinalIgnoreCase))
            {
                return 1;
            }
            if (string.Equals(areaName, "Jump", StringComparison.OrdinalIgnoreCase))
            {
                return 2;
            }
            return -1;
        }
    }

    // Moves in a straight line at speed each frame, stops at the destination or stoppingDistance,
    // and faces the way it moves (turning about y only). The mesh is flat: it keeps its height.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;

        bool stopped;
        bool pathSet;
        Vector3 target;
        Vector3 lastMove;

        public bool isStopped
        {
            get { return stopped; }
            set { stopped = value; }
        }

        public NavMeshPathStatus pathStatus
        {
            get { return NavMeshPathStatus.PathComplete; }
        }

        public bool isOnNavMesh
        {
            get { return true; }
        }

        // The move per second of the last frame; zero while not moving.
        public Vector3 velocity
        {
            get { return isActiveAndEnabled ? lastMove : Vector3.zero; }
        }

        public float remainingDistance
        {
            get { return pathSet ? Vector3.Distance(transform.position, target) : 0f; }
        }

        public bool SetDestination(Vector3 target)
        {
            this.target = new Vector3(target.x, transform.position.y, target.z);
            pathSet = true;
            return true;
        }

        internal override void EngineUpdate()
        {
            lastMove = Vector3.zero;
            if (!pathSet || stopped)
            {
                return;
            }
            Vector3 from = transform.position;
            Vector3 toTarget = target - from;
            float distance = toTarget.magnitude;
            float travel = distance - stoppingDistance;
            if (travel <= 0f || distance < 1e-6f)
            {
                return;
            }
            float step = Mathf.Min(Mathf.Max(0f, speed) * Time.deltaTime, travel);
            if (step <= 0f)
            {
                return;
            }
            Vector3 dir = toTarget / distance;
            transform.position = from + dir * step;
            lastMove = dir * (step / Time.deltaTime);
            if (dir.x * dir.x + dir.z * dir.z > 1e-8f)
            {
                transform.rotation = Quaternion.Euler(0f, Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg, 0f);
            }
        }
    }
}
