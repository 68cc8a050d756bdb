// Stand-in for Unity's UnityEngine.Physics queries: rays, sphere casts and overlaps tested against collider bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;

        internal static readonly Vector3 defaultGravity = new Vector3(0f, -9.81f, 0f);
        /// <summary>
        /// Unlike Unity, where queriesHitTriggers is a public settable property, this stub keeps it
        /// internal, so scripts cannot change it here.
        /// </summary>
        internal static bool queriesHitTriggers = true;

        public static Vector3 gravity { get; set; } = defaultGravity;

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            PhysicsWorld.SetIgnored(collider1, collider2, ignore);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return PhysicsWorld.CastNearest(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out _);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return PhysicsWorld.CastNearest(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return PhysicsWorld.CastNearest(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 dir = end - start;
            return PhysicsWorld.CastNearest(start, dir, 0f, dir.magnitude, layerMask, queryTriggerInteraction, out _);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 dir = end - start;
            return PhysicsWorld.CastNearest(start, dir, 0f, dir.magnitude, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return PhysicsWorld.CastNearest(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction,
            float maxDistance = float.PositiveInfinity, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            PhysicsWorld.CastAll(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, hits);
            return hits.ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return PhysicsWorld.OverlapSphere(position, radius, results, layerMask, queryTriggerInteraction);
        }
    }
}
