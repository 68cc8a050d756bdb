// Stand-in for Unity's UnityEngine.Rendering CommandBuffer and RenderTargetIdentifier: temporary targets are tracked, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public struct RenderTargetIdentifier
    {
        internal readonly int nameID;

        public RenderTargetIdentifier(int nameID)
        {
            this.nameID = nameID;
        }
    }

    public class CommandBuffer
    {
        internal readonly Dictionary<int, RenderTexture> temporaries = new Dictionary<int, RenderTexture>();

        public void GetTemporaryRT(int nameID, int width, int height)
        {
            // Made at once, whereas Unity only records this until the buffer executes.
            temporaries[nameID] = new RenderTexture(width, height, 0);
        }

        public void ReleaseTemporaryRT(int nameID)
        {
            temporaries.Remove(nameID);
        }
    }
}
