/// <summary>
/// Editor-only switch that previews the Switch cull and shadow distance scalars.
/// </summary>
public static class FogRenderer
{
    public static bool previewSwitch;
}
