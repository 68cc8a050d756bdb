/*
 * Prop that rises when hit and then falls under physics. Each hit is recorded, pauses the
 * attacker's view if it has one and shakes the camera. Each hit also starts a rise coroutine that
 * lerps upward by riseDistance over riseTime. Afterwards the rigidbody becomes dynamic and is
 * pushed up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopsicleStickProp : Entity
{
    public float riseDistance;
    public float riseTime;

    public override bool NeedsUpdate => false;

    protected override bool ProcessHitEvent(HitEvent e)
    {
        damageCache.Add(e);

        if(e.source.hasView)
        {
            e.source.view.AddHitPause(HITWEIGHT.Default);
        }

        CameraController.instance.Shake(2f);
        StartCoroutine(Rise(riseTime));
        return true;
    }

    IEnumerator Rise(float time)
    {
        Vector3 startPos = transform.position;
        // The end point is fixed when the rise starts, from the position at that moment.
        Vector3 endPos = transform.position + (Vector3.up * riseDistance);

        float elapsedTime = 0;

        while(elapsedTime < time)
        {
            // The last step uses a fraction below 1, so the stick may stop just short of endPos. A
            // time of 0 or less skips the loop entirely.
            transform.position = Vector3.Lerp(startPos, endPos, elapsedTime / time);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Rigidbody>().AddForceAtPosition(Vector3.up * 100, transform.position);
    }
}
