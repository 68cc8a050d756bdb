using UnityEngine;

public class EnemyAnimatorMovementController : MonoBehaviour
{
    public Enemy enemy;

    public bool forwardMovementOnly;

    public string xParam = "MoveX";
    public string yParam = "MoveY";

    //Animates between walk and run forward
    private float runParam;
    public float runParameter = 10f;

    //Animates the rotation while strafing
    private float rotateParam;
    public float rotateParameter = 10f;
    private Vector3 prevLookVector;

    public float lerpSpeed = 5f;

    private Vector3 currentWalkAnimVec;

    public bool considerRotation = true;

    void Start()
    {
        prevLookVector = enemy.lookVector;
    }

    // Update is called once per frame
    void Update()
    {
        float forwardMove = transform.InverseTransformVector(enemy.rb.velocity).z;

        // Forward speed at or below 1 gives no run. With runParameter 10, speed 6 targets 0.5, and
        // 11 or more targets 1.
        runParam = Mathf.Lerp(runParam, Mathf.Clamp01((forwardMove - 1f) / runParameter), Time.deltaTime * lerpSpeed);
        
        Vector3 desiredAnimationVector = Vector3.zero;
        if (enemy.pathfinding)
        {
           // Local Y is dropped and the vector normalized, so x is a strafe amount in [-1, 1].
           // When not pathfinding, the target is zero.
           desiredAnimationVector = transform.InverseTransformDirection(enemy.vectorToPathfindingTarget).ZeroY().normalized;
        }
        
        // MoveTowards limits the change to lerpSpeed units per second.
        currentWalkAnimVec = Vector3.MoveTowards(currentWalkAnimVec, desiredAnimationVector, Time.deltaTime * lerpSpeed);

        if (considerRotation)
        {
            // prevLookVector holds the previous frame's look, so this is the angle turned since then
            // in degrees. 5 degrees with rotateParameter 10 targets 0.5.
            rotateParam = Mathf.Lerp(rotateParam, Mathf.Clamp01(Vector3.Angle(prevLookVector, enemy.lookVector) / rotateParameter), Time.deltaTime * lerpSpeed);
            prevLookVector = enemy.lookVector;
        }
        if(!forwardMovementOnly)
        {
            // Rotation is added on top of strafe, so X can exceed 1.
            enemy.view.anim.SetFloat(xParam, currentWalkAnimVec.x + rotateParam);
        }
        enemy.view.anim.SetFloat(yParam, runParam);
    }
}
