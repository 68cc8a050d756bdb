/*
 * Ties a pair of left and right buttons to one stat on a level panel: selecting the left button
 * lowers the stat's pending purchase and selecting the right raises it, with the stat type cast to
 * its integer index.
 */
using NaughtyAttributes;
using TMPro;
using UnityEngine;

public class LevelUpCounter : MonoBehaviour
{
    public LevelPanel levelPanel;
    public ButtonFlag leftButton;
    public ButtonFlag rightButton;
    public TextMeshProUGUI amount;
    public StatBlock.StatType statType;

    /// <summary>
    /// Listeners are added on enable and removed on disable, so re-enabling never stacks duplicate
    /// handlers.
    /// </summary>
    private void OnEnable()
    {
        leftButton.onSelect.AddListener(LeftSelected);
        rightButton.onSelect.AddListener(RightSelected);
    }

    private void OnDisable()
    {
        leftButton.onSelect.RemoveListener(LeftSelected);
        rightButton.onSelect.RemoveListener(RightSelected);
    }

    public void SetThumbnail()
    {
        levelPanel.SetThumbnailSlot(this);
    }
    public void LeftSelected()
    {
        levelPanel.SubtractStatBuy((int)statType);
        print("Set Left");
    }
    public void RightSelected()
    {
        levelPanel.AddStatBuy((int)statType);
        print("Set Right");
    }
}
