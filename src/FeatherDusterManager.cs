/*
 * Acts as a singleton. While it is enabled, a coroutine repeatedly walks a snapshot of the
 * registered dusters and hides those within 14 units of the player. It shows those beyond 16
 * units, spreading each pass over several frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FeatherDusterManager : MonoBehaviour
{
    public static FeatherDusterManager instance;
    public HashSet<FeatherDuster> featherDusters;

    HashSet<FeatherDuster> currentIterator = new HashSet<FeatherDuster>();

    public static bool FeatherDusterListDirty { get; set; }
    private void Awake()
    {
        // A second manager deactivates itself and leaves the first instance in place.
        if (instance != null)
        {
            gameObject.SetActive(false);
            return;
        }

        instance = this;

        featherDusters = new HashSet<FeatherDuster>();
    }

    private void OnEnable()
    {
        StartCoroutine(UpdateRoutine());
    }

    private void OnDestroy()
    {
        if (this == instance)
        {
            instance = null;
        }
    }

    private IEnumerator UpdateRoutine()
    {
        while (true)
        {
            int iter = 0;

            // Iterating over a copy lets dusters register or unregister during the yields without
            // changing the set being enumerated.
            currentIterator = new HashSet<FeatherDuster>(featherDusters);

            FeatherDusterListDirty = false;

            foreach (FeatherDuster dust in currentIterator)
            {
                float dist = Vector3.Distance(dust.transform.position, Player.singlePlayer.transform.position);
                // The gap between 14 and 16 keeps a duster near the edge from toggling every
                // frame.
                if (!dust.hidden && dist < 14f)
                {
                    dust.Hide();
                }
                else if (dust.hidden && dist > 16f)
                {
                    dust.Show();
                }

                // Yields after every 10 dusters. For example, 25 dusters yield after 10 and after
                // 20, then the outer yield follows, so the pass spans three frames.
                if (++iter % 10 == 0)
                {
                    yield return null;
                }
                if (FeatherDusterManager.FeatherDusterListDirty)
                    break;
            }

            // Ensures at least one frame between passes, including when the set is empty.
            yield return null;
        }
    }
}
