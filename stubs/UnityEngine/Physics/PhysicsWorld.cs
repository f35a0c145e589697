// Stand-in for the simulation inside Unity's physics engine: one fixed step integrates the
// bodies, holds and breaks joints, resolves contacts between the colliders' boxes and spheres
// and sends the trigger, collision and joint-break messages.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        /// <summary>
        /// Bodies are pushed out to this gap, a little more than gravity sinks them in a step,
        /// so a resting body never sinks into the ground (and never catches on the seam between
        /// two ground boxes); shapes within twice the gap count as touching.
        /// </summary>
        private static float restGap = 0.005f;

        private static float ContactSlop
        {
            get { return 2f * restGap; }
        }

        private static Dictionary<long, TriggerPair> triggerPairs = new Dictionary<long, TriggerPair>();
        private static Dictionary<long, ContactPair> contactPairs = new Dictionary<long, ContactPair>();
        private static int stepIndex;

        private sealed class TriggerPair
        {
            public Collider a;
            public Collider b;
        }

        /// <summary>Touching between two actors (a Rigidbody, or a collider without one).</summary>
        private sealed class ContactPair
        {
            public Object actorA;
            public Object actorB;
            public Rigidbody bodyA;
            public Rigidbody bodyB;
            public Collider colliderA;
            public Collider colliderB;
            /// <summary>Contacts seen from A: normals point toward A.</summary>
            public List<ContactPoint> contacts = new List<ContactPoint>();
            /// <summary>Velocity of B relative to A before the contact.</summary>
            public Vector3 relativeVelocity;
        }

        private sealed class BodyState
        {
            public Rigidbody body;
            public List<PhysicsShape> shapes = new List<PhysicsShape>();
            public float inertia = 1f;
            public Vector3 newPosition;
            public Quaternion newRotation;
            public int depth;
        }

        // ---- settings -------------------------------------------------------------------

        private static long PairKey(Object a, Object b)
        {
            long x = a.GetInstanceID();
            long y = b.GetInstanceID();
            if (x > y)
            {
                long t = x;
                x = y;
                y = t;
            }
            return (x << 32) ^ (y & 0xffffffffL);
        }

        // ---- queries --------------------------------------------------------------------

        /// <summary>
        /// The colliders' shapes as of the last sync, the way Unity's physics scene sees them
        /// when transforms are not synced on every query: a sync happens at each step, at the
        /// first query of a frame, when new objects exist since the last sync (a fresh Object's
        /// id tells).
        /// </summary>
        private static List<PhysicsShape> synced;
        private static int syncedFrame = -1;
        private static int lastProbeId;

        private static bool ObjectsCreated()
        {
            int id = new Object().GetInstanceID();
            bool created = id != lastProbeId + 1;
            lastProbeId = id;
            return created;
        }

        private static List<PhysicsShape> Synced()
        {
            bool created = ObjectsCreated();
            if (synced != null && !created && syncedFrame == Time.frameCount)
            {
                return synced;
            }
            List<PhysicsShape> shapes = new List<PhysicsShape>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.IsSolidShape)
                {
                    continue;
                }
                PhysicsShape shape = c.BuildShape();
                shape.body = c.attachedRigidbody;
                shapes.Add(shape);
            }
            synced = shapes;
            syncedFrame = Time.frameCount;
            ObjectsCreated();
            return synced;
        }

        public static List<PhysicsShape> QueryShapes(int layerMask, QueryTriggerInteraction query, Rigidbody skipBody)
        {
            bool hitTriggers = query == QueryTriggerInteraction.Collide
                || (query == QueryTriggerInteraction.UseGlobal && Physics.queriesHitTriggers);
            List<PhysicsShape> shapes = new List<PhysicsShape>();
            foreach (PhysicsShape shape in Synced())
            {
                Collider c = shape.collider;
                if (c == null || !c.enabled || (c.isTrigger && !hitTriggers))
                {
                    continue;
                }
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (skipBody != null && ReferenceEquals(shape.body, skipBody))
                {
                    continue;
                }
                shapes.Add(shape);
            }
            return shapes;
        }

        // ---- the step -------------------------------------------------------------------

        public static void Step(float dt)
        {
            if (dt <= 0f)
            {
                return;
            }
            stepIndex++;
            restGap = Mathf.Max(0.005f, Physics.gravity.magnitude * dt * dt * 1.25f);
            Dictionary<Rigidbody, BodyState> states = new Dictionary<Rigidbody, BodyState>(ReferenceEqualityComparer.Instance);
            List<BodyState> stateList = new List<BodyState>();
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                BodyState s = new BodyState();
                s.body = body;
                s.depth = Depth(body.transform);
                states[body] = s;
                stateList.Add(s);
            }
            stateList.Sort((a, b) => a.depth.CompareTo(b.depth));

            // Requested moves, then the velocity of kinematic bodies from their motion.
            foreach (BodyState s in stateList)
            {
                Rigidbody body = s.body;
                if (body.hasMovePosition)
                {
                    body.transform.position = body.movePosition;
                    body.hasMovePosition = false;
                }
                if (body.hasMoveRotation)
                {
                    body.transform.rotation = body.moveRotation;
                    body.hasMoveRotation = false;
                }
                if (body.isKinematic)
                {
                    bool known = body.hasLastStepPosition && body.lastStepOwner == body.GetInstanceID() && body.lastStepIndex == stepIndex - 1;
                    body.kinematicVelocity = known ? (body.transform.position - body.lastStepPosition) / dt : Vector3.zero;
                }
            }

            // The step's own sync: every shape, and per body those that touch things.
            synced = null;
            List<PhysicsShape> all = Synced();
            List<PhysicsShape> shapes = new List<PhysicsShape>();
            foreach (PhysicsShape shape in all)
            {
                Collider c = shape.collider;
                if (!c.enabled)
                {
                    continue;
                }
                BodyState s = null;
                if (shape.body != null && (!states.TryGetValue(shape.body, out s) || !shape.body.detectCollisions))
                {
                    continue;
                }
                if (s != null)
                {
                    s.shapes.Add(shape);
                }
                shapes.Add(shape);
            }

            // Every body found is integrated on each step. No resting body is put to sleep, unlike
            // Unity, where resting bodies sleep until something wakes them.
            foreach (BodyState s in stateList)
            {
                s.inertia = Inertia(s);
                Integrate(s, dt);
            }

            List<KeyValuePair<Joint, float>> brokenJoints = new List<KeyValuePair<Joint, float>>();
            HashSet<long> jointedBodies = new HashSet<long>();
            List<Joint> joints = new List<Joint>();
            foreach (Joint joint in Object.FindObjectsOfType<Joint>())
            {
                if (joint.broken)
                {
                    continue;
                }
                Rigidbody a = joint.GetComponent<Rigidbody>();
                if (a == null || !states.ContainsKey(a))
                {
                    continue;
                }
                joints.Add(joint);
                SolveJointVelocity(joint, a, states, dt, brokenJoints);
                Rigidbody b = joint.connectedBody;
                if (!joint.broken && b != null)
                {
                    jointedBodies.Add(PairKey(a, b));
                }
            }

            MoveBodies(stateList, dt);

            foreach (Joint joint in joints)
            {
                if (!joint.broken)
                {
                    ProjectJoint(joint, joint.GetComponent<Rigidbody>());
                }
            }

            // Shapes follow their bodies to the new poses.
            foreach (PhysicsShape shape in all)
            {
                shape.CopyPose(shape.collider.BuildShape());
            }

            Dictionary<long, TriggerPair> newTriggers = new Dictionary<long, TriggerPair>();
            Dictionary<long, ContactPair> newContacts = new Dictionary<long, ContactPair>();
            Dictionary<Rigidbody, Vector3> preContactVelocity = new Dictionary<Rigidbody, Vector3>(ReferenceEqualityComparer.Instance);
            foreach (BodyState s in stateList)
            {
                preContactVelocity[s.body] = s.body.SolverVelocity;
            }
            FindContacts(shapes, states, jointedBodies, preContactVelocity, newTriggers, newContacts);

            foreach (BodyState s in stateList)
            {
                Rigidbody body = s.body;
                body.lastStepPosition = body.transform.position;
                body.hasLastStepPosition = true;
                body.lastStepOwner = body.GetInstanceID();
                body.lastStepIndex = stepIndex;
            }

            Dictionary<long, TriggerPair> oldTriggers = triggerPairs;
            Dictionary<long, ContactPair> oldContacts = contactPairs;
            triggerPairs = newTriggers;
            contactPairs = newContacts;

            foreach (KeyValuePair<Joint, float> broken in brokenJoints)
            {
                Joint joint = broken.Key;
                if (joint.gameObject != null)
                {
                    Send(joint.gameObject, "OnJointBreak", broken.Value);
                }
                Object.Destroy(joint);
            }
            SendTriggers(oldTriggers, newTriggers);
            SendContacts(oldContacts, newContacts);
        }

        private static int Depth(Transform t)
        {
            int depth = 0;
            for (Transform p = t.parent; p != null; p = p.parent)
            {
                depth++;
            }
            return depth;
        }

        /// <summary>
        /// The centre of the body's solid shapes by volume (for a centre of mass not set), and a
        /// scalar inertia from their size (a box's average).
        /// </summary>
        private static float Inertia(BodyState s)
        {
            // One scalar stands for every axis, so a body turns equally hard about all of them.
            // Unity instead keeps a per-axis inertia tensor with its own rotation.
            Vector3 weighted = Vector3.zero;
            float volume = 0f;
            foreach (PhysicsShape shape in s.shapes)
            {
                if (!shape.collider.isTrigger)
                {
                    float v = shape.isSphere ? 4.18879f * shape.radius * shape.radius * shape.radius : 8f * shape.half.x * shape.half.y * shape.half.z;
                    v = Mathf.Max(v, 1e-6f);
                    weighted += shape.center * v;
                    volume += v;
                }
            }
            if (volume > 0f)
            {
                Transform t = s.body.transform;
                s.body.autoCenterOfMass = Quaternion.Inverse(t.rotation) * (weighted / volume - t.position);
            }

            Vector3 e = new Vector3(0.5f, 0.5f, 0.5f);
            bool any = false;
            Bounds b = new Bounds();
            foreach (PhysicsShape shape in s.shapes)
            {
                if (shape.collider.isTrigger)
                {
                    continue;
                }
                if (any)
                {
                    b.Encapsulate(shape.Aabb());
                }
                else
                {
                    b = shape.Aabb();
                    any = true;
                }
            }
            if (any)
            {
                e = b.extents;
            }
            float k = 2f / 9f * e.sqrMagnitude;
            return s.body.mass * Mathf.Max(k, 0.01f);
        }

        private static void Integrate(BodyState s, float dt)
        {
            Rigidbody body = s.body;
            if (body.isKinematic)
            {
                body.ClearPending();
                return;
            }
            Vector3 v = body.velocity;
            if (body.useGravity)
            {
                v += Physics.gravity * dt;
            }
            v += body.pendingAccel * dt + body.pendingDeltaV;
            v *= 1f / (1f + body.drag * dt);

            Vector3 w = body.angularVelocity;
            w += (body.pendingTorque * dt + body.pendingAngImpulse) / s.inertia;
            w += body.pendingAngAccel * dt + body.pendingAngDeltaV;
            w *= 1f / (1f + body.angularDrag * dt);
            // The cap is one value shared by all bodies. In Unity, maxAngularVelocity is set
            // separately on each Rigidbody.
            if (w.magnitude > Rigidbody.MaxAngularVelocity)
            {
                w = w.normalized * Rigidbody.MaxAngularVelocity;
            }
            body.velocity = v;
            body.angularVelocity = w;
            body.ClearPending();
        }

        /// <summary>New poses from the velocities, written parents first so that a moving body
        /// under a moving body keeps its own world pose.</summary>
        private static void MoveBodies(List<BodyState> stateList, float dt)
        {
            foreach (BodyState s in stateList)
            {
                Rigidbody body = s.body;
                Transform t = body.transform;
                s.newPosition = t.position;
                s.newRotation = t.rotation;
                if (body.isKinematic)
                {
                    continue;
                }
                Vector3 com = body.worldCenterOfMass + body.velocity * dt;
                Quaternion rot = t.rotation;
                Vector3 w = body.angularVelocity;
                float angle = w.magnitude * dt * Mathf.Rad2Deg;
                if (angle > 1e-6f)
                {
                    rot = Quaternion.Normalize(Quaternion.AngleAxis(angle, w.normalized) * rot);
                }
                s.newRotation = rot;
                s.newPosition = com - rot * body.centerOfMass;
            }
            foreach (BodyState s in stateList)
            {
                if (!s.body.isKinematic)
                {
                    s.body.transform.rotation = s.newRotation;
                    s.body.transform.position = s.newPosition;
                }
            }
        }

        // ---- joints ---------------------------------------------------------------------

        /// <summary>The connected body if it still exists.</summary>
        private static Rigidbody Connected(Joint joint)
        {
            Rigidbody b = joint.connectedBody;
            return b != null ? b : null;
        }

        private static void Configure(Joint joint, Rigidbody a, Rigidbody b)
        {
            if (joint.configured && joint.configuredFor == joint.GetInstanceID() && ReferenceEquals(joint.configuredBody, b))
            {
                return;
            }
            joint.configured = true;
            joint.configuredFor = joint.GetInstanceID();
            joint.configuredBody = b;
            Vector3 worldAnchor = a.transform.TransformPoint(joint.anchor);
            if (joint.autoConfigureConnectedAnchor)
            {
                joint.connectedAnchor = b != null ? b.transform.InverseTransformPoint(worldAnchor) : worldAnchor;
            }
            Quaternion frame = b != null ? b.transform.rotation : Quaternion.identity;
            joint.relativeRotation = Quaternion.Inverse(frame) * a.transform.rotation;
        }

        private static Vector3 ConnectedPoint(Joint joint, Rigidbody b)
        {
            return b != null ? b.transform.TransformPoint(joint.connectedAnchor) : joint.connectedAnchor;
        }

        private static float InertiaOf(Rigidbody body, Dictionary<Rigidbody, BodyState> states)
        {
            BodyState s;
            return body != null && states.TryGetValue(body, out s) ? s.inertia : 1f;
        }

        private static void SolveJointVelocity(Joint joint, Rigidbody a, Dictionary<Rigidbody, BodyState> states, float dt, List<KeyValuePair<Joint, float>> broken)
        {
            Rigidbody b = Connected(joint);
            if (b != null && !states.ContainsKey(b))
            {
                return;
            }
            Configure(joint, a, b);
            float invA = a.InverseMass;
            float invB = b != null ? b.InverseMass : 0f;
            if (invA + invB <= 0f)
            {
                return;
            }
            Vector3 anchorA = a.transform.TransformPoint(joint.anchor);
            Vector3 anchorB = ConnectedPoint(joint, b);
            Vector3 vA = a.GetPointVelocity(anchorA);
            Vector3 vB = b != null ? b.GetPointVelocity(anchorB) : Vector3.zero;

            if (joint.IsSpring)
            {
                SpringJoint spring = (SpringJoint)joint;
                Vector3 offset = anchorB - anchorA;
                float distance = offset.magnitude;
                float stretch = 0f;
                if (distance > spring.maxDistance)
                {
                    stretch = distance - spring.maxDistance;
                }
                else if (distance < spring.minDistance)
                {
                    stretch = distance - spring.minDistance;
                }
                if (stretch == 0f || distance < 1e-6f)
                {
                    return;
                }
                Vector3 dir = offset / distance;
                float closing = Vector3.Dot(vB - vA, dir);
                float magnitude = spring.spring * stretch + spring.damper * closing;
                // A stiff spring is limited to what closes the gap in one step, to stay stable.
                float limit = Mathf.Abs(stretch) / (dt * dt * (invA + invB));
                magnitude = Mathf.Clamp(magnitude, -limit, limit);
                if (Mathf.Abs(magnitude) > joint.breakForce)
                {
                    Break(joint, Mathf.Abs(magnitude), broken);
                    return;
                }
                Vector3 pull = dir * magnitude;
                a.velocity += pull * (invA * dt);
                if (b != null && invB > 0f)
                {
                    b.velocity -= pull * (invB * dt);
                }
                return;
            }

            // Rigid hold: the impulse that gives both anchors the same velocity.
            Vector3 impulse = (vB - vA) / (invA + invB);
            float force = impulse.magnitude / dt;
            Vector3 angularImpulse = Vector3.zero;
            float torque = 0f;
            float iA = InertiaOf(a, states);
            float iB = InertiaOf(b, states);
            float invIA = invA > 0f ? 1f / iA : 0f;
            float invIB = invB > 0f ? 1f / iB : 0f;
            if (joint.LocksRotation && invIA + invIB > 0f)
            {
                Vector3 wB = b != null ? b.angularVelocity : Vector3.zero;
                angularImpulse = (wB - a.angularVelocity) / (invIA + invIB);
                torque = angularImpulse.magnitude / dt;
            }
            if (force > joint.breakForce)
            {
                Break(joint, force, broken);
                return;
            }
            if (torque > joint.breakTorque)
            {
                Break(joint, torque, broken);
                return;
            }
            a.velocity += impulse * invA;
            a.angularVelocity += angularImpulse * invIA;
            if (b != null)
            {
                b.velocity -= impulse * invB;
                b.angularVelocity -= angularImpulse * invIB;
            }
        }

        private static void Break(Joint joint, float force, List<KeyValuePair<Joint, float>> broken)
        {
            joint.brokenId = joint.GetInstanceID();
            broken.Add(new KeyValuePair<Joint, float>(joint, force));
        }

        /// <summary>Puts the bodies back in the joint's pose after the move, shared by mass.</summary>
        private static void ProjectJoint(Joint joint, Rigidbody a)
        {
            if (joint.IsSpring || a == null)
            {
                return;
            }
            Rigidbody b = Connected(joint);
            float invA = a.InverseMass;
            float invB = b != null ? b.InverseMass : 0f;
            if (invA + invB <= 0f)
            {
                return;
            }
            if (joint.LocksRotation)
            {
                Quaternion frame = b != null ? b.transform.rotation : Quaternion.identity;
                if (invA > 0f)
                {
                    a.transform.rotation = frame * joint.relativeRotation;
                }
                else if (b != null)
                {
                    b.transform.rotation = a.transform.rotation * Quaternion.Inverse(joint.relativeRotation);
                }
            }
            Vector3 error = ConnectedPoint(joint, b) - a.transform.TransformPoint(joint.anchor);
            float share = invA / (invA + invB);
            if (invA > 0f)
            {
                a.transform.position += error * share;
            }
            if (b != null && invB > 0f)
            {
                b.transform.position -= error * (1f - share);
            }
        }

        // ---- contacts -------------------------------------------------------------------

        private static float InverseMass(Rigidbody body)
        {
            return body != null ? body.InverseMass : 0f;
        }

        private static bool IsDynamic(Rigidbody body)
        {
            return body != null && !body.isKinematic;
        }

        private static void FindContacts(List<PhysicsShape> shapes, Dictionary<Rigidbody, BodyState> states, HashSet<long> jointedBodies,
            Dictionary<Rigidbody, Vector3> preContactVelocity, Dictionary<long, TriggerPair> triggers, Dictionary<long, ContactPair> contacts)
        {
            List<Constraint> constraints = new List<Constraint>();
            int n = shapes.Count;
            Bounds[] boxes = new Bounds[n];
            int[] order = new int[n];
            for (int i = 0; i < n; i++)
            {
                boxes[i] = shapes[i].Aabb();
                order[i] = i;
            }
            System.Array.Sort(order, (x, y) => boxes[x].min.x.CompareTo(boxes[y].min.x));
            List<Vector3> points = new List<Vector3>();
            for (int oi = 0; oi < n; oi++)
            {
                int i = order[oi];
                for (int oj = oi + 1; oj < n; oj++)
                {
                    int j = order[oj];
                    if (boxes[j].min.x > boxes[i].max.x + ContactSlop)
                    {
                        break;
                    }
                    if (boxes[j].min.y > boxes[i].max.y + ContactSlop || boxes[i].min.y > boxes[j].max.y + ContactSlop
                        || boxes[j].min.z > boxes[i].max.z + ContactSlop || boxes[i].min.z > boxes[j].max.z + ContactSlop)
                    {
                        continue;
                    }
                    PhysicsShape a = shapes[i];
                    PhysicsShape b = shapes[j];
                    if (a.body != null && ReferenceEquals(a.body, b.body))
                    {
                        continue;
                    }
                    if (a.body == null && b.body == null)
                    {
                        continue;
                    }
                    // This pair test reads no layers, so colliders on any two layers can meet. In
                    // Unity, the layer collision matrix can keep chosen layer pairs from
                    // colliding.
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    if (!trigger && !IsDynamic(a.body) && !IsDynamic(b.body))
                    {
                        continue;
                    }
                    if (!trigger && a.body != null && b.body != null && jointedBodies.Contains(PairKey(a.body, b.body)))
                    {
                        continue;
                    }
                    // The steadier shape goes second (see PhysicsShape.Contact).
                    if (InverseMass(a.body) < InverseMass(b.body))
                    {
                        PhysicsShape swap = a;
                        a = b;
                        b = swap;
                    }
                    Vector3 normal;
                    float depth;
                    if (!PhysicsShape.Contact(a, b, trigger ? 0f : ContactSlop, out normal, out depth, points))
                    {
                        continue;
                    }
                    if (trigger)
                    {
                        TriggerPair pair = new TriggerPair();
                        pair.a = a.collider;
                        pair.b = b.collider;
                        triggers[PairKey(a.collider, b.collider)] = pair;
                        continue;
                    }
                    Resolve(a, b, normal, depth, points, states, preContactVelocity, contacts, constraints);
                }
            }
            SolveContacts(constraints, states);
        }

        /// <summary>The points of one touching shape pair, for the velocity solve.</summary>
        private sealed class Constraint
        {
            public Rigidbody bodyA;
            public Rigidbody bodyB;
            /// <summary>From B toward A.</summary>
            public Vector3 normal;
            public Vector3[] points;
            public float[] applied;
        }

        /// <summary>Pushes a touching pair apart and records its points for the solve and the messages.</summary>
        private static void Resolve(PhysicsShape a, PhysicsShape b, Vector3 normal, float depth, List<Vector3> points,
            Dictionary<Rigidbody, BodyState> states, Dictionary<Rigidbody, Vector3> preContactVelocity,
            Dictionary<long, ContactPair> contacts, List<Constraint> constraints)
        {
            Rigidbody bodyA = a.body;
            Rigidbody bodyB = b.body;
            float invA = bodyA != null ? bodyA.InverseMass : 0f;
            float invB = bodyB != null ? bodyB.InverseMass : 0f;

            // Push apart by mass to the resting gap.
            float push = depth + restGap;
            Vector3 shiftA = Vector3.zero;
            Vector3 shiftB = Vector3.zero;
            if (push > 0f && invA + invB > 0f)
            {
                shiftA = normal * (push * invA / (invA + invB));
                shiftB = -normal * (push * invB / (invA + invB));
                Shift(bodyA, shiftA, states);
                Shift(bodyB, shiftB, states);
            }

            Object actorA = bodyA != null ? (Object)bodyA : a.collider;
            Object actorB = bodyB != null ? (Object)bodyB : b.collider;
            long key = PairKey(actorA, actorB);
            ContactPair pair;
            if (!contacts.TryGetValue(key, out pair))
            {
                pair = new ContactPair();
                pair.actorA = actorA;
                pair.actorB = actorB;
                pair.bodyA = bodyA;
                pair.bodyB = bodyB;
                pair.colliderA = a.collider;
                pair.colliderB = b.collider;
                Vector3 preA = bodyA != null ? preContactVelocity[bodyA] : Vector3.zero;
                Vector3 preB = bodyB != null ? preContactVelocity[bodyB] : Vector3.zero;
                pair.relativeVelocity = preB - preA;
                contacts[key] = pair;
            }
            // The pair's A side stays the first actor seen.
            bool flipped = !ReferenceEquals(pair.actorA, actorA);
            Vector3 n = flipped ? -normal : normal;
            Constraint constraint = new Constraint();
            constraint.bodyA = bodyA;
            constraint.bodyB = bodyB;
            constraint.normal = normal;
            // The centre of the points comes first, so an even face takes its load there and
            // the single points only correct turning.
            int extra = points.Count > 1 ? 1 : 0;
            constraint.points = new Vector3[points.Count + extra];
            constraint.applied = new float[points.Count + extra];
            Vector3 centre = Vector3.zero;
            for (int i = 0; i < points.Count; i++)
            {
                Vector3 q = points[i] + (shiftA + shiftB) * 0.5f;
                constraint.points[i + extra] = q;
                centre += q / points.Count;
                ContactPoint cp = new ContactPoint();
                cp.m_Point = q;
                cp.m_Normal = n;
                pair.contacts.Add(cp);
            }
            constraint.points[0] = extra > 0 ? centre : constraint.points[0];
            constraints.Add(constraint);
        }

        /// <summary>
        /// Stops every contact point from closing (no bounce), all points together: a few rounds
        /// of impulses, each point's total kept pushing, so a body resting on several points
        /// gets no false spin.
        /// </summary>
        private static void SolveContacts(List<Constraint> constraints, Dictionary<Rigidbody, BodyState> states)
        {
            // Only impulses along the normal are applied, so sliding contacts here have no
            // friction. In Unity, the default material has friction, and physic materials can also
            // make bodies bounce.
            for (int round = 0; round < 8; round++)
            {
                foreach (Constraint c in constraints)
                {
                    Rigidbody a = c.bodyA;
                    Rigidbody b = c.bodyB;
                    float invA = a != null ? a.InverseMass : 0f;
                    float invB = b != null ? b.InverseMass : 0f;
                    float invIA = invA > 0f ? 1f / InertiaOf(a, states) : 0f;
                    float invIB = invB > 0f ? 1f / InertiaOf(b, states) : 0f;
                    for (int j = 0; j < c.points.Length; j++)
                    {
                        // Every other round runs the single points backwards, so no point is
                        // always first.
                        int i = j == 0 || round % 2 == 0 ? j : c.points.Length - j;
                        Vector3 p = c.points[i];
                        Vector3 rA = a != null ? p - a.worldCenterOfMass : Vector3.zero;
                        Vector3 rB = b != null ? p - b.worldCenterOfMass : Vector3.zero;
                        Vector3 vA = a != null ? a.GetPointVelocity(p) : Vector3.zero;
                        Vector3 vB = b != null ? b.GetPointVelocity(p) : Vector3.zero;
                        float approach = Vector3.Dot(vA - vB, c.normal);
                        float k = invA + invB + Vector3.Cross(rA, c.normal).sqrMagnitude * invIA + Vector3.Cross(rB, c.normal).sqrMagnitude * invIB;
                        float total = Mathf.Max(c.applied[i] - approach / k, 0f);
                        float delta = total - c.applied[i];
                        c.applied[i] = total;
                        if (delta == 0f)
                        {
                            continue;
                        }
                        Vector3 impulse = c.normal * delta;
                        if (invA > 0f)
                        {
                            a.velocity += impulse * invA;
                            a.angularVelocity += Vector3.Cross(rA, impulse) * invIA;
                        }
                        if (invB > 0f)
                        {
                            b.velocity -= impulse * invB;
                            b.angularVelocity -= Vector3.Cross(rB, impulse) * invIB;
                        }
                    }
                }
            }
        }

        private static void Shift(Rigidbody body, Vector3 delta, Dictionary<Rigidbody, BodyState> states)
        {
            if (body == null || body.isKinematic || delta.sqrMagnitude == 0f)
            {
                return;
            }
            body.transform.position += delta;
            BodyState s;
            if (states.TryGetValue(body, out s))
            {
                foreach (PhysicsShape shape in s.shapes)
                {
                    shape.center += delta;
                }
            }
        }

        // ---- messages -------------------------------------------------------------------

        private static void Send(GameObject target, string message, object arg)
        {
            if (target != null)
            {
                target.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>A collider still taking part: alive, enabled, on an active object, body detecting.</summary>
        private static bool Participates(Collider c)
        {
            if (c == null || !c.enabled || !c.gameObject.activeInHierarchy)
            {
                return false;
            }
            Rigidbody body = c.attachedRigidbody;
            return body == null || body.detectCollisions;
        }

        /// <summary>To the collider's object, and to its body's object when that is another.</summary>
        private static void SendTrigger(Collider receiver, Collider other, string message)
        {
            if (receiver == null || other == null)
            {
                return;
            }
            GameObject own = receiver.gameObject;
            Send(own, message, other);
            Rigidbody body = receiver.attachedRigidbody;
            if (body != null && !ReferenceEquals(body.gameObject, own))
            {
                Send(body.gameObject, message, other);
            }
        }

        private static void SendTriggers(Dictionary<long, TriggerPair> oldPairs, Dictionary<long, TriggerPair> newPairs)
        {
            foreach (KeyValuePair<long, TriggerPair> entry in newPairs)
            {
                string message = oldPairs.ContainsKey(entry.Key) ? "OnTriggerStay" : "OnTriggerEnter";
                SendTrigger(entry.Value.a, entry.Value.b, message);
                SendTrigger(entry.Value.b, entry.Value.a, message);
            }
            foreach (KeyValuePair<long, TriggerPair> entry in oldPairs)
            {
                if (newPairs.ContainsKey(entry.Key) || !Participates(entry.Value.a) || !Participates(entry.Value.b))
                {
                    continue;
                }
                SendTrigger(entry.Value.a, entry.Value.b, "OnTriggerExit");
                SendTrigger(entry.Value.b, entry.Value.a, "OnTriggerExit");
            }
        }

        private static GameObject ActorObject(Object actor)
        {
            Component c = actor as Component;
            return c != null ? c.gameObject : null;
        }

        private static bool ActorAlive(Object actor)
        {
            Collider collider = actor as Collider;
            if (collider != null)
            {
                return Participates(collider);
            }
            Component c = actor as Component;
            return c != null && c.gameObject.activeInHierarchy;
        }

        /// <summary>The Collision as one side sees it.</summary>
        private static Collision MakeCollision(ContactPair pair, bool forA, bool withContacts)
        {
            Collision collision = new Collision();
            collision.m_Collider = forA ? pair.colliderB : pair.colliderA;
            collision.m_Rigidbody = forA ? pair.bodyB : pair.bodyA;
            collision.m_RelativeVelocity = forA ? pair.relativeVelocity : -pair.relativeVelocity;
            if (withContacts)
            {
                ContactPoint[] points = new ContactPoint[pair.contacts.Count];
                for (int i = 0; i < points.Length; i++)
                {
                    ContactPoint cp = pair.contacts[i];
                    if (!forA)
                    {
                        cp.m_Normal = -cp.m_Normal;
                    }
                    points[i] = cp;
                }
                collision.m_Contacts = points;
            }
            return collision;
        }

        private static void SendContact(ContactPair pair, string message, bool withContacts)
        {
            Send(ActorObject(pair.actorA), message, MakeCollision(pair, true, withContacts));
            Send(ActorObject(pair.actorB), message, MakeCollision(pair, false, withContacts));
        }

        private static void SendContacts(Dictionary<long, ContactPair> oldPairs, Dictionary<long, ContactPair> newPairs)
        {
            foreach (KeyValuePair<long, ContactPair> entry in newPairs)
            {
                SendContact(entry.Value, oldPairs.ContainsKey(entry.Key) ? "OnCollisionStay" : "OnCollisionEnter", true);
            }
            foreach (KeyValuePair<long, ContactPair> entry in oldPairs)
            {
                if (newPairs.ContainsKey(entry.Key) || !ActorAlive(entry.Value.actorA) || !ActorAlive(entry.Value.actorB))
                {
                    continue;
                }
                SendContact(entry.Value, "OnCollisionExit", false);
            }
        }
    }
}
