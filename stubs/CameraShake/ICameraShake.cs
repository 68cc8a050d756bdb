// Stand-in for the CameraShake package's ICameraShake: a shake updated each frame that reports its current displacement.
using UnityEngine;

namespace CameraShake
{
    public interface ICameraShake
    {
        bool IsFinished { get; }

        Displacement CurrentDisplacement { get; }

        void Initialize(Vector3 cameraPosition, Quaternion cameraRotation);

        void Update(float deltaTime, Vector3 cameraPosition, Quaternion cameraRotation);
    }
}
