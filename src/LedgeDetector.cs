/*
 * Probes for drops in front of an object by turning its transform to face a direction, then
 * casting straight down from a point a given distance ahead. GetLedgeHeight returns how far below
 * that point the ground lies, and FacingLedge compares it to a minimum, optionally stepping the
 * probe back one unit at a time and treating a move from land onto water as a ledge. Each probe
 * overwrites the object's forward and the offset field.
 */
using NaughtyAttributes;
using UnityEngine;

public class LedgeDetector : MonoBehaviour
{
        [OnValueChanged("InitOffsetPoint")] public Vector3 offset;
        public float debugHeight;
        Vector3 offsetPoint;
        public float castStartingHeight;
        public bool ignoreWater = false;

        Transform _transform;

        /// <summary>
        /// Outside play mode the transform is fetched lazily so gizmos work in the editor; in play
        /// mode the value comes from Awake.
        /// </summary>
        Transform cachedSelfTransform
        {
            get
            {
                if (!Application.isPlaying && _transform == null)
                {
                    _transform = transform;
                }
                return _transform;
            }
            set
            {
                _transform = value;
            }
        }

    void Awake()
        {
            cachedSelfTransform = transform;
        }

        void InitOffsetPoint()
        {
            // Only offset.z sets the distance, so with a purely forward offset, as GetLedgeHeight
            // sets it, the point lies offset.z units along the object's forward.
            Vector3 offsetDir = cachedSelfTransform.TransformVector(offset).normalized * offset.z;
            offsetPoint = cachedSelfTransform.position + offsetDir;
        }



        RaycastHit raycastHit;
        bool detectedWater;

        public bool FacingLedge(Vector3 dir, float distance, float minLedgeHeight, bool avoidWater = true, bool detailed = false, float minDetailedDistance = 5f, bool debug = false)
        {
            bool detectWater = avoidWater && (!ignoreWater);

            // With detailed set, each pass probes one unit shorter while distance stays above
            // minDetailedDistance: distance 8 with minimum 5 probes 8, 7 and 6.
            do
            {
                float height = GetLedgeHeight(dir, distance, detectWater, debug);
                if (height >= minLedgeHeight)
                {
                    return true;
                }
                else if (avoidWater && (!ignoreWater) && detectedWater)
                {
                    // A water hit counts as a ledge only when no water lies below the object
                    // itself within the same drop.
                    if (!Physics.Raycast(cachedSelfTransform.position + Vector3.up * castStartingHeight, Vector3.down, out raycastHit, height + castStartingHeight, GlobalSettings.settings.waterLayers, QueryTriggerInteraction.Collide))
                    {
                        return true;
                    }
                }

                distance--;
            }
            while (detailed && distance > minDetailedDistance);

            return false;
        }

        static bool setUpMask;
        static LayerMask enviroAndWaterMask;

        //detectWater is to detect direct hits. Related to offsetPoint
        public float GetLedgeHeight(Vector3 dir, float distance, bool detectWater = false, bool debug = false)
        {
            Vector3 lookDir = dir.ZeroY().normalized;
            if (lookDir.magnitude > 0)
            {
                cachedSelfTransform.forward = lookDir;
            }

            offset = Vector3.forward * distance;
            InitOffsetPoint();

            // The combined environment and water mask is built once and shared by every detector.
            if (!setUpMask)
            {
                setUpMask = true;
                enviroAndWaterMask = GlobalSettings.settings.environmentLayers | GlobalSettings.settings.waterLayers;
            }

            detectedWater = false;

            // Height is measured from the probe point: with castStartingHeight 2 and a hit 5 units
            // down, the ledge height is 3.
            if (Physics.Raycast(offsetPoint + Vector3.up * castStartingHeight, Vector3.down, out raycastHit, 100, detectWater ? enviroAndWaterMask : GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Collide))
            {
                detectedWater = (raycastHit.collider.gameObject.layer == 4);
                return raycastHit.distance - castStartingHeight;
            }

            // A miss within 100 units returns 9999, which meets any ordinary minimum in
            // FacingLedge and so counts as a ledge.
            return 9999;
        }


        private void OnDrawGizmosSelected()
        {
            InitOffsetPoint();

            Gizmos.color = Color.green;
            Gizmos.DrawSphere(offsetPoint, 0.5f);
            Gizmos.DrawLine(offsetPoint, offsetPoint + Vector3.down * debugHeight);
        }
}
