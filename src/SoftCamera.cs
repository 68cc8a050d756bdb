/*
 * Takes over the camera while the player is inside the trigger. It raises vCam's priority to 11
 * and parents the main camera here. Each physics step, the mixer's first weight follows the
 * player's distance to vCam. On exit, the priority drops to 0 and the camera is unparented.
 */
using Cinemachine;
using UnityEngine;

public class SoftCamera : MonoBehaviour
{
    public CinemachineVirtualCamera vCam;
    public CinemachineMixingCamera mixer;
    public bool isActive;
    public float dist;
    public float minDistance;
    public float maxDistance;

    void Start()
    {
        
    }

    void FixedUpdate()
    {
        if (isActive)
        {
            dist = Vector3.Distance(Player.singlePlayer.rb.position, vCam.transform.position);
            // InverseLerp clamps to 0..1. With minDistance 2 and maxDistance 10, a distance of 6
            // gives 0.5.
            mixer.m_Weight0 = Mathf.InverseLerp(minDistance, maxDistance, dist);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            isActive = true;
            vCam.m_Priority = 11;
            CameraController.instance.cam.transform.parent = transform;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            isActive = false;
            vCam.m_Priority = 0;
            CameraController.instance.cam.transform.parent = null;
            // Unparenting leaves the camera in this object's scene, so it is moved back to the
            // active scene.
            UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(CameraController.instance.cam.gameObject, UnityEngine.SceneManagement.SceneManager.GetActiveScene());
        }
    }
}
