// Stand-in for Unity's UnityEngine.Rigidbody2D: keeps its drag; no 2D physics is simulated.
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public float drag { get; set; }
    }
}
