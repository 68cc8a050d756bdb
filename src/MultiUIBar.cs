/*
 * Splits a resource bar into equal segments. The main bar holds the first amountPerBar units and
 * clones itself into sub bars laid out to its right for the rest. Initialize builds the segments
 * and SetAmount passes the remainder down them. Each segment pops when it becomes full and fades
 * when it stops being full.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using DG.Tweening;

public class MultiUIBar : UIBar
{
    public int totalCurrentAmount = 0;
    public int totalMaxAmount = 0;
    public bool isSubBar;
    public Coroutine blinkPulseRoutine;

    public AnimationCurve scaleUpCurve;
    public AnimationCurve scaleDownCurve;

    ///The maximum amount per UIBar. All other methods in the class still work as if it's the real max amount for the whole set.
    public int amountPerBar = 1;
    public float margin = 5;
    public List<MultiUIBar> subBars = new List<MultiUIBar>();

    public override void Initialize(int maxAmount, int amount)
    {
        // Each segment's own max is amountPerBar, while the whole-set maximum goes to
        // totalMaxAmount.
        this.maxAmount = amountPerBar;
        totalCurrentAmount = amount;
        totalMaxAmount = maxAmount;
        if (autoAdjustScale)
        {
            RectTransform rt = GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(amountPerBar * widthScale, rt.sizeDelta.y);
        }
        // A sub bar only sizes itself and stops here.
        if (isSubBar) return;
        ClearSubBars();
        // The number of extra segments rounds up. With maxAmount 7 and amountPerBar 3, 4 remains,
        // which gives two sub bars (4, then 1), so three segments in all.
        int barsCount = maxAmount - amountPerBar;
        while (barsCount > 0)
        {
            var instance = Instantiate(gameObject);
            barsCount -= amountPerBar;
            var sub = instance.GetComponent<MultiUIBar>();
            subBars.Add(sub);
        }
        for (int i = 0; i < subBars.Count; i++)
        {
            subBars[i].rtf.anchorMin = new Vector2(0, 0.5f);
            subBars[i].rtf.anchorMax = new Vector2(0, 0.5f);
            if (i % 2 == 0)
            {
                subBars[i].rtf.pivot = new Vector2(0.65f, 0.1f);
            }
            subBars[i].transform.SetParent(transform.parent, false);
            // Each sub bar sits one bar width plus the margin further right. With width 100 and
            // margin 5, sub bar i sits at 105*(i+1).
            subBars[i].rtf.anchoredPosition = Vector3.right * (rtf.sizeDelta.x + margin) * (i + 1);
            subBars[i].isSubBar = true;
        }
        SetAmount(amount);
    }
    private void ClearSubBars()
    {
        while (subBars.Count > 0)
        {
            DestroyImmediate(subBars[0].gameObject);
            subBars.RemoveAt(0);
        }
    }

    public override void SetAmount(int amount, bool showWarning = true)
    {
        // Read before the base call updates currentAmount, so that crossing into or out of full
        // can be detected.
        float lastAmount = currentAmount;
        base.SetAmount(amount, false);

        float fullness = fillBar.fillAmount;

        // Only crossings trigger effects. Going from 2 to 3 of 3 pops, going from 3 to 1 fades,
        // and going from 1 to 2 does nothing.
        if (lastAmount < maxAmount && currentAmount == maxAmount) Fill();
        else if (lastAmount == maxAmount && currentAmount < maxAmount) Empty();

        if (!isSubBar)
        {
            // Each sub bar gets what is left after the bars before it. With amountPerBar 3 and
            // amount 7, sub bars get 4 then 1, and any later sub bars get 0.
            int rem = amount - amountPerBar;
            int i = 0;
            while (rem > 0 && i < subBars.Count)
            {
                subBars[i].SetAmount(rem);
                rem -= amountPerBar;
                i++;
            }
            while (i < subBars.Count)
            {
                subBars[i].SetAmount(0);
                i++;
            }
        }
    }

    /// <summary>
    /// Does nothing here, because flashFill is driven by Fill and Empty instead.
    /// </summary>
    protected override void FlashFill(int amount){}
     

    void Fill() //Umami was fully gained, do a pop effect
    {
        StartCoroutine(GUIManager.instance.ApplyScaleCurve(transform, GUIManager.instance.umamiScaleUpCurve, 1f));
        // Have a stretch (wider) and a flash (thinner) (overlappning the fill, grows and fades away)
        flashFill.gameObject.SetActive(true);
        flashFill.color = new Color(1, 1, 1, 0);
        flashFill.transform.localScale = Vector3.one * 3;
        // SetUpdate(true) makes these tweens ignore Time.timeScale, so the effect still plays
        // while time is scaled to zero.
        flashFill.transform.DOScale(1, 0.3f).SetEase(Ease.OutCubic).SetUpdate(true);
        DOTween.Sequence()
            .Append(flashFill.DOColor(Color.white, 0.3f))
            .Append(flashFill.DOColor(new Color(1, 1, 1, 0), 0.2f))
            .OnComplete(() => { SetFlashFillInactive(); })
            .SetEase(Ease.OutCubic).SetUpdate(true);
        AudioManager.PlayOneShot("UI/UI_UmamiRefresh");
    }

    void Empty() //Umami dropped below full, do a fade-out effect
    {
        StartCoroutine(GUIManager.instance.ApplyScaleCurve(transform, GUIManager.instance.umamiScaleDownCurve, 1f));
        flashFill.gameObject.SetActive(true);
        flashFill.color = new Color(1, 1, 1, 0);
        flashFill.transform.localScale = Vector3.one * 1;
        flashFill.transform.DOScale(3, 0.4f).SetEase(Ease.OutCubic).SetUpdate(true);
        DOTween.Sequence()
            .Append(flashFill.DOColor(Color.white, 0.1f))
            .Append(flashFill.DOColor(new Color(1, 1, 1, 0), 0.4f))
            .OnComplete(() => { SetFlashFillInactive(); })
            .SetEase(Ease.OutQuint).SetUpdate(true);
    }

    void SetFlashFillInactive()
    {
        flashFill.gameObject.SetActive(false);
    }
    public void MultiBlinkWarning(float umamiCost)
    {
        BlinkWarning();
        if (blinkPulseRoutine != null) StopCoroutine(blinkPulseRoutine);
        // A running pulse is stopped before a new one starts. A full bar pulses at 1.33 rather
        // than 1.
        blinkPulseRoutine = StartCoroutine(GUIManager.instance.ApplyScaleCurve(transform, GUIManager.instance.pulseCurve, currentAmount == maxAmount ? 1.33f : 1f));
        for (int i = 0; i < subBars.Count; i++)
        {
            // Sub bar i blinks only when the cost reaches past it. With amountPerBar 3 and cost 7,
            // 7/3 is about 2.33, so sub bars 0 and 1 blink. A cost of exactly 6 blinks only sub
            // bar 0.
            if (umamiCost / amountPerBar > i + 1)
            {
                subBars[i].BlinkWarning(warningColor);
                if (subBars[i].blinkPulseRoutine != null) StopCoroutine(subBars[i].blinkPulseRoutine);
                subBars[i].blinkPulseRoutine = StartCoroutine(GUIManager.instance.ApplyScaleCurve(subBars[i].transform, 
                    GUIManager.instance.pulseCurve, subBars[i].currentAmount == subBars[i].maxAmount? 1.33f : 1f));
            }
        }
    }

    public void MultiBleach(bool bleached)
    {
        SetBleached(bleached);
        for (int i = 0; i < subBars.Count; i++)
        {
            subBars[i].SetBleached(bleached);
        }
    }
}
