// Stand-in for Rewired's scene components: InputManager, Rewired.Data.UserDataStore and the remapping screen Rewired.UI.ControlMapper.ControlMapper.
using System;
using UnityEngine;

namespace Rewired
{
    public class InputManager : MonoBehaviour { }
}

namespace Rewired.Data
{
    public abstract class UserDataStore : MonoBehaviour
    {
        public abstract void Load();
    }
}

namespace Rewired.UI.ControlMapper
{
    public class ControlMapper : MonoBehaviour
    {
        public event Action onScreenClosed;
        public event Action onScreenOpened;
        public InputManager rewiredInputManager { get; set; }
    }
}
