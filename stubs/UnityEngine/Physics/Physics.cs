// Stand-in for Unity's Physics: gravity, ray / box-sweep / sphere queries against the colliders'
// boxes and spheres with layer masks, and Simulate(step), which the frame loop calls once per
// fixed step.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        private static Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);
        private static bool s_QueriesHitTriggers = true;

        public static Vector3 gravity
        {
            get { return s_Gravity; }
            set { s_Gravity = value; }
        }

        /// <summary>Whether queries with QueryTriggerInteraction.UseGlobal report triggers.</summary>
        public static bool queriesHitTriggers
        {
            get { return s_QueriesHitTriggers; }
            set { s_QueriesHitTriggers = value; }
        }

        /// <summary>Advances the simulation by one step (called by the frame loop per fixed step).</summary>
        public static void Simulate(float step)
        {
            PhysicsWorld.Step(step);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        /// <summary>The nearest hit along the ray; rays starting inside a collider do not hit it.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = CastRay(origin, direction, maxDistance, layerMask, queryTriggerInteraction, null);
            if (hits.Count == 0)
            {
                hitInfo = new RaycastHit();
                return false;
            }
            hitInfo = hits[0];
            return true;
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        /// <summary>Every hit along the ray, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Hits here come sorted nearest first. Unity's RaycastAll gives its hits in no set
            // order.
            return CastRay(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction, null).ToArray();
        }

        /// <summary>
        /// Sweeps a box along the direction and reports the nearest collider it meets; colliders
        /// the box overlaps at the start are not reported.
        /// </summary>
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Callers here must always pass an orientation, because this stub gives it no default.
            // Unity's BoxCast defaults it to Quaternion.identity.
            hitInfo = new RaycastHit();
            if (direction.sqrMagnitude < 1e-12f)
            {
                return false;
            }
            Vector3 dir = direction.normalized;
            bool found = false;
            float best = float.PositiveInfinity;
            foreach (PhysicsShape shape in PhysicsWorld.QueryShapes(layerMask, queryTriggerInteraction, null))
            {
                float distance;
                Vector3 normal;
                if (shape.BoxCast(center, orientation, halfExtents, dir, maxDistance, out distance, out normal) && distance < best)
                {
                    best = distance;
                    found = true;
                    hitInfo.m_Distance = distance;
                    hitInfo.m_Normal = normal;
                    hitInfo.m_Point = shape.ClosestPoint(center + dir * distance);
                    hitInfo.m_Collider = shape.collider;
                }
            }
            return found;
        }

        /// <summary>Colliders whose shape touches the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<Collider> found = new List<Collider>();
            PhysicsShape probe = PhysicsShape.Sphere(position, radius);
            List<Vector3> points = new List<Vector3>();
            foreach (PhysicsShape shape in PhysicsWorld.QueryShapes(layerMask, queryTriggerInteraction, null))
            {
                Vector3 normal;
                float depth;
                if (PhysicsShape.Contact(probe, shape, 0f, out normal, out depth, points))
                {
                    found.Add(shape.collider);
                }
            }
            return found.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            PhysicsShape probe = PhysicsShape.Sphere(position, radius);
            List<Vector3> points = new List<Vector3>();
            foreach (PhysicsShape shape in PhysicsWorld.QueryShapes(layerMask, queryTriggerInteraction, null))
            {
                Vector3 normal;
                float depth;
                if (PhysicsShape.Contact(probe, shape, 0f, out normal, out depth, points))
                {
                    return true;
                }
            }
            return false;
        }

        private static List<RaycastHit> CastRay(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction query, Rigidbody skipBody)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f || maxDistance < 0f)
            {
                return hits;
            }
            Vector3 dir = direction.normalized;
            foreach (PhysicsShape shape in PhysicsWorld.QueryShapes(layerMask, query, skipBody))
            {
                float distance;
                Vector3 normal;
                if (shape.Raycast(origin, dir, maxDistance, out distance, out normal))
                {
                    RaycastHit hit = new RaycastHit();
                    hit.m_Distance = distance;
                    hit.m_Point = origin + dir * distance;
                    hit.m_Normal = normal;
                    hit.m_Collider = shape.collider;
                    hits.Add(hit);
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }
    }
}
