// Stand-in for Unity's NavMeshAgent; part of the engine stand-in. There is no navigation mesh: each frame the agent
// walks straight toward its destination on its own level (y kept) at its speed, stopping at stoppingDistance.
namespace UnityEngine
{
    public class NavMeshAgent : Behaviour
    {
        Vector3 simPos, lastWritten, dest;
        bool placed, hasPath, updatePos = true;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; } = 120f;
        public float stoppingDistance { get; set; }
        public bool updateRotation { get; } = true;
        public Vector3 velocity { get; private set; }

        /// <summary>False: only nextPosition advances and the transform stays put. Setting it true brings the transform
        /// to the agent.</summary>
        public bool updatePosition
        {
            get => updatePos;
            set { Sync(); if (value && !updatePos) Write(); updatePos = value; }
        }

        /// <summary>The agent's own position (the transform's while the agent is off); setting it moves the agent (and the
        /// transform when updatePosition).</summary>
        public Vector3 nextPosition
        {
            get { if (!isActiveAndEnabled) return transform.position; Sync(); return simPos; }
            set { Sync(); simPos = value; if (updatePos) Write(); }
        }

        public Vector3 destination { get { Sync(); return hasPath ? dest : simPos; } set => SetDestination(value); }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            Sync();
            dest = target;
            hasPath = true;
            return true;
        }

        /// <summary>Straight-line distance on the agent's level; 0 without a destination.</summary>
        public float remainingDistance { get { Sync(); return hasPath ? Flat(dest - simPos).magnitude : 0f; } }

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

        // The agent takes up the transform's position when it is first placed, and after others moved the transform
        // while it drives it.
        void Sync()
        {
            var p = transform.position;
            if (!placed || (updatePos && p != lastWritten)) { simPos = p; lastWritten = p; placed = true; }
        }

        void Write() { transform.position = simPos; lastWritten = simPos; }

        protected internal override void EngineActivated(bool active)
        {
            placed = false;
            if (!active) { hasPath = false; velocity = Vector3.zero; }
        }

        protected internal override void EngineUpdate()
        {
            Sync();
            float dt = Time.deltaTime;
            var before = simPos;
            if (hasPath)
            {
                var to = Flat(dest - simPos);
                float dist = to.magnitude;
                if (dist > stoppingDistance && dist > 1e-5f)
                    simPos += to / dist * Mathf.Min(speed * dt, dist - stoppingDistance);
            }
            velocity = dt > 0 ? (simPos - before) / dt : Vector3.zero;
            if (updatePos) Write();
            if (updateRotation && velocity.sqrMagnitude > 1e-8f)
            {
                var from = transform.rotation;
                var to = Quaternion.LookRotation(velocity);
                float angle = Quaternion.Angle(from, to);
                transform.rotation = angle <= angularSpeed * dt ? to : Quaternion.Slerp(from, to, angularSpeed * dt / angle);
            }
        }
    }
}
