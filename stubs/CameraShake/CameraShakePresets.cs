// Stand-in for the CameraShake package's CameraShakePresets: the preset holder a CameraShaker creates for itself.
using UnityEngine;

namespace CameraShake
{
    public class CameraShakePresets
    {
        private readonly MonoBehaviour _shaker;

        public CameraShakePresets(MonoBehaviour shaker)
        {
            _shaker = shaker;
        }
    }
}
