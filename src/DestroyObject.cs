/*
 * The public method destroys whatever objectToDestroy holds, deferred to frame end.
 */
using UnityEngine;

public class DestroyObject : MonoBehaviour
{
    public GameObject objectToDestroy;
    public void DestroyTheObject()
    {
        Destroy(objectToDestroy);
    }

}
