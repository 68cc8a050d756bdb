/*
 * Moves an appliance's plug into one of the boss's two sockets and back, and draws its cord each
 * frame. PlugInRoutine makes the rigidbody kinematic, tweens the plug to the nearer socket,
 * parents it there and settles it exactly on the socket. PopOut unparents the plug and tweens it
 * back to the world pose recorded in Awake.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VoltaiPlug : MonoBehaviour
{
    public LineRenderer tether;
    public Transform tetherStart;
    public Transform tetherEnd;
    public int chainCount;
    public Transform floor;
    public float hangLength = 3;
    public float cordLength = 30;
    Transform originalParent;
    Animator anim;
    Rigidbody rb;
    /// <summary>
    /// World pose captured in Awake and restored by PopOut.
    /// </summary>
    Vector3 origPos;
    Quaternion origRot;
    Transform plugTarget;
    bool left;
    private void Awake()
    {
        originalParent = transform.parent;
        anim = GetComponent<Animator>();
        rb = GetComponent<Rigidbody>();
        origPos = transform.position;
        origRot = transform.rotation;
    }
    protected void LateUpdate()
    {
        // Requires tetherEnd and floor; tetherStart and tether are used without checks.
        if (tetherEnd && floor)
        {
            Vector3 end = tetherEnd.position;

            List<Vector3> chainPoints = new List<Vector3>();

            // Builds chainCount + 1 points; chainCount must be above zero, since each step divides
            // by it.
            for (int i = 0; i <= chainCount; i++)
            {
                Vector3 point = Vector3.Lerp(tetherStart.position, end, (float)i / chainCount);
                // The sag follows a sine arch that is zero at both ends and largest mid-cord,
                // scaled by hangLength times the slack left in cordLength. At cordLength 30 and a
                // span of 20, hangLength 3 gives a midpoint drop of 30 units; a taut cord does not
                // sag.
                point = point - Vector3.up * Mathf.Sin(Mathf.PI * i / chainCount) * hangLength * Mathf.Max(0, cordLength - Vector3.Distance(tetherStart.position, end));

                // Keeps the cord from dipping below the floor.
                point.y = Mathf.Max(point.y, floor.position.y);

                chainPoints.Add(point);
            }
            tether.SetPositions(chainPoints.ToArray());
        }
    }
    public IEnumerator PlugInRoutine(Voltai voltai)
    {
        // A dead boss leaves the plug where it is.
        if (voltai.dead)
        {
            yield break;
        }
        else 
        { 
            rb.isKinematic = true;
            rb.velocity = Vector3.zero;
            // Picks the nearer socket; a tie goes to the right one.
            if (Vector3.Distance(voltai.plugTransformL.position, transform.position) < Vector3.Distance(voltai.plugTransformR.position, transform.position))
            {
                plugTarget = voltai.plugTransformL;
                left = true;
            }
            else
            {
                plugTarget = voltai.plugTransformR;
                left = false;
            }
            transform.DOMove(plugTarget.position, .5f).SetEase(Ease.InOutCubic);
            transform.DORotateQuaternion(plugTarget.rotation, .5f).SetEase(Ease.InOutSine);
            // Halfway through the 0.5-second tweens, the plug is parented to the socket.
            yield return new WaitForSeconds(.25f);
            transform.SetParent(plugTarget);
            anim.Play("PlugIn");
            voltai.view.anim.SetTrigger(left? "EquipCableL" : "EquipCableR");
            float time = .5f;
            while (time > 0)
            {
                // Eases the local pose toward the socket origin for half a second at a factor of
                // 16 per second of frame time; the lines after the loop then snap it exactly.
                transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, 16 * Time.deltaTime);
                transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.identity, 16 * Time.deltaTime);
                time -= Time.deltaTime;
                yield return null;
            }
            AudioManager.PlayOneShot("PlayerElectric", transform.position);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }
    }
    public void PopOut()
    {
        anim.SetTrigger("PopOut");
        transform.SetParent(originalParent);
        // Returns to the world pose from Awake over one second; the rigidbody stays kinematic.
        transform.DOMove(origPos, 1).SetEase(Ease.OutQuad);
        transform.DORotateQuaternion(origRot, 1).SetEase(Ease.OutQuad);
    }
}
