// Stand-in for Unity UI Extensions' NicerOutline (UnityEngine.UI.Extensions): an outline effect that is switched on and off; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class NicerOutline : UIBehaviour
    {
    }
}
