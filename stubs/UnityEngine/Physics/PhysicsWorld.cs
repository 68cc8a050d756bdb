// Stand-in for Unity's physics simulation: each fixed step integrates bodies, pushes them out of colliders and sends OnTrigger*/OnCollision*.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        const float ContactSkin = 0.001f;
        const float BounceThreshold = 2f;

        struct Entry
        {
            public Collider collider;
            public Rigidbody body;
            public bool dynamic;
            public Vector3 min;
            public Vector3 max;
        }

        struct Contact
        {
            public Collider a;
            public Collider b;
            public bool trigger;
            public Vector3 point;
            public Vector3 normal;
            public Vector3 relativeVelocity;
        }

        readonly struct Pair : IEquatable<Pair>
        {
            readonly object m_A;
            readonly object m_B;

            public Pair(object a, object b)
            {
                m_A = a;
                m_B = b;
            }

            public bool Equals(Pair other)
            {
                return ReferenceEquals(m_A, other.m_A) && ReferenceEquals(m_B, other.m_B)
                    || ReferenceEquals(m_A, other.m_B) && ReferenceEquals(m_B, other.m_A);
            }

            public override bool Equals(object obj) => obj is Pair p && Equals(p);

            public override int GetHashCode() => RuntimeHelpers.GetHashCode(m_A) ^ RuntimeHelpers.GetHashCode(m_B);

            public bool dead => ((Object)m_A).isDestroyed || ((Object)m_B).isDestroyed;
        }

        internal static readonly List<Collider> allColliders = new List<Collider>();
        internal static readonly List<Rigidbody> allBodies = new List<Rigidbody>();

        static readonly HashSet<Pair> s_Ignored = new HashSet<Pair>();
        static int s_StepsSincePurge;
        static Dictionary<Pair, Contact> s_Previous = new Dictionary<Pair, Contact>();
        static Dictionary<Pair, Contact> s_Current = new Dictionary<Pair, Contact>();
        static readonly List<Entry> s_Entries = new List<Entry>();
        static readonly Dictionary<Rigidbody, List<int>> s_BodyEntries = new Dictionary<Rigidbody, List<int>>(ReferenceComparer.Instance);
        static readonly List<Collider> s_QueryColliders = new List<Collider>();
        static readonly List<Collider> s_LiveColliders = new List<Collider>();
        static readonly List<Collider> s_StepColliders = new List<Collider>();
        static readonly List<Rigidbody> s_StepBodies = new List<Rigidbody>();
        static readonly List<RaycastHit> s_CastHits = new List<RaycastHit>();

        sealed class ReferenceComparer : IEqualityComparer<Rigidbody>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(Rigidbody x, Rigidbody y) => ReferenceEquals(x, y);
            public int GetHashCode(Rigidbody obj) => RuntimeHelpers.GetHashCode(obj);
        }

        [ModuleInitializer]
        internal static void Init()
        {
            EngineLoop.onFixedStep += Step;
            EngineLoop.onReset += Reset;
        }

        static void Reset()
        {
            s_Ignored.Clear();
            s_Previous.Clear();
            s_Current.Clear();
            s_Entries.Clear();
            s_BodyEntries.Clear();
            Physics.gravity = Physics.defaultGravity;
            Physics.queriesHitTriggers = true;
        }

        internal static void SetIgnored(Collider a, Collider b, bool ignore)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return;
            if (ignore) s_Ignored.Add(new Pair(a, b));
            else s_Ignored.Remove(new Pair(a, b));
        }

        // The registered components that are in a scene and active; destroyed ones leave the registry.
        static void Live<T>(List<T> registry, List<T> output) where T : Component
        {
            output.Clear();
            int kept = 0;
            for (int i = 0; i < registry.Count; i++)
            {
                T c = registry[i];
                if (c.isDestroyed) continue;
                registry[kept++] = c;
                GameObject go = c.gameObjectRef;
                if (go == null || go.isDestroyed || go.sceneData == null || !go.activeInHierarchy) continue;
                output.Add(c);
            }
            registry.RemoveRange(kept, registry.Count - kept);
        }

        // ---- queries ----

        static List<Collider> QueryColliders(int layerMask, QueryTriggerInteraction query)
        {
            s_QueryColliders.Clear();
            bool hitTriggers = query == QueryTriggerInteraction.Collide
                || query == QueryTriggerInteraction.UseGlobal && Physics.queriesHitTriggers;
            Live(allColliders, s_LiveColliders);
            foreach (Collider c in s_LiveColliders)
            {
                if (!c.enabled) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !hitTriggers) continue;
                s_QueryColliders.Add(c);
            }
            return s_QueryColliders;
        }

        internal static bool CastNearest(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask,
            QueryTriggerInteraction query, out RaycastHit hit)
        {
            hit = default;
            s_CastHits.Clear();
            Cast(origin, direction, radius, maxDistance, layerMask, query, false, s_CastHits);
            if (s_CastHits.Count == 0) return false;
            hit = s_CastHits[0];
            for (int i = 1; i < s_CastHits.Count; i++)
                if (s_CastHits[i].distance < hit.distance) hit = s_CastHits[i];
            s_CastHits.Clear();
            return true;
        }

        internal static void CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask,
            QueryTriggerInteraction query, List<RaycastHit> results)
        {
            Cast(origin, direction, radius, maxDistance, layerMask, query, true, results);
        }

        static void Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask,
            QueryTriggerInteraction query, bool keepStartOverlaps, List<RaycastHit> results)
        {
            float length = direction.magnitude;
            if (length < 1e-8f || maxDistance < 0f || float.IsNaN(maxDistance)) return;
            Vector3 dir = direction / length;
            Vector3 grow = new Vector3(radius, radius, radius);
            foreach (Collider c in QueryColliders(layerMask, query))
            {
                c.GetWorldBox(out Vector3 min, out Vector3 max);
                if (radius > 0f && SqrDistanceToBox(origin, min, max) <= radius * radius)
                {
                    if (keepStartOverlaps)
                        results.Add(new RaycastHit { m_Collider = c, point = Vector3.zero, normal = -dir, distance = 0f });
                    continue;
                }
                if (!RayBox(origin, dir, min - grow, max + grow, out float t, out Vector3 normal)) continue;
                if (t > maxDistance) continue;
                Vector3 centre = origin + dir * t;
                Vector3 point = radius > 0f ? Vector3.Max(min, Vector3.Min(max, centre)) : centre;
                results.Add(new RaycastHit { m_Collider = c, point = point, normal = normal, distance = t });
            }
        }

        internal static int OverlapSphere(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction query)
        {
            int count = 0;
            if (results == null) return 0;
            foreach (Collider c in QueryColliders(layerMask, query))
            {
                if (count >= results.Length) break;
                c.GetWorldBox(out Vector3 min, out Vector3 max);
                if (SqrDistanceToBox(position, min, max) <= radius * radius)
                    results[count++] = c;
            }
            return count;
        }

        internal static bool RunCommand(RaycastCommand command, out RaycastHit hit)
        {
            return CastNearest(command.from, command.direction, 0f, command.distance, command.layerMask, QueryTriggerInteraction.UseGlobal, out hit);
        }

        static float SqrDistanceToBox(Vector3 p, Vector3 min, Vector3 max)
        {
            Vector3 closest = Vector3.Max(min, Vector3.Min(max, p));
            return (closest - p).sqrMagnitude;
        }

        // Slab test; a ray starting inside the box does not hit it.
        static bool RayBox(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, out float t, out Vector3 normal)
        {
            float tNear = float.NegativeInfinity;
            float tFar = float.PositiveInfinity;
            int axis = -1;
            t = 0f;
            normal = Vector3.zero;
            if (!Slab(origin.x, dir.x, min.x, max.x, 0, ref tNear, ref tFar, ref axis)) return false;
            if (!Slab(origin.y, dir.y, min.y, max.y, 1, ref tNear, ref tFar, ref axis)) return false;
            if (!Slab(origin.z, dir.z, min.z, max.z, 2, ref tNear, ref tFar, ref axis)) return false;
            if (tNear < 0f || axis < 0) return false;
            t = tNear;
            float sign = (axis == 0 ? dir.x : axis == 1 ? dir.y : dir.z) > 0f ? -1f : 1f;
            normal = axis == 0 ? new Vector3(sign, 0f, 0f) : axis == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign);
            return true;
        }

        static bool Slab(float o, float d, float min, float max, int index, ref float tNear, ref float tFar, ref int axis)
        {
            if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
            float t1 = (min - o) / d;
            float t2 = (max - o) / d;
            float enter = t1 < t2 ? t1 : t2;
            float exit = t1 < t2 ? t2 : t1;
            if (enter > tNear)
            {
                tNear = enter;
                axis = index;
            }
            if (exit < tFar) tFar = exit;
            return tNear <= tFar;
        }

        // ---- simulation ----

        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            Live(allBodies, s_StepBodies);
            Rigidbody[] bodies = s_StepBodies.ToArray();
            Vector3 g = Physics.gravity;
            foreach (Rigidbody body in bodies)
                body.Integrate(dt, g);

            if (++s_StepsSincePurge >= 500)
            {
                s_StepsSincePurge = 0;
                s_Ignored.RemoveWhere(p => p.dead);
            }

            GatherEntries();
            FindContacts();
            foreach (Rigidbody body in bodies)
                body.UpdateSleep();

            Dictionary<Pair, Contact> previous = s_Previous;
            Dictionary<Pair, Contact> current = s_Current;
            s_Previous = current;
            s_Current = previous;
            SendMessages(previous, current);
            previous.Clear();
        }

        static void GatherEntries()
        {
            s_Entries.Clear();
            s_BodyEntries.Clear();
            Live(allColliders, s_StepColliders);
            foreach (Collider c in s_StepColliders)
            {
                if (!c.enabled) continue;
                Rigidbody body = c.attachedRigidbody;
                if (body == null) body = null;
                Entry e = new Entry { collider = c, body = body };
                e.dynamic = body != null && !body.isKinematic;
                c.GetWorldBox(out e.min, out e.max);
                if (body != null)
                {
                    if (!s_BodyEntries.TryGetValue(body, out List<int> list))
                        s_BodyEntries[body] = list = new List<int>();
                    list.Add(s_Entries.Count);
                }
                s_Entries.Add(e);
            }
        }

        static void FindContacts()
        {
            Dictionary<Pair, Contact> current = s_Current;
            current.Clear();
            int n = s_Entries.Count;
            for (int i = 0; i < n; i++)
            {
                if (ReferenceEquals(s_Entries[i].body, null)) continue;
                for (int j = 0; j < n; j++)
                {
                    if (j == i) continue;
                    Entry a = s_Entries[i];
                    Entry b = s_Entries[j];
                    if (!ReferenceEquals(b.body, null) && j < i) continue;
                    if (ReferenceEquals(a.body, b.body)) continue;
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    if (!trigger && !a.dynamic && !b.dynamic) continue;

                    // Solid pairs count as touching up to 0.001 apart in this stub, while Unity's
                    // default contact offset is 0.01.
                    float skin = trigger ? 0f : ContactSkin;
                    Vector3 lo = Vector3.Max(a.min, b.min);
                    Vector3 hi = Vector3.Min(a.max, b.max);
                    Vector3 overlap = hi - lo;
                    if (overlap.x < -skin || overlap.y < -skin || overlap.z < -skin) continue;
                    if (trigger && (overlap.x <= 0f || overlap.y <= 0f || overlap.z <= 0f)) continue;

                    Pair key = new Pair(a.collider, b.collider);
                    if (s_Ignored.Contains(key)) continue;

                    Contact contact = new Contact { a = a.collider, b = b.collider, trigger = trigger };
                    if (!trigger)
                        Resolve(i, j, overlap, ref contact);
                    current[key] = contact;
                }
            }
        }

        static void Resolve(int i, int j, Vector3 overlap, ref Contact contact)
        {
            Entry a = s_Entries[i];
            Entry b = s_Entries[j];
            // The normal runs along the axis of least box overlap and points from b toward a, so
            // edge and corner hits become face hits; Unity takes normals from the actual shapes.
            int axis = 0;
            if (overlap.y < overlap[axis]) axis = 1;
            if (overlap.z < overlap[axis]) axis = 2;
            float centreA = (a.min[axis] + a.max[axis]) * 0.5f;
            float centreB = (b.min[axis] + b.max[axis]) * 0.5f;
            Vector3 normal = Vector3.zero;
            normal[axis] = centreA >= centreB ? 1f : -1f;

            Vector3 lo = Vector3.Max(a.min, b.min);
            Vector3 hi = Vector3.Min(a.max, b.max);
            // Each pair carries one point, at the centre of the box overlap, while Unity reports
            // points on the real surfaces, often several per pair.
            contact.point = (lo + hi) * 0.5f;
            contact.normal = normal;

            Vector3 va = ReferenceEquals(a.body, null) ? Vector3.zero : a.body.velocity;
            Vector3 vb = ReferenceEquals(b.body, null) ? Vector3.zero : b.body.velocity;
            contact.relativeVelocity = vb - va;

            float depth = overlap[axis];
            float invA = a.dynamic ? 1f / a.body.mass : 0f;
            float invB = b.dynamic ? 1f / b.body.mass : 0f;
            float invSum = invA + invB;
            if (invSum <= 0f) return;

            // This stub removes the whole overlap in one step, split by inverse mass, while
            // Unity's solver pushes bodies apart over several steps, capped by
            // maxDepenetrationVelocity.
            if (depth > 0f)
            {
                if (a.dynamic) Shift(a.body, normal * (depth * invA / invSum));
                if (b.dynamic) Shift(b.body, normal * (-depth * invB / invSum));
            }

            float approach = Vector3.Dot(va - vb, normal);
            if (approach >= 0f) return;
            float bounce = -approach < BounceThreshold ? 0f
                : PhysicMaterial.CombinedBounciness(a.collider.sharedMaterial, b.collider.sharedMaterial);
            // Only a normal impulse on linear velocity is applied here; Unity also applies
            // material friction and spin from off-centre hits.
            float impulse = -(1f + bounce) * approach / invSum;
            if (a.dynamic) a.body.SetVelocityFromContact(va + normal * (impulse * invA));
            if (b.dynamic) b.body.SetVelocityFromContact(vb - normal * (impulse * invB));
        }

        static void Shift(Rigidbody body, Vector3 delta)
        {
            body.transform.position += delta;
            if (!s_BodyEntries.TryGetValue(body, out List<int> list)) return;
            foreach (int index in list)
            {
                Entry e = s_Entries[index];
                e.min += delta;
                e.max += delta;
                s_Entries[index] = e;
            }
        }

        static void SendMessages(Dictionary<Pair, Contact> previous, Dictionary<Pair, Contact> current)
        {
            List<KeyValuePair<Contact, string>> sends = new List<KeyValuePair<Contact, string>>();
            foreach (KeyValuePair<Pair, Contact> entry in current)
                sends.Add(new KeyValuePair<Contact, string>(entry.Value, previous.ContainsKey(entry.Key) ? "Stay" : "Enter"));
            foreach (KeyValuePair<Pair, Contact> entry in previous)
                if (!current.ContainsKey(entry.Key) && entry.Value.a != null && entry.Value.b != null)
                    sends.Add(new KeyValuePair<Contact, string>(entry.Value, "Exit"));

            foreach (KeyValuePair<Contact, string> send in sends)
            {
                Contact c = send.Key;
                if (c.a == null || c.b == null) continue;
                bool exit = send.Value == "Exit";
                if (c.trigger)
                {
                    string message = "OnTrigger" + send.Value;
                    SendTrigger(c.a, c.b, message);
                    SendTrigger(c.b, c.a, message);
                }
                else
                {
                    string message = "OnCollision" + send.Value;
                    ContactPoint[] contactsA = exit ? new ContactPoint[0] : new[] { new ContactPoint(c.point, c.normal) };
                    ContactPoint[] contactsB = exit ? new ContactPoint[0] : new[] { new ContactPoint(c.point, -c.normal) };
                    SendCollision(c.a, new Collision(c.b, c.relativeVelocity, contactsA), message);
                    SendCollision(c.b, new Collision(c.a, -c.relativeVelocity, contactsB), message);
                }
            }
        }

        static void SendTrigger(Collider self, Collider other, string message)
        {
            if (self == null) return;
            GameObject own = self.gameObject;
            Rigidbody body = self.attachedRigidbody;
            GameObject bodyObject = body != null ? body.gameObject : null;
            if (own != null) own.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            if (bodyObject != null && !ReferenceEquals(bodyObject, own))
                bodyObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }

        static void SendCollision(Collider self, Collision collision, string message)
        {
            if (self == null) return;
            Rigidbody body = self.attachedRigidbody;
            GameObject target = body != null ? body.gameObject : self.gameObject;
            if (target != null) target.SendMessage(message, collision, SendMessageOptions.DontRequireReceiver);
        }
    }
}
