/*
 * Keeps a screen-space health and poise bar over one entity. Initialize must run first: it stores
 * the entity, sizes the bar, sets full health and hides the object, and keeps an Enemy reference
 * only when the entity is one. LateUpdate destroys the bar once its entity is gone. Otherwise it
 * moves the bar to the entity's screen point, refreshes health only while that point is in range
 * and in front of the camera, and updates the poise bar every frame.
 */
using DG.Tweening;
using NaughtyAttributes;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EnemyHealthBar : UIBar
{
  /// <summary>
  /// Filled in Awake and emptied in OnDestroy, so it holds every bar not yet destroyed.
  /// </summary>
  public static List<EnemyHealthBar> allEnemyHealthBars = new List<EnemyHealthBar>();
  public RectTransform rect;
  public Entity entity;
  public GameObject hasUmamiImage;
  public float cullDistance = 50f;
  public Image border;
  [Foldout("Poise Bar")]
  public RectTransform poiseBuildupTF;
  [Foldout("Poise Bar")]
  public float poiseMaskWidth = 875f;
  [Foldout("Poise Bar")]
  public Image poiseFullBar;
  [Foldout("Poise Bar")]
  public Gradient poiseOutlineActiveColor;
  [Foldout("Poise Bar")]
  public Color poiseOutlineInactiveColor;
  [Foldout("Poise Bar")]
  public float poiseOutlineFlashSpeed = 10f;
  [Foldout("Poise Bar")]
  public AnimationCurve poiseBarWidthCurve;
  [Foldout("Poise Bar")]
  public Image poiseBreakImage;
  [Foldout("Poise Bar")]
  public float buildupHeight;
  [Foldout("Poise Bar")]
  public float fullHeight;
  protected Enemy enemy;
  /// <summary>
  /// Last buildup fraction shown; a rise over it animates the bar, otherwise the size is set
  /// directly.
  /// </summary>
  private float previousPoisePercentage;
  private Tweener tweener;
  public TextMeshProUGUI debugText;
  public TextMeshProUGUI debugPoiseText;

  protected override void Awake()
  {
    base.Awake();
    EnemyHealthBar.allEnemyHealthBars.Add(this);
  }

  private void OnDestroy() => EnemyHealthBar.allEnemyHealthBars.Remove(this);

  public virtual void Initialize(Entity e)
  {
    this.entity = e;
    this.gameObject.name = "EnemyHealthBar " + e.gameObject.name;
    this.maxAmount = (int)e.startingHealth;
    // Expresses 10 health points as a fraction of the bar, e.g. 200 starting health gives 0.05.
    this.lerpOffsetValue = 10f / (float)this.maxAmount;
    this.InitUmamiIcon(e);
    this.GetComponent<RectTransform>().sizeDelta = new Vector2(200f * this.widthScale, this.GetComponent<RectTransform>().sizeDelta.y);
    this.SetAmount((int)e.startingHealth);
    this.gameObject.SetActive(false);
    if (this.debugText)
      this.debugText.gameObject.SetActive(false);
    if (this.debugPoiseText)
      this.debugPoiseText.gameObject.SetActive(false);
    // Non-enemy entities leave enemy null, so UpdatePoise returns at once for them.
    if (!(e is Enemy enemy))
      return;
    this.enemy = enemy;
  }

  protected void UpdatePoise()
  {
    if (!this.enemy || this.enemy.dead)
      return;
    // Buildup is the missing share of poise: 30 current of 100 max gives 0.7, and clamping keeps
    // it within 0 to 1.
    float num = 1f - Mathf.Clamp01(this.enemy.GetCurrentPoise() / this.enemy.GetMaxPoise());
    if ((double) num == 0.0)
    {
      this.poiseBuildupTF.gameObject.SetActive(false);
    }
    else
    {
      this.poiseBuildupTF.gameObject.SetActive(true);
      // At full buildup the bar takes full width and full height; otherwise the curve maps the
      // fraction to a width factor at buildup height.
      bool flag = (double) num == 1.0;
      float num1 = 1f;
      float y = this.buildupHeight;
      if (flag)
        y = this.fullHeight;
      else
        num1 = this.poiseBarWidthCurve.Evaluate(num);
      // Only rises are tweened, and the old tween is killed first so two never drive the size at
      // once; drops snap, but only when no tween is running.
      if ((double) num > (double) this.previousPoisePercentage)
      {
        if (this.tweener != null)
          this.tweener.Kill();
        this.tweener = this.poiseBuildupTF.DOSizeDelta(new Vector2(this.poiseMaskWidth * num1, y), 0.3f);
        this.tweener.SetEase<Tweener>(Ease.OutCubic);
      }
      else if (this.tweener == null || !this.tweener.active)
        this.poiseBuildupTF.sizeDelta = new Vector2(this.poiseMaskWidth * num1, y);
      // When full, the outline flashes by sampling the gradient at |sin(time × speed)|.
      this.poiseFullBar.color = flag ? this.poiseOutlineActiveColor.Evaluate(Mathf.Abs(Mathf.Sin(Time.time * this.poiseOutlineFlashSpeed))) : this.poiseOutlineInactiveColor;
      this.previousPoisePercentage = num;
    }
  }

  public void PoiseBreak()
  {
    this.poiseBreakImage.gameObject.SetActive(true);
    Color color = this.poiseBreakImage.color;
    color.a = 1f;
    this.poiseBreakImage.color = color;
    this.poiseBreakImage.transform.localScale = Vector3.one;
    // The fade runs first, then the stretch, half a second each.
    Sequence s = DOTween.Sequence();
    s.Append(this.poiseBreakImage.DOFade(0.0f, 0.5f));
    s.Append(this.poiseBreakImage.transform.DOScale(new Vector3(1.2f, 2f, 1f), 0.5f));
    s.SetEase<Sequence>(Ease.InOutSine);
    s.OnComplete<Sequence>(new TweenCallback(this.EndPoiseBreak));
  }

  private void EndPoiseBreak() => this.poiseBreakImage.gameObject.SetActive(false);

  private void InitUmamiIcon(Entity e)
  {
    this.hasUmamiImage.SetActive(false);
    // The icon shows only for enemies with umami drops whose save-state component reports they
    // were not killed before.
    if (e is Enemy enemy && enemy && enemy.umamiDrops > 0)
    {
      SaveStateKillableEntity componentInChildren = e.GetComponentInChildren<SaveStateKillableEntity>();
      if (componentInChildren)
        this.hasUmamiImage.SetActive(!componentInChildren.killedPreviously);
    }
  }

  protected virtual void LateUpdate()
  {
    if (!this.entity)
    {
      Object.Destroy(this.gameObject);
    }
    else
    {
      if (this.SetRectPosition())
      {
        this.SetAmount(this.entity.health, true, false);
        // A dead entity's border fades toward clear a little each frame, and its buildup bar is
        // hidden.
        if (this.entity.dead)
        {
          if (this.border)
            this.border.color = Color.Lerp(this.border.color, Color.clear, Time.deltaTime * 1.5f);
          if (this.poiseBuildupTF)
            this.poiseBuildupTF.gameObject.SetActive(false);
        }
      }
      this.UpdatePoise();
    }
  }

  public override void SetAmount(int amount, bool showWarning = true)
  {
    if (this.debugText && this.debugText.gameObject.activeSelf)
      this.debugText.text = amount.ToString() + "/" + this.maxAmount.ToString();
    base.SetAmount(amount, showWarning);
  }

  protected virtual bool SetRectPosition()
  {
    // Beyond cullDistance from the camera the bar is parked far off screen and false is returned.
    if ((double) Vector3.Distance(this.entity.transform.position, CameraController.instance.cam.transform.position) > (double) this.cullDistance)
    {
      this.rect.position = new Vector3(10000f, 0.0f, 0.0f);
      return false;
    }
    this.rect.position = CameraController.instance.cam.WorldToScreenPoint(this.entity is Enemy ? ((Enemy) this.entity).GetHealthBarPos() : this.entity.GetCenter());
    // A negative z means the point is behind the camera, so the bar is parked off screen too.
    if ((double) this.rect.position.z >= 0.0)
      return true;
    this.rect.position = new Vector3(10000f, 0.0f, 0.0f);
    return false;
  }
}
