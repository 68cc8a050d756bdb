/*
 * Attaches a poncho to the player's head. On enable it points the parent constraint at the head
 * pivot, and each frame it moves the child particle system to the head pose that the previous
 * LateUpdate recorded.
 */
using UnityEngine;
using UnityEngine.Animations;

public class Poncho : MonoBehaviour
{
    public ParentConstraint headConstraint;

    public ParticleSystem particles;

    private void OnEnable()
    {
        if (headConstraint)
        {
            // Removing the first existing source means repeated enables replace it rather than add
            // another one.
            if (headConstraint.sourceCount > 0)
            {
                headConstraint.RemoveSource(0);
            }
            ConstraintSource source = new ConstraintSource();
            source.sourceTransform = Player.singlePlayer.headPivotTransform;
            headConstraint.AddSource(source);
        }
    }

    void Start()
    {
        particles = GetComponentInChildren<ParticleSystem>();
        if (particles == null)
        {
            // Update reads particles with no null check, so the component disables itself when
            // there is no child particle system.
            enabled = false;
            return;
        }
    }

    Vector3 lastFramePos;
    Quaternion lastFrameRot;
    void Update()
    {
        particles.transform.position = lastFramePos;
        particles.transform.rotation = lastFrameRot;
    }

    void LateUpdate()
    {
        if(Player.singlePlayer == null)
        {
            Destroy(gameObject);
            return;
        }
        lastFramePos = Player.singlePlayer.headPivotTransform.position;
        lastFrameRot = Player.singlePlayer.headPivotTransform.rotation;
    }
}
