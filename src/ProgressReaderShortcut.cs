/// <summary>
/// Animator progress reader with no behaviour of its own; several gate and shortcut types derive
/// from it.
/// </summary>
public class ProgressReaderShortcut : ProgressReaderAnimator
{
}
