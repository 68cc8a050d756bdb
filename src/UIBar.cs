/*
 * Draws a resource bar whose fill is shown either as fillAmount or, with useAlpha, as alpha.
 * SetAmount clamps the value, updates text and fill, starts a loss flash, and blinks the warning
 * when the bar drops low. Update then animates the fill, the trailing white bar, the fill color
 * and the warning fade in unscaled time. The colour overrides change only the current colors that
 * Update blends toward.
 */
using UnityEngine;
using UnityEngine.UI;
using NaughtyAttributes;
using DG.Tweening;
using TMPro;

public class UIBar : MonoBehaviour
{
    public Image fillBar;
    public Image whiteBar;
    public Image warning;

    public int maxAmount = 100;
    [ReadOnly]
    public int currentAmount = 100;

    /// <summary>
    /// Changing widthScale in the inspector calls the parameterless Initialize, which reapplies the
    /// current max and amount.
    /// </summary>
    [OnValueChanged("Initialize")]
    public float widthScale = 5;
    public bool autoAdjustScale = true;

    public int warningSoundThreshold;
    public string warningSound;
    bool playedWarningSound;

    public bool showNumberAtZero;
    public TextMeshProUGUI amountText;

    public float warningLerpRate = 1;
    public float warningThreshold;
    public bool useAlpha; // if false, the UIBars fill imags fill amount changes (instead of color)
    public Color fullColor, notFullColor, altColor;
    Color currentFullColor, currentNotFullColor;
    public Color warningColor, warningColorDepleted;
    public bool flashWhiteAtFull;

    protected RectTransform _rtf;

    [BoxGroup("FlashFill")]
    public Image flashFill;
    [BoxGroup("FlashFill")]
    public float flashFillStartingSizeY = 30, flashFillEndingSizeY = 110;
    [BoxGroup("FlashFill")]
    public Color flashColor;
    
    

    [HideInInspector]
    public virtual RectTransform rtf
    {
        get
        {
            if (_rtf == null)
            {
                _rtf = GetComponent<RectTransform>();
            }
            return _rtf;
        }
    }
    void Initialize()
    {
        Initialize(maxAmount, currentAmount);
    }

    /// <summary>
    /// Seeds the current colors from the inspector colors; the override methods later replace only
    /// these copies.
    /// </summary>
    protected virtual void Awake()
    {
        currentFullColor = fullColor;
        currentNotFullColor = notFullColor;
    }
    /// <summary>
    /// With autoAdjustScale on, the width is maxAmount times widthScale; 100 at a scale of 5 gives
    /// 500.
    /// </summary>
    public virtual void Initialize(int maxAmount, int amount)
    {
        this.maxAmount = maxAmount;
        if(autoAdjustScale)
            rtf.sizeDelta = new Vector2(maxAmount * widthScale, rtf.sizeDelta.y);

        SetAmount(amount, true);
    }
    public void Initialize(int maxAmount)
    {
        Initialize(maxAmount, maxAmount);
    }
    public virtual void UpdateStatusEffects()
    {
    }
    /// <summary>
    /// Sets the color directly. Outside alpha mode, Update then blends it back toward the current
    /// full or not-full color.
    /// </summary>
    public void FlashArmor()
    {
        fillBar.color = altColor;
    }
    /// <summary>
    /// A bleached bar uses light grey tones and keeps the inspector colors, so turning bleaching
    /// off restores them.
    /// </summary>
    public void SetBleached(bool bleached)
    {
        if(bleached)
        {
            currentFullColor = Color.white * 0.9f;
            currentNotFullColor = Color.white * 0.7f;

        }
        else
        {
            currentFullColor = fullColor;
            currentNotFullColor = notFullColor;
        }
    }
    public void SetAltColor()
    {
        SetColorOverride(altColor, altColor);
    }
    public void SetColorOverride(Color newFullColor, Color newNotFullColor)
    {
        currentFullColor = newFullColor;
        currentNotFullColor = newNotFullColor;
    }
    public void ResetColor()
    {
        currentFullColor = fullColor;
        currentNotFullColor = notFullColor;
    }
    /// <summary>
    /// Fills above zero are never drawn narrower than this many units; 5 of a max of 100 means at
    /// least 0.05 fill.
    /// </summary>
    public int minimumVisualFillAmount = 5;
    public virtual void SetAmount(int amount, bool showWarning = true)
    {
        // A value equal to the last one shown returns early with no flash, text change or warning.
        if (previousAmountShown.HasValue)
        {
            if (Mathf.Approximately(previousAmountShown.Value, amount))
            {
                return;
            }
        }

        // Called before currentAmount changes, because the flash measures the loss against the old
        // value.
        FlashFill(amount);

        float lastAmount = currentAmount;
        bool descending = amount < lastAmount;
        // Rising from zero does not count as ascending, so the fill is set directly instead of
        // animating up.
        bool ascending = amount > lastAmount && lastAmount > 0;
        
        currentAmount = Mathf.Clamp(amount, 0, maxAmount);

        if (descending)
        {
            // On a drop, the white bar holds its place for 1.25 seconds before trailing down.
            whiteFillHold = 1.25f;
        }
        
        if (amountText)
        {
            if(!showNumberAtZero && amount <= 0)
            {
                amountText.text = "";
            }
            else
            {
                // The text shows the raw amount, not the clamped one; with showNumberAtZero set,
                // -3 shows as "-3".
                amountText.text = amount.ToString();
            }
        }
        
        if (currentAmount > 0)
        {
            // Any nonzero amount is lifted to at least 2, so 1 is shown and stored as 2.
            currentAmount = Mathf.Max(currentAmount, 2);
        }
        // white full fill
        if (currentAmount == maxAmount && lastAmount < maxAmount && flashWhiteAtFull)
        {
            fillBar.color = Color.white;
        }

        if (useAlpha)
        {
            fillBar.color = new Color(fillBar.color.r, fillBar.color.g, fillBar.color.b, (float)currentAmount / maxAmount);
        }
        else
        {
            // When ascending, the fill is left for Update to move toward the target; otherwise it
            // jumps there at once.
            if (!ascending)
            {
                fillBar.fillAmount = (float)currentAmount / maxAmount;
            }

            float minVisualFillAmount = (float)minimumVisualFillAmount / (float)maxAmount;
            if(fillBar.fillAmount < minVisualFillAmount && fillBar.fillAmount > 0)
            {
                fillBar.fillAmount = minVisualFillAmount;
            }
        }

        if (showWarning && descending)
        {
            if (currentAmount <= warningThreshold)
            {
                BlinkWarning();
            }
        }

        // The flag latches once the amount goes below the threshold and clears only above it;
        // exactly at the threshold it keeps its value.
        if(currentAmount > 0 && currentAmount < warningSoundThreshold && !playedWarningSound)
        {
            playedWarningSound = true;
        }
        else if(currentAmount > warningSoundThreshold)
        {
            playedWarningSound = false;
        }
        
        // The stored value is clamped and lifted, so it can differ from the amount passed in.
        previousAmountShown = currentAmount;
    }
    public void SetAmount(float amount, bool showWarning = true, bool isPlayerHealth = false)
    {
        // Rounds up, so 3.2 becomes 4 and any fraction above zero keeps the bar non-empty.
        SetAmount(Mathf.CeilToInt(amount), showWarning);
    }

    public void AddAmount(int amount)
    {
        // Builds on currentAmount, which has already been clamped and lifted to at least 2.
        SetAmount(currentAmount + amount, true);
    }
    public void SubtractAmount(int amount)
    {
        AddAmount(-amount);
    }

    public float lerpOffsetValue = 0.05f;
    private int lastBlinked;
    float whiteFillHold;

    float? previousAmountShown;
    
    protected virtual void Update()
    {
        if (useAlpha)
        {
            if (whiteBar)
            {
                // In alpha mode the white bar snaps to opaque when the fill is fully opaque.
                // Otherwise it waits out the hold and then eases toward the fill alpha minus
                // lerpOffsetValue.
                if (fillBar.color.a == 1)
                {
                    whiteBar.color = new Color(whiteBar.color.r, whiteBar.color.g, whiteBar.color.b, 1);
                }
                else if (whiteFillHold > 0)
                {
                    whiteFillHold -= Time.unscaledDeltaTime;
                }
                else
                {
                    whiteBar.color = new Color(whiteBar.color.r, whiteBar.color.g, whiteBar.color.b, Mathf.Lerp(whiteBar.color.a, fillBar.color.a - lerpOffsetValue, Time.unscaledDeltaTime * 4f));
                }
            }
        }
        else
        {
            // The fill moves at 5 units of fill per second, so an empty-to-full change takes 0.2
            // seconds. Unscaled time keeps it moving while the game is paused.
            fillBar.fillAmount = Mathf.MoveTowards(fillBar.fillAmount, (float)currentAmount / maxAmount, Time.unscaledDeltaTime * 5f);
        }

        if (!useAlpha)
        {
            if (whiteBar)
            {
                // Prevents bug with white bar lerping
                if (fillBar.fillAmount == 1)
                {
                    whiteBar.fillAmount = 1;
                }
                else if (whiteFillHold > 0)
                {
                    whiteFillHold -= Time.unscaledDeltaTime;
                }
                else
                {
                    whiteBar.fillAmount = Mathf.Lerp(whiteBar.fillAmount, fillBar.fillAmount - lerpOffsetValue, Time.unscaledDeltaTime * 4f);
                }
            }

            // Above 99% of max the fill blends toward the full color, otherwise toward the
            // not-full color.
            fillBar.color = Color.Lerp(fillBar.color, ((float)currentAmount / maxAmount > .99f) ? currentFullColor : currentNotFullColor, Time.unscaledDeltaTime * 3f); //NOTE should not be using unscaled DeltaTime for color lerp because pausing the game makes it destabilized
        }


        if (warning)
        {
            // A blink keeps its color for the frame it was set and the next one before the fade
            // resumes. The warning fades to clear while the bar has any fill and toward
            // warningColorDepleted when it is empty.
            if (Time.frameCount > lastBlinked + 1)
            {
                if (useAlpha)
                {
                    warning.color = Color.Lerp(warning.color, fillBar.color.a > 0 ? Color.clear : warningColorDepleted, warningLerpRate * Time.deltaTime);
                }
                else
                {
                    warning.color = Color.Lerp(warning.color, fillBar.fillAmount > 0 ? Color.clear : warningColorDepleted, warningLerpRate * Time.deltaTime);
                }
            }
        }
    }
    public virtual void BlinkWarning()
    {
        BlinkWarning(warningColor);
    }
    /// <summary>
    /// Has no effect when no warning image is assigned.
    /// </summary>
    public void BlinkWarning(Color color)
    {
        if (warning)
        {
            warning.color = color;
            lastBlinked = Time.frameCount;
        }
    }

    Tweener colorTween;
    Tweener scaleTween;

    /// <summary>
    /// Only losses flash, and only when maxAmount is above zero. The flash sits at the new amount's
    /// position and is as wide as the lost part: with a width of 500 and a max of 100, going from
    /// 80 to 60 places it at x 300 with width 100. Earlier tweens are killed first, and the new
    /// ones use unscaled time, fading to transparent flashColor over 0.3 s while growing from the
    /// starting height to the ending height over 0.25 s.
    /// </summary>
    protected virtual void FlashFill(int amount)
    {
        if (flashFill)
        {
            if (amount < currentAmount)
            {
                if (maxAmount > 0)
                {
                    previousAmountShown = null;

                    
                    flashFill.rectTransform.localPosition = new Vector2((float)amount / maxAmount * rtf.sizeDelta.x, flashFill.rectTransform.localPosition.y);
                    float size = ((float)(currentAmount - amount) / maxAmount * rtf.sizeDelta.x);
                    
                    flashFill.rectTransform.sizeDelta = new Vector2(size , flashFillStartingSizeY);
                    flashFill.color = Color.white;
                    if (colorTween != null) colorTween.Kill();
                    if(scaleTween!=null) scaleTween.Kill();
                    colorTween = flashFill.DOColor(new Color(flashColor.r, flashColor.g, flashColor.b, 0f), 0.3f);
                    colorTween.SetUpdate(true);
                    scaleTween = flashFill.rectTransform.DOSizeDelta(new Vector2(size, flashFillEndingSizeY), 0.25f);
                    scaleTween.SetUpdate(true);
                    scaleTween.SetEase(Ease.OutCirc);
                }
            }
        }
    }
}
