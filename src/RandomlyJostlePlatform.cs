/*
 * Applies a random impulse torque and a downward impulse to a rigidbody when Jostle is called;
 * Update just cycles a timer.
 */
using PelbeLia;
using UnityEngine;

public class RandomlyJostlePlatform : MonoBehaviour
{
    public Rigidbody rb;
    public float torqueForce;
    public float downForce;
    public float interval;
    private float timer = 0f;

    private void Awake()
    {
        if(rb == null)
        {
            rb = GetComponent<Rigidbody>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        if(timer >= interval)
        {
            timer = 0f;
        }
    }

    public void Jostle(float tF)
    {
        //add torque
       rb.AddTorque(RandomV3() * torqueForce, ForceMode.Impulse);
       rb.AddForce(Vector3.down * downForce, ForceMode.Impulse);
    }
    public Vector3 RandomV3()
    {
        // The integer overload of Range gives 0 to 359. The normalized vector therefore points
        // into the positive octant unless all three are zero; for example, (90, 0, 0) becomes (1,
        // 0, 0).
        float x = UnityEngine.Random.Range(0, 360);
        float y = UnityEngine.Random.Range(0, 360);
        float z = UnityEngine.Random.Range(0, 360);
        return new Vector3(x, y, z).normalized;
    }
}
