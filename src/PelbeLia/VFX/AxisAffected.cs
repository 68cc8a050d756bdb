namespace PelbeLia.VFX
{
    /// <summary>
    /// Values are the axis indices Cinemachine passes to GetAxisValue: 0 is X, 1 is Y.
    /// </summary>
    public enum AxisAffected
    {
        HorizontalAxis = 0,
        VerticalAxis = 1,
    }
}
