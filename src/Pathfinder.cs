/*
 * Finds a waypoint route from this object toward target by growing a tree of probe points. Rays
 * cast in the directions from Util.GetSphericalRays stop short of environment walls, and each
 * level of the tree casts again from the leaves of the level before. Update restarts the search
 * every refreshPathDelay seconds unless one is pending, drops waypoints as they are reached and
 * draws the route. FindPathRoutine runs as a coroutine. It ends as soon as a leaf has a clear line
 * to target; otherwise, after maxRouteComplexity levels, it takes the node nearest target, and
 * ConfirmRoute turns that node's parent chain into the currentRoute read by GetCurrentTarget.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

public class Pathfinder : MonoBehaviour
{
    /// <summary>
    /// Tree node for one probe point; complexity is its depth, 1 for points cast from the agent
    /// itself.
    /// </summary>
    public class PathfinderNode
    {
        public Vector3 position;
        public List<PathfinderNode> childNodes;
        public PathfinderNode parent;
        public int complexity;

        public PathfinderNode(Vector3 position, int complexity)
        {
            this.position = position;
            this.complexity = complexity;
            childNodes = new List<PathfinderNode>();   
        }

        /// <summary>
        /// Links the node both ways, so a parent with any children is no longer a leaf to
        /// FindPathRoutine.
        /// </summary>
        public PathfinderNode(Vector3 position, int complexity, PathfinderNode parent)
        {
            this.position = position;
            this.complexity = complexity;
            this.parent = parent;
            parent.childNodes.Add(this);
            childNodes = new List<PathfinderNode>();   
        }
    }

    /// <summary>
    /// Every node of the latest search at all depths, replaced when each search starts.
    /// </summary>
    List<PathfinderNode> currentNodes = new List<PathfinderNode>();
    /// <summary>
    /// Waypoints ordered from the agent's end to the target's end; index 0 is the next one to
    /// reach.
    /// </summary>
    List<PathfinderNode> currentRoute = new List<PathfinderNode>();

    public float rayDistance;
    public float wallAvoidanceDistance;
    public float nodeCompleteDistance;

    public float refreshPathDelay;

    public int equatorRayCount;
    public int maxRouteComplexity;

    #region PROPERTIES
    private bool _pathfinding;
    public bool pathfinding
    {
        get
        {
            return _pathfinding;
        }
        set
        {
            _pathfinding = value;
        }
    }
    private Vector3 _target;
    public Vector3 target
    {
        get
        {
            return _target;
        }
        set
        {
            _target = value;
        }
    }
    #endregion

    #region CASTING

    protected const int MaxCastsPerFrame = 64;
    /// <summary>
    /// Static, so the 64-cast budget is shared by every Pathfinder instance; the search waits while
    /// it is at or above MaxCastsPerFrame, and Update sets it back to 0.
    /// </summary>
    protected static int castsThisFrame = 0;

    #endregion

    private IEnumerator currentRoutine;

    /// <summary>
    /// Set when a search starts and cleared only by ConfirmRoute, so Update never restarts a search
    /// that is still running.
    /// </summary>
    bool pathPending = false;
    float lastFoundRoute = 0;

    private void Update()
    {
        castsThisFrame = 0;

        // Removes at most one reached waypoint per frame.
        if (currentRoute.Count > 0 && Vector3.Distance(transform.position, currentRoute[0].position) < nodeCompleteDistance)
        {
            currentRoute.RemoveAt(0);
        }

        // Example: with refreshPathDelay 2 and the last route confirmed at time 10, a new search
        // starts on the first frame after 12 when none is pending.
        if (Time.time - lastFoundRoute > refreshPathDelay && !pathPending)
        {
            StartPathfinding();
        }

        DrawRoute();
    }

    public Vector3 GetCurrentTarget()
    {
        if(currentRoute.Count == 0)
        {
            return target;
        }
        // A clear line to target wins over the waypoint, so the agent heads straight there once it
        // can see it.
        if (!Physics.Linecast(transform.position, target, GlobalSettings.settings.environmentLayers))
        {
            return target;
        }
        return currentRoute[0].position;
    }

    [Button("Start Pathfinding")]
    private void StartPathfinding()
    {
        // Stops the previous search so two coroutines never rebuild currentNodes at once.
        if (currentRoutine != null)
        {
            StopCoroutine(currentRoutine);
        }
        currentRoutine = FindPathRoutine();
        StartCoroutine(currentRoutine);
    }

    private IEnumerator FindPathRoutine()
    {
        pathPending = true;
        int complexity = 1;
        currentNodes = new List<PathfinderNode>();

        // With direct sight the route is a single parentless node at target.
        if(!Physics.Linecast(transform.position, target, GlobalSettings.settings.environmentLayers))
        {
            PathfinderNode linecastNode = new PathfinderNode(target, complexity);
            currentNodes.Add(linecastNode);
            ConfirmRoute(linecastNode);

            yield break;
        }
        
        //create top layer nodes
        List<Vector3> vecs = Util.GetSphericalRays(equatorRayCount);

        // Top layer: one node per ray direction from the agent.
        for (int i = 0; i < vecs.Count; i++)
        {
            while (castsThisFrame >= MaxCastsPerFrame)
            {
                yield return null;
            }
            currentNodes.Add(new PathfinderNode(GetCastedPoint(transform.position, vecs[i]), complexity));
        }
       

        complexity++;

        // Each pass expands the leaves of earlier passes. nodesToParse is a snapshot, so nodes
        // added during a pass wait for the next pass. Example: with 20 directions and
        // maxRouteComplexity 3, the levels hold up to 20, 400 and 8000 nodes.
        while (complexity <= maxRouteComplexity)
        {
            List<PathfinderNode> nodesToParse = new List<PathfinderNode>(currentNodes);

            for (int i = 0; i < nodesToParse.Count; i++)
            {
                PathfinderNode currentNode = nodesToParse[i];

                // Only leaves are expanded; a leaf that can see target ends the search with a
                // target node one level deeper.
                if (currentNode.childNodes.Count == 0)
                {
                    if (!Physics.Linecast(currentNode.position, target, GlobalSettings.settings.environmentLayers))
                    {
                        PathfinderNode linecastNode = new PathfinderNode(target, complexity, currentNode);
                        currentNodes.Add(linecastNode);
                        ConfirmRoute(linecastNode);

                        yield break;
                    }


                    for (int j = 0; j < vecs.Count; j++)
                    {
                        while (castsThisFrame >= MaxCastsPerFrame)
                        {
                            yield return null;
                        }
                        PathfinderNode newNode = new PathfinderNode(GetCastedPoint(currentNode.position, vecs[j]), complexity, currentNode);
                        if (newNode.parent != null)
                        {
                            if (newNode.parent.parent != null)
                            {
                                // Drops a new point within 1 unit of its grandparent, a step
                                // straight back. The constructor has already listed it in its
                                // parent's childNodes, but it stays out of currentNodes.
                                if (Vector3.Distance(newNode.position, newNode.parent.parent.position) < 1)
                                    continue;
                            }
                        }

                        currentNodes.Add(newNode);
                    }


                }
            }
            complexity++;
        }
        // No leaf saw the target, so the search falls back to the node nearest it; because the
        // test is <=, a later node wins a tie.
        float lowestDistance = float.MaxValue;
        PathfinderNode closestNode = null;

        foreach (PathfinderNode n in currentNodes)
        {
            float dist = Vector3.Distance(n.position, target);
            if (dist <= lowestDistance)
            {
                lowestDistance = dist;
                closestNode = n;
            }
        }

        ConfirmRoute(closestNode);
    }

    private void ConfirmRoute(PathfinderNode node)
    {
        // Walks up the parent links from the chosen node, inserting each at the front, so the list
        // runs from a top-layer node to the chosen one.
        currentRoute = new List<PathfinderNode>();
        currentRoute.Insert(0, node);
        PathfinderNode n = node;
        while (n.parent != null)
        {
            currentRoute.Insert(0, n.parent);
            n = n.parent;
        }

        Debug.DrawLine(n.position, transform.position, Color.red);

        // Stamping lastFoundRoute restarts the refresh timer in Update.
        pathPending = false;
        lastFoundRoute = Time.time;
    }

    private void DrawRoute()
    {
        // Draws red lines from the agent through each waypoint and on to target; Debug.DrawLine
        // without a duration lasts one frame, so Update calls this every frame.
        if (currentRoute.Count > 0)
        {
            Debug.DrawLine(currentRoute[0].position, transform.position, Color.red);

            for (int i = 0; i < currentRoute.Count - 1; i++)
            {
                Debug.DrawLine(currentRoute[i].position, currentRoute[i + 1].position, Color.red);
            }

            Debug.DrawLine(currentRoute[currentRoute.Count - 1].position, target, Color.red);
        }
    }

    protected Vector3 directionToTarget
    {
        get
        {
            // Zero when the agent sits on target, since normalizing a zero vector yields zero.
            return (target - transform.position).normalized;
        }
    }

    protected Vector3 GetCastedPoint(Vector3 origin, Vector3 direction)
    {
        RaycastHit hit;
        // Stops wallAvoidanceDistance short of a hit. Example: rayDistance 10, a wall at 4 and an
        // avoidance of 0.5 give a point 3.5 along direction. A hit closer than the avoidance
        // distance gives a point behind origin. With no hit, the point lies the full rayDistance
        // away.
        if(Physics.Raycast(origin, direction, out hit, rayDistance, GlobalSettings.settings.environmentLayers))
        {
            return origin + direction.normalized * (hit.distance - wallAvoidanceDistance);
        }
        return origin + direction.normalized * rayDistance;
    }
}
