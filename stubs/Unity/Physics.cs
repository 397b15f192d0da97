// A plain stand-in for the Unity engine's physics, written from what the game's scripts call: a
// flat ground at y = 0, wheels that roll along their forward axis, and box triggers and colliders
// that a body's path enters. It is not Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public float drag;
        public float angularDrag;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public Vector3 centerOfMass;
        public bool isKinematic;
        internal Vector3 acceleration;
        internal Vector3 angularAcceleration;

        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            acceleration += mode == ForceMode.Force ? force * (1 / mass) : force;
        }

        /// <summary>Applies the force; where it acts is not simulated.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
        }

        /// <summary>The torque, in the body's own axes, is taken as an angular acceleration.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            angularAcceleration += rotation * torque;
        }
    }

    public struct WheelFrictionCurve
    {
        public float stiffness;
    }

    public class WheelCollider : Component
    {
        public float radius = 0.5f;
        public float rpm;
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;
        public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1 };
        public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1 };

        public bool isGrounded => transform.position.y - radius <= 0;
    }

    /// <summary>A box of the given size, centred on its transform and aligned with the world axes.</summary>
    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public static class Physics
    {
        internal static readonly HashSet<(Rigidbody, Collider)> contacts = new HashSet<(Rigidbody, Collider)>();

        /// <summary>Nothing to do: the transforms are the physics state.</summary>
        public static void SyncTransforms()
        {
        }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            List<Collider> colliders = GameObject.Live<Collider>();
            foreach (Rigidbody body in GameObject.Live<Rigidbody>())
            {
                if (!body.isKinematic && body.gameObject.activeInHierarchy)
                {
                    Move(body, dt, colliders);
                }
                body.acceleration = body.angularAcceleration = Vector3.zero;
            }
        }

        /// <summary>
        /// Grounded wheels drive and brake the body and hold it to its forward axis; a body with
        /// none falls. Then it turns and moves, entering what its path passes through.
        /// </summary>
        private static void Move(Rigidbody body, float dt, List<Collider> colliders)
        {
            Transform transform = body.transform;
            Vector3 forward = transform.forward;
            float forwardSpeed = Vector3.Dot(body.velocity, forward);
            float braking = 0;
            bool grounded = false;
            foreach (WheelCollider wheel in body.GetComponentsInChildren<WheelCollider>().Where(w => w.isGrounded))
            {
                grounded = true;
                body.acceleration += forward * (wheel.motorTorque / wheel.radius / body.mass);
                braking += wheel.brakeTorque / wheel.radius / body.mass;
                wheel.rpm = forwardSpeed / (2 * (float)Math.PI * wheel.radius) * 60;
            }

            body.velocity += body.acceleration * dt;
            forwardSpeed = Vector3.Dot(body.velocity, forward);
            body.velocity -= forward * (Math.Sign(forwardSpeed) * Math.Min(Math.Abs(forwardSpeed), braking * dt));
            body.velocity *= Math.Max(0, 1 - body.drag * dt);
            body.angularVelocity += body.angularAcceleration * dt;
            body.angularVelocity *= Math.Max(0, 1 - body.angularDrag * dt);
            body.velocity = grounded ? forward * Vector3.Dot(body.velocity, forward) : body.velocity + new Vector3(0, -9.81f, 0) * dt;

            float turn = body.angularVelocity.magnitude * dt * 180 / (float)Math.PI;
            if (turn > 0)
            {
                transform.rotation = Quaternion.AngleAxis(turn, body.angularVelocity) * transform.rotation;
            }
            Vector3 from = transform.position;
            transform.position = from + body.velocity * dt;

            HashSet<Collider> own = new HashSet<Collider>(body.GetComponentsInChildren<Collider>());
            foreach (Collider collider in colliders.Where(c => !own.Contains(c)))
            {
                if (!collider.gameObject.activeInHierarchy || !Crosses(from, transform.position, collider))
                {
                    contacts.Remove((body, collider));
                }
                else if (contacts.Add((body, collider)))
                {
                    Enter(body.gameObject, collider);
                }
            }
        }

        private static void Enter(GameObject body, Collider collider)
        {
            if (collider.isTrigger)
            {
                body.SendMessage("OnTriggerEnter", collider);
            }
            else
            {
                body.SendMessage("OnCollisionEnter", new Collision { gameObject = collider.gameObject });
                collider.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = body });
            }
        }

        /// <summary>Whether the segment from a to b passes through the collider's box.</summary>
        private static bool Crosses(Vector3 a, Vector3 b, Collider collider)
        {
            Vector3 centre = collider.transform.position;
            float[] from = { a.x - centre.x, a.y - centre.y, a.z - centre.z };
            float[] delta = { b.x - a.x, b.y - a.y, b.z - a.z };
            float[] half = { collider.size.x / 2, collider.size.y / 2, collider.size.z / 2 };
            float enter = 0, exit = 1;
            for (int i = 0; i < 3; i++)
            {
                if (delta[i] == 0)
                {
                    if (Math.Abs(from[i]) > half[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-half[i] - from[i]) / delta[i], t2 = (half[i] - from[i]) / delta[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            return enter <= exit;
        }
    }
}
