using Dreamteck.Splines;

/// <summary>
/// A mag rail follower that runs at fastModeSpeed instead of normalSpeed while isFastMode is set,
/// which MagRailProgressReader does when the player is far away.
/// </summary>
public class MagRailSplineFollower : SplineFollower
{
    public float normalSpeed = 5f;
    public float fastModeSpeed = 20f;
    public bool isFastMode;

    protected override void Update()
    {
        followSpeed = isFastMode ? fastModeSpeed : normalSpeed;
        base.Update();
    }
}
