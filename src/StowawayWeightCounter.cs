/*
 * Shows how much of the player's stowaway carry limit is used, as text and optionally as rows of
 * slot and count images. SetCounter reads the limit from the carry-limit table, shows one slot per
 * unit of limit and one count image per unit of value. FlashRed tints the slots red and fades them
 * back to their normal colour.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using NaughtyAttributes;

public class StowawayWeightCounter : MonoBehaviour
{
    public bool counters = false;
    public Image[] slots;
    public Image[] count;
    void OnEnable()
    {
        // Count images start hidden, so the first SetCounter pops each filled one in.
        if (counters)
        {
            for (int i = 0; i < count.Length; i++) { count[i].gameObject.SetActive(false); }
        }
    }
    public Color slotColor;
    public Color slotColorRed;
    public Color activeColor;
    public Color inactiveColor;
    public TextMeshProUGUI text;


    public void SetCounter(int value)
    {
        // The StowawayTraining amount picks the table entry. For example, a limit of 6 and a value
        // of 3 give the text 3/6, slots 0 to 5 shown and counts 0 to 2 shown.
        int amount = Player.singlePlayer.stats.stowawayCarryLimit[CrabFile.current.inventoryData["StowawayTraining"].amount];
        if (text)
        {
            text.text = value.ToString() + "/" + amount.ToString();
        }
        if (counters)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i].gameObject.SetActive(i < amount);
            }
            for (int i = 0; i < count.Length; i++)
            {
                // Only newly shown counts start at zero scale and grow to full size over half a
                // second, ignoring time scale; counts already shown keep their scale.
                if (i < value && !count[i].gameObject.activeSelf)
                {
                    count[i].transform.localScale = Vector3.zero;
                    count[i].transform.DOScale(1, 0.5f).SetEase(Ease.OutBack).SetUpdate(true);
                }
                count[i].gameObject.SetActive(i < value);
            }
        }
    }

    public void FlashRed(int weight)
    {
        if (counters)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i].color = slotColorRed;
                slots[i].DOColor(slotColor, 0.5f).SetEase(Ease.InOutSine).SetUpdate(true);
            }
        }
    }

    [Button]
    public void ResetCounter()
    {
        SetCounter(0);
    }
    [Button]
    public void DebugTestCounter()
    {
        SetCounter(5);
    }
}
