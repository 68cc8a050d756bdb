/*
 * Marks safe zones as a chain of posts, each with a path to the next one. Every enabled post is
 * listed in the static ALLSIGNPOSTS. PlayerSafe is true when the player is within selfRadius of
 * the post, or within pathRadius of the segment to nextSignPost (or of the post itself when it is
 * last in the chain). All distances ignore height because both points are passed through
 * Util.ZeroY.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class OpenOceanSignPost : MonoBehaviour
{
    public static List<OpenOceanSignPost> ALLSIGNPOSTS = new List<OpenOceanSignPost>();
    public OpenOceanSignPost nextSignPost;
    public float pathRadius;
    public float selfRadius;

    [BoxGroup("Debug")]
    public bool solidGizmo;

    private void OnEnable()
    {
        ALLSIGNPOSTS.Add(this);
    }

    private void OnDisable()
    {
        ALLSIGNPOSTS.Remove(this);
    }

    public Vector3 pathPosition
    {
        get
        {
            return this.transform.position;
        }
    }
    void OnDrawGizmosSelected()
    {
        //draw a line to the sign post in front
        if (nextSignPost)
        {
            Gizmos.color = Color.green;
            // Draws a sphere every 20 units along the segment. MoveTowards stops exactly on the
            // end point, so the != test ends the loop.
            for (Vector3 i = pathPosition; i != nextSignPost.pathPosition; i = Vector3.MoveTowards(i, nextSignPost.pathPosition, 20))
            {
                Gizmos.DrawWireSphere(i, pathRadius);
            }
        }
        else
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(pathPosition, pathRadius);
        }

        Gizmos.color = Color.yellow;
        if (solidGizmo)
            Gizmos.DrawSphere(pathPosition, selfRadius);
        else
            Gizmos.DrawWireSphere(pathPosition, selfRadius);
    }

    public bool PlayerSafe()
    {
        return PlayerInRadius() || PlayerOnPath();
    }

    bool PlayerOnPath()
    {
        if(nextSignPost)
        {
            // The player's horizontal distance is taken to the point that
            // Util.GetClosestPointOnFiniteLine returns for the segment between the two posts.
            Vector3 closest = Util.GetClosestPointOnFiniteLine(Player.singlePlayer.transform.position,pathPosition, nextSignPost.pathPosition);

            Vector3 p = Player.singlePlayer.transform.position;
            if (Vector3.Distance(Util.ZeroY(p), Util.ZeroY(closest)) <= pathRadius)
                return true;
        }
        else
        {
            Vector3 p = Player.singlePlayer.transform.position;
            if (Vector3.Distance(Util.ZeroY(p), Util.ZeroY(pathPosition)) <= pathRadius)
                return true;
        }
        return false;
    }

    public bool PlayerInRadius()
    {
        Vector3 p = Player.singlePlayer.transform.position;
        return Vector3.Distance(Util.ZeroY(p), Util.ZeroY(pathPosition)) <= selfRadius;
    }
}
