/*
 * Turns a MagRailSplineFollower on or off from a progress entry, and switches it to fast mode when
 * the player is far away.
 */
using UnityEngine;

public class MagRailProgressReader : MonoBehaviour
{
    public ProgressReaderBase.ChoiceEnum choice;

    MagRailSplineFollower follower;
    public bool isFastMode = false;
    public float fastModeDistance = 30f;

    void Awake ()
    {
        follower = GetComponent<MagRailSplineFollower>();
    }

    private void OnEnable()
    {
        // The subscription in OnEnable is matched by the removal in OnDisable, so a disabled
        // reader no longer handles progress checks.
        GameManager.events.OnProgressCheck += TryFollow;
    }

    private void OnDisable()
    {
        GameManager.events.OnProgressCheck -= TryFollow;
    }

    public void Update()
    {
        // With fastModeDistance 30, a player 31 units away turns fast mode on and one 29 units
        // away turns it off.
        isFastMode = Vector3.Distance(Player.singlePlayer.transform.position.ZeroY(), transform.position.ZeroY()) > fastModeDistance;
        follower.isFastMode = isFastMode;
    }

    private void TryFollow(ProgressData data)
    {        
        if (data[ProgressReaderBase.ParseChoice(choice)].unlocked)
        {
            follower.follow = true;
        }
        else
        {
            follower.follow = false;
        }
    }
}
