// Stand-in for DOTween's path plug-in namespace (DG.Tweening.Plugins.Core.PathCore): src imports it and uses nothing from it.
namespace DG.Tweening.Plugins.Core.PathCore
{
    internal static class PathCoreNamespace
    {
    }
}
