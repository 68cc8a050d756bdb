/*
 * Screen-space bubble over an NPC, shown only while the NPC is interactable and is a shopkeep, has
 * a quest or has unseen dialogue. UpdateVisibility, run when dialogue starts and public for other
 * callers, hides it during dialogue scenes, cutscenes, loading or open windows, projects the NPC's
 * bubble point to the screen, and opens or closes it with scale tweens.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using NaughtyAttributes;
using DG.Tweening;

/// <summary>
/// May include interaction prompts too.
/// </summary>
public class ChatBubble : MonoBehaviour
{
    public RectTransform rect;
    [ReadOnly]
    public NPC npc;
    [ReadOnly]
    public bool visible;

    public int visualOverride = -1;

    public Image bubble;

    public List<GameObject> visuals;
    public List<Color> colors;

    public float cullDistance = 50;

    public static int chatBubbleIndex;
    int myChatBubbleIndex;

    private void Awake()
    {
        GameManager.events.OnDialogueStarted += OnDialogueStarted;
        myChatBubbleIndex = chatBubbleIndex;
        chatBubbleIndex++;

        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        GameManager.events.OnDialogueStarted -= OnDialogueStarted;
    }

    private void OnDialogueStarted()
    {
        UpdateVisibility();
    }

    public void UpdateVisibility()
    {
        // These cases hide at once, skipping the close tween.
        if (DialogueManager.instance.playingScene || CameraController.instance.inCutscene || GUIManager.instance.IsLoading() || GUIManager.instance.windowOnTop)
        {
            if (visible) EndVisibility();
            return;
        }

        bool shouldHide = npc == null || !npc.interactable || npc.blockInteraction || !npc.isActiveAndEnabled;
        // An active bubble not yet marked visible is closed and then re-evaluated; a visible one
        // whose NPC can no longer be interacted with is closed and stops here.
        if (gameObject.activeSelf)
        {
            if (!visible)
            {
                Close();
            }
            else if (shouldHide)
            {
                Close();
                return;
            }
        }

        // shouldHide covers a null npc, and the short-circuit keeps npc and SetRectPosition from
        // running then; SetRectPosition goes last so the bubble is only positioned when the NPC
        // qualifies.
        visible = !shouldHide && (npc.isShopkeep || npc.hasQuest || npc.dialogueHasUnseenContent) && SetRectPosition();

        //If the next dialogue contains new stuff...
        if (visible && !gameObject.activeSelf)
        {
            Open();
        }
    }

    void Open()
    {
        visualOverride = npc.chatBubbleImageOverride;
        // -1 means no override and picks visual 0; the bubble color comes from colors at the same
        // index.
        int index = visualOverride == -1 ? 0 : visualOverride;
        for (int i = 0; i < visuals.Count; i++)
        {
            if (visuals[i].activeSelf != (i == index))
            {
                visuals[i].SetActive((i == index));
            }
        }
        bubble.color = colors[index];

        transform.localScale = Vector3.zero;
        transform.DOScale(1, 0.4f).SetEase(Ease.OutBack);
        gameObject.SetActive(true);
        transform.SetAsFirstSibling();
    }

    void Close()
    {
        Sequence s = DOTween.Sequence();
        s.Append(transform.DOScale(0, 0.2f));
        s.SetEase(Ease.InBack);
        s.OnComplete(EndVisibility);
        tweening = true;
    }

    public void EndVisibility()
    {
        visible = false;
        gameObject.SetActive(false);
        tweening = false;
    }

    bool tweening;

    public bool SetRectPosition()
    {
        // The distance cull is skipped while closing, so a closing bubble keeps following its NPC.
        if (Vector3.Distance(npc.transform.position, CameraController.instance.cam.transform.position) > cullDistance && tweening == false)
        {
            return false;
        }

        rect.position = CameraController.instance.cam.WorldToScreenPoint(npc.GetChatBubblePos());

        // A negative z means the point is behind the camera.
        if (rect.position.z < 0) return false;

        return true;
    }
}
