/*
 * Each frame, this flattens the camera position onto the XZ plane. When that point is farther than
 * threshold from the world origin, this object is shifted by the opposite of that offset.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MoveWorld : MonoBehaviour
{
    public Camera cam;
    public float threshold = 100;
    private Transform camtrans;
    private Transform thistrans;

    private Vector3 thispos;

    // Start is called before the first frame update
    void Start()
    {
        camtrans = cam.transform;
        thistrans = transform;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 camPos;
        Vector3 camXZ;

        // If the assigned camera is inactive, Camera.main is adopted for later frames; with no
        // main camera the frame is skipped.
        if (!camtrans.gameObject.activeInHierarchy)
        {
            var mainCam = Camera.main;
            if (mainCam != null) camtrans = mainCam.transform;
            else return;
        }
            
        camPos = camtrans.position;
        thispos = thistrans.position;

        camXZ = camPos;
        camXZ.y = 0;

        // Example: threshold 100 and camera at (120, 5, 0) move this object by (-120, 0, 0);
        // height is never changed.
        if (camXZ.magnitude > threshold) thistrans.position = thispos - camXZ;
    }
}
