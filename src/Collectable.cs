using UnityEngine;

/// <summary>
/// A world pickup. Once zoopDelay has passed since it was enabled it flies to the player, and on
/// reaching them it is collected and destroyed.
/// </summary>
public abstract class Collectable : MonoBehaviour
{
    public float zoopDelay = 1f;
    [SerializeField] private float zoopSpeed = 30f;
    [SerializeField] private float collectDistance = 0.5f;

    protected float lastEnabled;
    private bool zooping;
    private bool collected;

    protected virtual void OnEnable()
    {
        lastEnabled = Time.time;
        zooping = false;
    }

    protected virtual bool canZoop
    {
        get { return lastEnabled + zoopDelay < Time.time; }
    }

    protected virtual void StartZoop()
    {
        zooping = true;
    }

    protected abstract void OnCollect();

    private void Update()
    {
        if (collected || !Player.singlePlayer || Player.singlePlayer.dead)
        {
            return;
        }

        if (!zooping)
        {
            if (canZoop)
            {
                StartZoop();
            }
            return;
        }

        Vector3 target = Player.singlePlayer.GetCenter();
        transform.position = Vector3.MoveTowards(transform.position, target, zoopSpeed * Time.deltaTime);
        if (Vector3.Distance(transform.position, target) <= collectDistance)
        {
            collected = true;
            OnCollect();
            Destroy(gameObject);
        }
    }
}
