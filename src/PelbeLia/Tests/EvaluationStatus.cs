namespace PelbeLia.TestingShims
{
    /// <summary>
    /// Running keeps a test in the list to be evaluated again next frame.
    /// </summary>
    public enum EvaluationStatus
    {
        Running,
        Succeeded,
        Failed,
    }
}
