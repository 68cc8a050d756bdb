/// <summary>
/// A static class with no members, so it is never instantiated.
/// </summary>
public static class SceneStructure
{
}
