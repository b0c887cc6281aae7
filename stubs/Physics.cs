// Stand-in for the Unity engine (namespace UnityEngine): rays, raycasts and rigid bodies. A plain rule, not
// a physics engine: bodies do not travel, they spin down and come to rest flat. Not Unity's code.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Transform transform;

        public Rigidbody rigidbody { get { return transform == null ? null : transform.gameObject.rigidbody; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        /// <summary>
        /// Hits the nearest active object that has a collider, taken as a box of its scale, turned with
        /// it, at its position.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (GameObject go in PlayerLoop.objects)
            {
                if (!go.activeInHierarchy || go.GetComponent<Collider>() == null) continue;
                Transform t = go.transform;
                Quaternion inv = Quaternion.Inverse(t.rotation);
                Vector3 o = inv * (ray.origin - t.position), d = inv * ray.direction;
                float near = 0, far = best;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float half = t.localScale[i] / 2;
                    if (Math.Abs(d[i]) < 1e-6f)
                    {
                        if (Math.Abs(o[i]) > half) near = float.MaxValue;
                        continue;
                    }
                    float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far)
                {
                    best = near;
                    hitInfo.transform = t;
                }
            }
            return hitInfo.transform != null;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        private Vector3 velocity, angularVelocity;
        private bool sleeping = true, moving;

        // Forces and torques act as impulses on a body of unit mass; a kinematic body takes none.
        public void AddForce(Vector3 force)
        {
            if (isKinematic) return;
            velocity += force;
            sleeping = false;
        }

        public void AddTorque(Vector3 torque)
        {
            if (isKinematic) return;
            angularVelocity += torque;
            sleeping = false;
        }

        public bool IsSleeping() { return sleeping; }

        /// <summary>
        /// One physics step: the body turns by its angular velocity and both velocities damp. When a
        /// moving body has nearly stopped it lies down flat on its broadest side, its scripts get
        /// OnCollisionEnter, and it sleeps.
        /// </summary>
        internal void Step(float dt)
        {
            if (sleeping) return;
            if (!isKinematic && angularVelocity.sqrMagnitude > 0)
            {
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
            }
            velocity = 0.95f * velocity;
            angularVelocity = 0.95f * angularVelocity;
            if (!isKinematic && (velocity.sqrMagnitude > 0.01f || angularVelocity.sqrMagnitude > 0.01f))
            {
                moving = true;
                return;
            }
            velocity = angularVelocity = Vector3.zero;
            sleeping = true;
            if (!moving) return;
            moving = false;
            Vector3 s = transform.localScale;
            Vector3 axis = (s.x <= s.y && s.x <= s.z) ? new Vector3(1, 0, 0) : (s.y <= s.z ? Vector3.up : new Vector3(0, 0, 1));
            Vector3 a = transform.rotation * axis, target = a.y < 0 ? -Vector3.up : Vector3.up;
            Vector3 turn = Vector3.Cross(a, target);
            if (turn.sqrMagnitude > 1e-8f)
            {
                float angle = MathF.Acos(Math.Clamp(Vector3.Dot(a, target), -1, 1)) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.AngleAxis(angle, turn) * transform.rotation;
            }
            gameObject.SendMessage("OnCollisionEnter");
        }
    }
}
