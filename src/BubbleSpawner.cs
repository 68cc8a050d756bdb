using DG.Tweening;
using UnityEngine;

/// <summary>
/// Spawns one bubble at a time. Each bubble grows, rises, then is shown or hidden by player
/// distance until it is destroyed; only then does the next one spawn.
/// </summary>
public class BubbleSpawner : MonoBehaviour
{
    public BubbleEntity bubble;

    public Transform spawnPoint;
    public AnimationCurve travelCurve;
    public AnimationCurve scaleCurve;
    public float spawnOffset;
    public float spawnDelay = 3;
    public float bubbleLifetime = 5;
    public float bubbleFloatSpeed = 5;
    public float travelTime = 3;
    private void OnEnable()
    {
        StartCoroutine(Spawner());
    }

    System.Collections.IEnumerator Spawner()
    {
        yield return new WaitForSeconds(spawnOffset);
        while(true)
        {
            var b = Instantiate<BubbleEntity>(bubble, spawnPoint.transform.position, Quaternion.identity);
            b.floatSpeed = bubbleFloatSpeed;
            b.lifetime = bubbleLifetime;
            float t = 0;
            AudioManager.PlayOneShot("Environment/Spawner_BubbleSpawn", spawnPoint.transform.position);
            // Grow phase: t runs from 0 to 1 over about one second. The bubble can be destroyed
            // meanwhile, so null is checked every frame.
            while(t < 1 && b != null)
            {
                t += Time.deltaTime;
                b.transform.localScale = Vector3.one * scaleCurve.Evaluate(t);
                // Raised by half its current height so the bubble's base stays on the spawn point
                // while it scales.
                b.transform.position = spawnPoint.transform.position + b.transform.localScale.y * Vector3.up / 2;
                yield return null;
            }
            t = 0;
            if (b)
            {
                AudioManager.PlayOneShot("Environment/BubbleSpawn", spawnPoint.transform.position);
                var p1 = b.transform.position;
                while (t < 1)
                {
                    if (b == null)
                        break;
                    t += Time.deltaTime / travelTime;
                    // Rises 3 units over travelTime seconds, eased by travelCurve.
                    b.transform.position = Vector3.Lerp(p1, p1 + Vector3.up * 3, travelCurve.Evaluate(t));
                    yield return null;
                }
                while (b != null)
                {
                    // Beyond 100 units from the player the bubble is hidden. When it comes back in
                    // range it pops in with a bounce.
                    bool far = Vector3.Distance(b.transform.position, Player.singlePlayer.transform.position) > 100;
                    if(!b.gameObject.activeSelf && !far)
                    {
                        b.transform.localScale = Vector3.zero;
                        b.transform.DOScale(1, 0.5f).SetEase(Ease.OutBounce);
                    }
                    else
                    {
                        b.transform.localScale = Vector3.one;
                    }
                    b.gameObject.SetActive(!far);
                    yield return new WaitForSeconds(1);
                }
            }
            yield return new WaitForSeconds(1);
        }
    }
}
