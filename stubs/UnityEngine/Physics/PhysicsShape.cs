// Stand-in for the shape geometry inside Unity's physics engine: every collider becomes an
// oriented box or a sphere in world space, with overlap, contact, ray, box-sweep and sphere tests.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A collider's world-space shape for one query or one simulation step.</summary>
    internal sealed class PhysicsShape
    {
        public Collider collider;
        public Rigidbody body;
        public bool isSphere;
        public Vector3 center;
        public Vector3 axisX = Vector3.right;
        public Vector3 axisY = Vector3.up;
        public Vector3 axisZ = Vector3.forward;
        /// <summary>Half extents along the axes (boxes).</summary>
        public Vector3 half;
        /// <summary>Radius (spheres).</summary>
        public float radius;

        /// <summary>Takes the placement and size of another shape of the same collider.</summary>
        public void CopyPose(PhysicsShape other)
        {
            isSphere = other.isSphere;
            center = other.center;
            axisX = other.axisX;
            axisY = other.axisY;
            axisZ = other.axisZ;
            half = other.half;
            radius = other.radius;
        }

        public Vector3 Axis(int i)
        {
            return i == 0 ? axisX : (i == 1 ? axisY : axisZ);
        }

        public static PhysicsShape Box(Vector3 center, Quaternion rotation, Vector3 half)
        {
            PhysicsShape s = new PhysicsShape();
            s.center = center;
            s.axisX = rotation * Vector3.right;
            s.axisY = rotation * Vector3.up;
            s.axisZ = rotation * Vector3.forward;
            s.half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
            return s;
        }

        public static PhysicsShape Sphere(Vector3 center, float radius)
        {
            PhysicsShape s = new PhysicsShape();
            s.isSphere = true;
            s.center = center;
            s.radius = Mathf.Abs(radius);
            return s;
        }

        /// <summary>World axis-aligned bounds of the shape.</summary>
        public Bounds Aabb()
        {
            if (isSphere)
            {
                return new Bounds(center, Vector3.one * (2f * radius));
            }
            Vector3 e = new Vector3(
                Mathf.Abs(axisX.x) * half.x + Mathf.Abs(axisY.x) * half.y + Mathf.Abs(axisZ.x) * half.z,
                Mathf.Abs(axisX.y) * half.x + Mathf.Abs(axisY.y) * half.y + Mathf.Abs(axisZ.y) * half.z,
                Mathf.Abs(axisX.z) * half.x + Mathf.Abs(axisY.z) * half.y + Mathf.Abs(axisZ.z) * half.z);
            return new Bounds(center, e * 2f);
        }

        /// <summary>Half length of the shape's projection on a unit axis.</summary>
        public float ProjectRadius(Vector3 axis)
        {
            if (isSphere)
            {
                return radius;
            }
            return Mathf.Abs(Vector3.Dot(axisX, axis)) * half.x
                + Mathf.Abs(Vector3.Dot(axisY, axis)) * half.y
                + Mathf.Abs(Vector3.Dot(axisZ, axis)) * half.z;
        }

        /// <summary>The point of the shape nearest to p (p itself when inside).</summary>
        public Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 d = p - center;
            if (isSphere)
            {
                float m = d.magnitude;
                return m <= radius ? p : center + d * (radius / m);
            }
            return center
                + axisX * Mathf.Clamp(Vector3.Dot(d, axisX), -half.x, half.x)
                + axisY * Mathf.Clamp(Vector3.Dot(d, axisY), -half.y, half.y)
                + axisZ * Mathf.Clamp(Vector3.Dot(d, axisZ), -half.z, half.z);
        }

        public bool Contains(Vector3 p, float margin)
        {
            Vector3 d = p - center;
            if (isSphere)
            {
                return d.sqrMagnitude <= (radius + margin) * (radius + margin);
            }
            return Mathf.Abs(Vector3.Dot(d, axisX)) <= half.x + margin
                && Mathf.Abs(Vector3.Dot(d, axisY)) <= half.y + margin
                && Mathf.Abs(Vector3.Dot(d, axisZ)) <= half.z + margin;
        }

        private Vector3[] Corners()
        {
            Vector3[] c = new Vector3[8];
            int n = 0;
            for (int i = -1; i <= 1; i += 2)
            {
                for (int j = -1; j <= 1; j += 2)
                {
                    for (int k = -1; k <= 1; k += 2)
                    {
                        c[n++] = center + axisX * (half.x * i) + axisY * (half.y * j) + axisZ * (half.z * k);
                    }
                }
            }
            return c;
        }

        /// <summary>
        /// Contact between a and b. The normal points from b toward a (the way to push a out);
        /// depth is the penetration (negative when apart). Returns false when farther apart than
        /// slop. Points are on or inside both shapes. Pass the steadier shape (static or
        /// heavier) as b: between two boxes its faces give the normal when in doubt.
        /// </summary>
        public static bool Contact(PhysicsShape a, PhysicsShape b, float slop, out Vector3 normal, out float depth, List<Vector3> points)
        {
            points.Clear();
            if (a.isSphere && b.isSphere)
            {
                Vector3 d = a.center - b.center;
                float dist = d.magnitude;
                depth = a.radius + b.radius - dist;
                normal = dist > 1e-6f ? d / dist : Vector3.up;
                if (depth < -slop)
                {
                    return false;
                }
                points.Add(b.center + normal * (b.radius - Mathf.Max(depth, 0f) * 0.5f));
                return true;
            }
            if (a.isSphere || b.isSphere)
            {
                bool flip = !a.isSphere;
                PhysicsShape sphere = flip ? b : a;
                PhysicsShape box = flip ? a : b;
                bool ok = SphereBox(sphere, box, slop, out normal, out depth, points);
                if (flip)
                {
                    normal = -normal;
                }
                return ok;
            }
            return BoxBox(a, b, slop, out normal, out depth, points);
        }

        /// <summary>Normal from the box toward the sphere.</summary>
        private static bool SphereBox(PhysicsShape sphere, PhysicsShape box, float slop, out Vector3 normal, out float depth, List<Vector3> points)
        {
            Vector3 d = sphere.center - box.center;
            Vector3 local = new Vector3(Vector3.Dot(d, box.axisX), Vector3.Dot(d, box.axisY), Vector3.Dot(d, box.axisZ));
            bool inside = Mathf.Abs(local.x) <= box.half.x && Mathf.Abs(local.y) <= box.half.y && Mathf.Abs(local.z) <= box.half.z;
            if (!inside)
            {
                Vector3 q = box.ClosestPoint(sphere.center);
                Vector3 off = sphere.center - q;
                float dist = off.magnitude;
                depth = sphere.radius - dist;
                normal = dist > 1e-6f ? off / dist : box.axisY;
                if (depth < -slop)
                {
                    return false;
                }
                points.Add(q);
                return true;
            }
            // The centre is inside: leave through the nearest face.
            int best = 0;
            float bestGap = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float gap = box.half[i] - Mathf.Abs(local[i]);
                if (gap < bestGap)
                {
                    bestGap = gap;
                    best = i;
                }
            }
            normal = box.Axis(best) * (local[best] >= 0f ? 1f : -1f);
            depth = sphere.radius + bestGap;
            points.Add(sphere.center + normal * bestGap);
            return true;
        }

        private static bool BoxBox(PhysicsShape a, PhysicsShape b, float slop, out Vector3 normal, out float depth, List<Vector3> points)
        {
            Vector3 t = a.center - b.center;
            normal = Vector3.up;
            depth = float.MaxValue;
            float depthA = float.MaxValue;
            float depthB = float.MaxValue;
            Vector3 normalA = Vector3.up;
            Vector3 normalB = Vector3.up;
            float[] faceOverlap = new float[6];
            Vector3[] faceAxis = new Vector3[6];
            for (int n = 0; n < 15; n++)
            {
                Vector3 axis;
                if (n < 3)
                {
                    axis = a.Axis(n);
                }
                else if (n < 6)
                {
                    axis = b.Axis(n - 3);
                }
                else
                {
                    axis = Vector3.Cross(a.Axis((n - 6) / 3), b.Axis((n - 6) % 3));
                    float m = axis.magnitude;
                    if (m < 1e-4f)
                    {
                        continue;
                    }
                    axis /= m;
                }
                float dist = Vector3.Dot(t, axis);
                float overlap = a.ProjectRadius(axis) + b.ProjectRadius(axis) - Mathf.Abs(dist);
                if (overlap < -slop)
                {
                    return false;
                }
                Vector3 oriented = dist >= 0f ? axis : -axis;
                if (n < 6)
                {
                    faceOverlap[n] = overlap;
                    faceAxis[n] = axis;
                }
                if (n < 3)
                {
                    if (overlap < depthA)
                    {
                        depthA = overlap;
                        normalA = oriented;
                    }
                }
                else if (n < 6)
                {
                    if (overlap < depthB)
                    {
                        depthB = overlap;
                        normalB = oriented;
                    }
                }
                else if (overlap < depth)
                {
                    depth = overlap;
                    normal = oriented;
                }
            }
            // A face of b (the steadier shape, as the caller orders them) is preferred to a
            // face of a when they are about as deep, and faces to edges unless an edge is
            // clearly shallower.
            float faceDepth = depthB;
            Vector3 faceNormal = normalB;
            if (depthA < depthB - 0.01f - 0.05f * Mathf.Abs(depthB))
            {
                faceDepth = depthA;
                faceNormal = normalA;
            }
            if (!(depth < faceDepth * 0.95f - 0.01f))
            {
                depth = faceDepth;
                normal = faceNormal;
            }
            // Apart but within slop counts only face to face: boxes apart along a second face
            // direction meet edge to edge at most (as a car's nose before the seam of the next
            // ground box), which is no touch.
            if (depth < 0f)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (faceOverlap[i] < 0f && Mathf.Abs(Vector3.Dot(faceAxis[i], normal)) < 0.99f)
                    {
                        return false;
                    }
                }
            }
            float margin = Mathf.Max(slop, 0.001f);
            foreach (Vector3 c in a.Corners())
            {
                if (b.Contains(c, margin))
                {
                    points.Add(c);
                }
            }
            foreach (Vector3 c in b.Corners())
            {
                if (a.Contains(c, margin))
                {
                    points.Add(c);
                }
            }
            if (points.Count == 0)
            {
                Vector3 onB = b.ClosestPoint(a.center);
                Vector3 onA = a.ClosestPoint(onB);
                points.Add((onA + onB) * 0.5f);
            }
            return true;
        }

        /// <summary>
        /// Ray test; a ray that starts inside the shape does not hit it. Direction must be unit.
        /// </summary>
        public bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 hitNormal)
        {
            distance = 0f;
            hitNormal = Vector3.zero;
            if (isSphere)
            {
                Vector3 m = origin - center;
                float c = m.sqrMagnitude - radius * radius;
                if (c <= 0f)
                {
                    return false;
                }
                float b = Vector3.Dot(m, dir);
                if (b > 0f)
                {
                    return false;
                }
                float disc = b * b - c;
                if (disc < 0f)
                {
                    return false;
                }
                distance = -b - Mathf.Sqrt(disc);
                if (distance > maxDistance)
                {
                    return false;
                }
                hitNormal = (origin + dir * distance - center).normalized;
                return true;
            }
            return RayBox(origin, dir, maxDistance, half, out distance, out hitNormal);
        }

        /// <summary>Ray against this box's orientation and centre with the given half extents.</summary>
        private bool RayBox(Vector3 origin, Vector3 dir, float maxDistance, Vector3 h, out float distance, out Vector3 hitNormal)
        {
            distance = 0f;
            hitNormal = Vector3.zero;
            Vector3 d = origin - center;
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            int enterAxis = -1;
            float enterSign = 1f;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                Vector3 ax = Axis(i);
                float o = Vector3.Dot(d, ax);
                float v = Vector3.Dot(dir, ax);
                if (Mathf.Abs(o) > h[i])
                {
                    inside = false;
                }
                if (Mathf.Abs(v) < 1e-8f)
                {
                    if (Mathf.Abs(o) > h[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-h[i] - o) / v;
                float t2 = (h[i] - o) / v;
                float sign = -1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    sign = 1f;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    enterAxis = i;
                    enterSign = sign;
                }
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax)
                {
                    return false;
                }
            }
            if (inside || enterAxis < 0 || tMin < 0f || tMin > maxDistance)
            {
                return false;
            }
            distance = tMin;
            hitNormal = Axis(enterAxis) * enterSign;
            return true;
        }

        /// <summary>
        /// Sweeps a box (centre, rotation, half extents) along a unit direction: the ray test of
        /// the centre against this shape grown by the box. Starting in overlap is no hit.
        /// </summary>
        public bool BoxCast(Vector3 origin, Quaternion orientation, Vector3 castHalf, Vector3 dir, float maxDistance, out float distance, out Vector3 hitNormal)
        {
            if (isSphere)
            {
                // The sphere becomes a box in the cast's orientation, grown by the cast box.
                PhysicsShape grown = Box(center, orientation, castHalf + Vector3.one * radius);
                if (!grown.RayBox(origin, dir, maxDistance, grown.half, out distance, out hitNormal))
                {
                    return false;
                }
                hitNormal = (origin + dir * distance - center).normalized;
                return true;
            }
            PhysicsShape cast = Box(origin, orientation, castHalf);
            Vector3 h = new Vector3(half.x + cast.ProjectRadius(axisX), half.y + cast.ProjectRadius(axisY), half.z + cast.ProjectRadius(axisZ));
            return RayBox(origin, dir, maxDistance, h, out distance, out hitNormal);
        }
    }
}
