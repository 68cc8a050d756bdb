/*
 * Runs a fishing minigame on a UI ring and also places icons over the player's potential spear
 * targets. FishingGameRoutine, started as a coroutine, stores the fished entity and resets timers
 * and percentages. Each frame it moves the fish around the ring (UpdateFishPosition), reads a pull
 * direction from stick or mouse (UpdateInput), redraws the tether lines (UpdateStick) and scores
 * the pull (UpdateSuccess), until success or failure reaches 1. FinishGame ends a round from
 * either path: it keeps a Success or Failure state but turns InProgress into Cancelled, hands
 * control back to an Enemy and clears fishedEntity, which also stops the loop.
 * UpdatePotentialThrowTargets runs apart from the minigame and only reads the player's spear
 * targets.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

public class FishingUI : MonoBehaviour
{
    [BoxGroup("Object references"), Required] public GameObject uiObject;
    [BoxGroup("Object references"), Required] public Image targetCircle;
    public Sprite crosshairSprite1;
    public Sprite crosshairSprite2;
    [Required]
    public GameObject noBarbedHookWarning;

    [BoxGroup("Object references"), Required] public Rigidbody2D playerBarRB;
    [BoxGroup("Object references"), Required] public Rigidbody2D targetFishRB;
    [BoxGroup("Object references"), Required] public Image playerBarImage;
    [BoxGroup("Object references"), Required] public RectTransform fishingLine;
    /// <summary>
    /// Null outside a round; FishingGameRoutine sets it and FinishGame clears it.
    /// </summary>
    public InteractableEntity fishedEntity;
    /// <summary>
    /// Set at round start when the fished entity is an Inkerton.
    /// </summary>
    public bool inkertonPull;

    [BoxGroup("Minigame Mechanics")] public float playerForce;
    [BoxGroup("Minigame Mechanics")] public float failurePercentageIncreasePerSecond;
    [BoxGroup("Minigame Mechanics")] public float timeBeforeScoreStarts;
    [BoxGroup("Minigame Mechanics")] public float successPercentageDecreasePerSecond;
    [BoxGroup("Minigame Mechanics")] public float fishAccuracy = 5;
    [BoxGroup("Minigame Mechanics")] public Vector2 minMaxFishForce;
    /// <summary>
    /// Cached result of successAngle: x is the entry angle and y the exit angle, in degrees.
    /// </summary>
    Vector2 _currentSuccessAngle;
    [BoxGroup("Minigame Mechanics")] public float minigameSuccessEnterAngle = 15;
    [BoxGroup("Minigame Mechanics")] public float minigameSuccessExitAngle = 30;
    [BoxGroup("Minigame Mechanics")] public float touchingFishDrag = 2;
    [BoxGroup("Minigame Mechanics")] public float timeoutTime = 8f;
    [BoxGroup("Minigame Mechanics")] public Transform minigameJoystick;
    [BoxGroup("Minigame Mechanics")] public Image theFish;
    [BoxGroup("Minigame Mechanics")] public Image theFishVFX;
    [BoxGroup("Minigame Mechanics")] public RectTransform fishOffset;

    [BoxGroup("Minigame Juice")] public Animator anim;
    [BoxGroup("Minigame Juice")] public RectTransform line;
    [BoxGroup("Minigame Juice")] public RectTransform lineChild;
    [BoxGroup("Minigame Juice")] public RectTransform joystickLine;
    [BoxGroup("Minigame Juice")] public RectTransform joystickLineChild;
    [BoxGroup("Minigame Juice")] public Image lineImage;
    [BoxGroup("Minigame Juice")] public RectTransform center;
    [BoxGroup("Minigame Juice")] public RectTransform theFishHolder;
    [BoxGroup("Minigame Juice")] public RectTransform ring;
    [BoxGroup("Minigame Juice")] public AnimationCurve successCurve;
    [BoxGroup("Minigame Juice")] public Color successColor;
    [BoxGroup("Minigame Juice")] public Color failureColor;
    [BoxGroup("Minigame Juice")] public Gradient lineColor;
    [BoxGroup("Minigame Juice")] [ColorUsage(false, true)] public Color tetherStartColor, tetherFailColor;
    [BoxGroup("Minigame Juice")] public Image range;
    [BoxGroup("Minigame Juice")] public Transform reel;
    [BoxGroup("Minigame Juice")] public float minigameJoystickRadius = 1;
    public enum STATE { InProgress, Success, Failure, Cancelled }
    /// <summary>
    /// Starts as Cancelled, so no round counts as running before FishingGameRoutine.
    /// </summary>
    public STATE state = STATE.Cancelled;
    [HideInInspector]
    public bool fishingInProgress { get { return state == STATE.InProgress; } }
    public bool succeeded { get { return state == STATE.Success; } }
    public bool failed { get { return state == STATE.Failure; } }
    /// <summary>
    /// Recomputed on every read: the entity's override or the two defaults, each raised by the
    /// stowaway fishing-difficulty value. Defaults 15 and 30 with a value of 5 give 20 and 35.
    /// </summary>
    Vector2 successAngle
    {
        get
        {
            // With no stats both angles are zero, so a pull cannot begin.
            if (!enemyStats) return Vector2.zero;
            float add = PassengerManager.GetStowawayModValue(StowawayModType.FishingDifficulty);
            if (enemyStats.fishingStats.overrideSuccessAngles)
            {
                _currentSuccessAngle = enemyStats.successAngleEntryExit;
            }
            else
            {
                _currentSuccessAngle.x = minigameSuccessEnterAngle;
                _currentSuccessAngle.y = minigameSuccessExitAngle;
            }

            _currentSuccessAngle.x += add;
            _currentSuccessAngle.y += add;
            return _currentSuccessAngle;
        }
    }
    public EnemyStats enemyStats
    {
        get
        {
            // An Enemy supplies its own stats and an Item its minigame stats; any other entity, or
            // none, gives null.
            if (fishedEntity is Enemy enemy) return enemy.stats;
            if (fishedEntity is Item item) return item.fishingMinigameStats;
            return null;
        }
    }
    public bool potentialThrowIconsActive { get; private set; }
    public List<Image> potentialThrowIcons;
    public void UpdatePotentialThrowTargets()
    {
        if (Player.singlePlayer == null) return;
        // Icons show only while a throw is charging with no focused enemy, and at least 0.2 s of
        // unscaled time after the throw started.
        if (Player.singlePlayer.chargingThrow && !Player.singlePlayer.focusedEnemy
        && Player.singlePlayer.lastStartedThrow + 0.2f < Time.unscaledTime)
        {
            potentialThrowIconsActive = true;
            
            int count = 0;
            for (int i = 0; i < Player.singlePlayer.spearTech.potentialSpearTargetables.Count; i++)
            {
                var targetable = Player.singlePlayer.spearTech.potentialSpearTargetables[i];

                if (targetable == null) continue;

                // Grows the pool by cloning the first icon under the same parent, so the list
                // needs at least one entry; clones start hidden.
                while (potentialThrowIcons.Count <= count)
                {
                    potentialThrowIcons.Add(Instantiate(potentialThrowIcons[0], potentialThrowIcons[0].transform.parent));
                    potentialThrowIcons[count].gameObject.SetActive(false);
                }

                var position = CameraController.instance.cam.WorldToScreenPoint(targetable.GetSpearPoint());
                // A negative z means the point is behind the camera; the icon is hidden and,
                // because count is not advanced, its slot goes to the next target.
                if (position.z < 0)
                {
                    potentialThrowIcons[count].gameObject.SetActive(false);
                    continue;
                }
                // The current target's icon takes the crosshair colour and sits on the target
                // circle, except during the 0.25 s after CrosshairTraveling, when it tracks the
                // target's own screen point.
                if (targetable == Player.singlePlayer.spearTech.currentSpearTarget)
                {
                    potentialThrowIcons[count].color = GUIManager.instance.fishingUI.targetCircle.color;
                    if (traveling) potentialThrowIcons[count].transform.position = position;
                    else potentialThrowIcons[count].transform.position = GUIManager.instance.fishingUI.targetCircle.transform.position;

                }
                else
                {
                    potentialThrowIcons[count].transform.position = position;
                    potentialThrowIcons[count].color = Color.white;
                }

                if (!potentialThrowIcons[count].gameObject.activeSelf)
                    potentialThrowIcons[count].gameObject.SetActive(true);
                count++;
            }
            
            // Hides pooled icons left over from frames that had more targets.
            for (; count < potentialThrowIcons.Count; count++)
            {
                potentialThrowIcons[count].gameObject.SetActive(false);
            }
        }
        else if (potentialThrowIconsActive)
        {
            // Hides every icon once when the charging conditions stop holding; the flag keeps
            // later frames from repeating it.
            potentialThrowIconsActive = false;
            
            for (int i = 0; i < potentialThrowIcons.Count; i++)
            {
                potentialThrowIcons[i].gameObject.SetActive(false);
            }
        }
    }

    private float travelTime;
    /// <summary>
    /// True for 0.25 s of unscaled time after CrosshairTraveling.
    /// </summary>
    bool traveling => Time.unscaledTime < travelTime + 0.25f;
    public void CrosshairTraveling()
    {
        travelTime = Time.unscaledTime;
    }

    [SerializeField, ReadOnly]
    [BoxGroup("Debug info")]
    float fishDartAngle;
    [SerializeField, ReadOnly]
    [BoxGroup("Debug info")]
    float fishTargetAngle;
    [SerializeField, ReadOnly]
    [BoxGroup("Debug info")]
    private float currentFishHolderAngle;
    /// <summary>
    /// Minimum half-width, in degrees, of the band around the previous dart angle.
    /// </summary>
    const int minAngleChange = 30;
    float currentWaitTime;
    /// <summary>
    /// Seconds spent resting since the last dart ended.
    /// </summary>
    float onTargetTick;
    [SerializeField, ReadOnly]
    bool darting;
    float sineTick;
    [SerializeField, ReadOnly]
    [BoxGroup("Debug info")]
    float currentFishVelocity;
    [SerializeField, ReadOnly]
    float currentFishVisualSpeed;
    /// <summary>
    /// Picks the next dart angle and the rest time before the dart after it.
    /// </summary>
    public void RandomizeFishTargetPosition(bool snapFishPosition = false)
    {
        if (!fishedEntity) return;
        if (!enemyStats.fishingStats) { return; }
        // max keeps the dart angle plus the sine wiggle within ±90°: an amplitude of 20 gives
        // darts in [-70, 70].
        var max = 90 - enemyStats.fishingStats.wiggleSineAmplitude;
        // The band around the previous dart angle, at least 30° each side, is passed to
        // Util.RandomWithDeadZone; with amplitude 20 and a previous angle of 10 it is [-20, 40].
        // It is read before fishDartAngle is overwritten.
        float deadZonePadding = Mathf.Max(minAngleChange, enemyStats.fishingStats.wiggleSineAmplitude);
        var min1 = fishDartAngle - deadZonePadding;
        var max1 = fishDartAngle + deadZonePadding;

        if (snapFishPosition)
        {
            fishDartAngle = Random.Range(-max, max);
        }
        else
        {
            fishDartAngle = Util.RandomWithDeadZone(-max, max, min1, max1);
        }
        // Snapping puts the holder and target angle on the new dart angle at once, so the fish
        // starts there instead of swimming in.
        if (snapFishPosition)
        {
            currentFishHolderAngle = fishDartAngle;
            fishTargetAngle = fishDartAngle;
        }
        currentWaitTime = Random.Range(enemyStats.fishingStats.minMaxTargetChangeTime.x, enemyStats.fishingStats.minMaxTargetChangeTime.y);
    }
    private float gameTimeStarted;
    private float currentSuccessPercentage;
    private float currentFailurePercentage;

    /// <summary>
    /// Dart and wiggle speeds are multiplied by succeedingSpeedMod while the player is pulling.
    /// </summary>
    private float currentFishDartVelocity
    {
        get
        {
            if (!pullingFish) return enemyStats.fishingStats.fishDartVelocity;

            return enemyStats.fishingStats.fishDartVelocity * succeedingSpeedMod;
        }
    }
    private float currentFishSinSpeed
    {
        get
        {
            if (!pullingFish) return enemyStats.fishingStats.wiggleSineSpeed;

            return enemyStats.fishingStats.wiggleSineSpeed * succeedingSpeedMod;
        }
    }
    /// <summary>
    /// Alternates two phases. While darting, the target angle moves toward the dart angle at the
    /// dart velocity in degrees per second until it is within fishAccuracy. While resting,
    /// onTargetTick counts up to currentWaitTime and then a new dart begins. A sine wiggle is added
    /// on top and the holder eases toward the sum.
    /// </summary>
    public void UpdateFishPosition()
    {
        if (!fishedEntity) return;
        if (Mathf.Abs(fishTargetAngle - fishDartAngle) < fishAccuracy)
        {
            darting = false;
        }


        if (darting)
        {
            fishTargetAngle = Mathf.MoveTowards(fishTargetAngle, fishDartAngle, currentFishDartVelocity * Time.deltaTime);
        }
        else
        {
            onTargetTick += Time.deltaTime;
            if (onTargetTick >= currentWaitTime)
            {
                onTargetTick = 0;
                RandomizeFishTargetPosition();
                darting = true;
            }
        }
        sineTick += Time.deltaTime * currentFishSinSpeed;
        float sineAngle = Mathf.Sin(sineTick) * enemyStats.fishingStats.wiggleSineAmplitude;

        // Covers 12·deltaTime of the remaining gap per frame; at 60 fps that is 0.2 of the gap.
        var targetAngle = Mathf.Lerp(currentFishHolderAngle, fishTargetAngle + sineAngle, 12f * Time.deltaTime);

        // Degrees per second the holder turned this frame; UpdateSuccess turns it into the fish
        // sprite's tilt.
        currentFishVisualSpeed = (targetAngle - currentFishHolderAngle) / Time.deltaTime;
        currentFishHolderAngle = targetAngle;

        theFishHolder.transform.localEulerAngles = new Vector3(0, 0, currentFishHolderAngle);

        // The line shortens as the fish body rises: a local y of 33 gives a height of 100.
        fishingLine.sizeDelta = new Vector2(2, 133 - targetFishRB.transform.localPosition.y);
    }
    /// <summary>
    /// Must run as a coroutine. An Enemy loses its AI for the round and FinishGame gives it back.
    /// Each frame the fish moves first and scoring comes last, so the pull is judged against this
    /// frame's fish position.
    /// </summary>
    public IEnumerator FishingGameRoutine(InteractableEntity fishedEntity)
    {
        this.fishedEntity = fishedEntity;

        // The mouse cursor starts at the ring centre, which means no pull.
        mousePos = center.transform.position;

        uiObject.SetActive(true);
        state = STATE.InProgress;
        gameTimeStarted = Time.time;
        currentSuccessPercentage = 0;
        currentFailurePercentage = 0;
        inkertonPull = fishedEntity is Inkerton;

        // movement
        onTargetTick = 0;
        prevFishHolderAngle = 0;
        fishTempAngle = 0;
        currentFishVelocity = 0;

        fishLookDir = 0;

        theFishHolder.transform.localScale = new Vector3(1, 1, 1);

        RandomizeFishTargetPosition(true);

        if (fishedEntity is Enemy fish)
        {
            fish.BreakAI();
            fish.hasBrain = false;
        }

        StartCoroutine(AudioLoop());

        // The loop also ends when FinishGame is called from elsewhere, because that clears
        // fishedEntity; its default call hides the UI itself.
        while (fishedEntity && state == STATE.InProgress)
        {
            UpdateFishPosition();
            prevFishHolderAngle = currentFishHolderAngle;

            var joystickPosition = UpdateInput();
            // Line and spear tether colours follow the failure fraction from 0 to 1.
            lineImage.color = lineColor.Evaluate(currentFailurePercentage);

            Player.singlePlayer.spearTether.material.SetColor("_Color", Color.Lerp(tetherStartColor, tetherFailColor, currentFailurePercentage));

            UpdateStick();
            if (UpdateSuccess(joystickPosition))
            {
                // Passing false keeps the UI visible for the success animation, and the Success or
                // Failure state is kept rather than replaced by Cancelled.
                FinishGame(false);
                if (state == STATE.Success)
                {
                    theFish.rectTransform.DOAnchorPos(Vector2.zero, 0.5f);
                    AudioManager.PlayOneShot("PlayerFishing_SuccessDolphin", Player.singlePlayer.transform.position);

                    anim.Play("Success");
                    theFishVFX.enabled = false;
                    float t = 0;
                    // Over 0.5 s the line colour runs back along the gradient from 1 to 0, for
                    // example 0.5 at t = 0.25.
                    while (t < 0.5f)
                    {
                        lineImage.color = lineColor.Evaluate(1 - t * 2);
                        t += Time.deltaTime;
                        UpdateStick();
                        yield return null;
                    }
                }

                // After a failure the UI is hidden at once, with no animation.
                uiObject.SetActive(false);
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Starts the loop sound 0.3 s in and stops it once the state leaves InProgress; if the round
    /// ended within that delay, it is started and stopped in the same frame.
    /// </summary>
    IEnumerator AudioLoop()
    {
        yield return new WaitForSeconds(0.3f);

        AudioManager.StartLoop("PlayerFishing_Loop", Player.singlePlayer.transform);

        while (fishingInProgress) yield return null;

        AudioManager.StopLoop("PlayerFishing_Loop", Player.singlePlayer.transform);
    }

    /// <summary>
    /// Cursor position for mouse input, kept between frames and pulled back inside the joystick
    /// radius.
    /// </summary>
    Vector3 mousePos;
    private float prevFishHolderAngle;
    float fishTempAngle;
    /// <summary>
    /// Multiplies dart velocity and wiggle speed while the player is pulling.
    /// </summary>
    public float succeedingSpeedMod;
    float fishLookDir;
    bool pullingFish;
    /// <summary>
    /// Seconds without pulling that are allowed before success decays and failure grows.
    /// </summary>
    const float failureGraceTime = 0.15f;
    private float failureGraceTick;

    /// <summary>
    /// Returns the pull direction as a unit vector, or zero when there is no input, and moves the
    /// joystick graphic.
    /// </summary>
    Vector3 UpdateInput()
    {
        if (GUIManager.instance.controllerInUse)
        {
            // Vertical input is clamped to [-1, 0], so the stick only points into the lower half;
            // a centred stick normalizes to zero, which UpdateSuccess treats as not pulling.
            Vector3 temp = new Vector3(Player.singlePlayer.input.GetHorizontalAxis(), Mathf.Clamp(Player.singlePlayer.input.GetVerticalAxis(), -1f, 0f), 0);
            Vector3 dir = temp.normalized;
            minigameJoystick.localPosition = Util.SpringLerp(minigameJoystick.localPosition, dir * minigameJoystickRadius, Time.deltaTime * 10);
            return dir;
        }

        // Mouse movement is scaled by the player's sensitivity, by the user setting divided by 10
        // (a setting of 10 gives 1) and by unscaled frame time.
        Vector2 move = Player.singlePlayer.input.GetCameraAxis() * Player.singlePlayer.stats.controllerSensitivity * (UserSettings.GetInt("controllerSensitivity") / 10f) * Time.unscaledDeltaTime;

        mousePos.x += move.x;
        mousePos.y += move.y;
        // The cursor cannot rise above the centre, matching the controller's lower half.
        mousePos.y = Mathf.Min(mousePos.y, center.transform.position.y);

        Vector3 mouseDir = new Vector3(mousePos.x, mousePos.y, 0) - center.transform.position;

        // Writing the clamped point back keeps the cursor from drifting past the radius, so moving
        // back takes effect at once.
        if (mouseDir.magnitude > minigameJoystickRadius)
        {
            mouseDir = Vector3.ClampMagnitude(mouseDir, minigameJoystickRadius);
            mousePos = center.transform.position + mouseDir;
        }

        minigameJoystick.transform.position = center.transform.position + mouseDir;

        return mouseDir.normalized;
    }

    /// <summary>
    /// Stretches two bar graphics, one from joystick to fish and one from joystick to centre, then
    /// turns the reel and places the success arc.
    /// </summary>
    public void UpdateStick()
    {
        line.transform.right = theFish.transform.position - minigameJoystick.position;

        // World distance divided by the lossy x scale gives the child's length in local units;
        // placing it at half that length makes the bar start at the pivot.
        float dist = Vector2.Distance(theFish.transform.position, minigameJoystick.position) / minigameJoystick.lossyScale.x;

        lineChild.sizeDelta = new Vector2(dist, lineChild.sizeDelta.y);
        lineChild.anchoredPosition = new Vector2(dist / 2f, 0);

        joystickLine.transform.right = center.transform.position - minigameJoystick.position;

        float dist2 = Vector2.Distance(center.transform.position, minigameJoystick.position) / minigameJoystick.lossyScale.x;

        joystickLineChild.sizeDelta = new Vector2(dist2, joystickLineChild.sizeDelta.y);
        joystickLineChild.anchoredPosition = new Vector2(dist2 / 2f, 0);

        // The arc fills twice the entry angle (15° gives 30/360 ≈ 0.083), faces the
        // joystick-to-centre direction and is turned by the entry angle.
        range.fillAmount = (successAngle.x * 2) / 360;
        range.transform.position = reel.transform.position;
        range.transform.right = joystickLine.transform.right;
        range.transform.Rotate(new Vector3(0, 0, successAngle.x));

        if (state == STATE.InProgress)
        {
            // The reel spins faster the farther the stick is from the centre; the arc hides when
            // the stick is within 0.01 of the centre or the round is over.
            reel.Rotate(0, 0, -dist2 * Time.deltaTime * 30);
            range.enabled = dist2 > 0.01f;
        }
        else
            range.enabled = false;
    }
    /// <summary>
    /// Decides whether the player is pulling, drives feedback from that and advances the success
    /// and failure fractions; returns true once either reaches 1, after setting state.
    /// </summary>
    bool UpdateSuccess(Vector3 inputAngle)
    {
        var successAngle = this.successAngle;
        if (!fishedEntity) return false;

        if (inputAngle == Vector3.zero)
            pullingFish = false;
        else
        {
            // Pulling means pointing away from the fish: the angle between the reversed input and
            // the centre-to-fish direction must fall below the entry angle to start and rise above
            // the exit angle to stop. With 15 and 30, an angle of 20 keeps whichever state held
            // before.
            Vector3 angleDelta = (theFish.transform.position - center.position).normalized;
            float pullAngle = Vector3.Angle(-inputAngle, angleDelta);
            if (pullingFish && pullAngle > successAngle.y)
                pullingFish = false;
            else if (!pullingFish && pullAngle < successAngle.x)
                pullingFish = true;
        }

        float sine = Mathf.Sin(Time.unscaledTime * (pullingFish ? 40 : 10));

        GameManager.instance.AddRumble(pullingFish ? 1.5f : 0.1f, Time.deltaTime * 2);

        // While pulling, the VFX blinks, switching every eighth of a second.
        theFishVFX.enabled = pullingFish ? Mathf.Round(Time.unscaledTime * 8f) % 2f == 0 : false;

        AudioManager.SetParameter("fishingLoopParam", pullingFish ? 1 : 0);
        AudioManager.SetParameter("fishingPitchParam", currentSuccessPercentage);

        fishLookDir = Mathf.Lerp(fishLookDir, currentFishVelocity, Time.unscaledDeltaTime * 10);

        float range = pullingFish ? 20 : 45;
        // Util.RangeLerp turns the holder's visual speed, taken over -100..100, into a tilt within
        // ±range; pulling narrows the range to ±20 and turns the fish 180°.
        float angle = Util.RangeLerp(-range, range, -100f, 100f, currentFishVisualSpeed);

        if (pullingFish) angle += 180;

        theFish.transform.localEulerAngles = new Vector3(0, 0, angle);

        // As the curve of the success fraction rises, the fish moves from 200 units out toward
        // half the ring's height minus 5; the unclamped lerp lets the curve overshoot.
        float successOffset = Mathf.LerpUnclamped(200, ring.sizeDelta.y / 2 - 5, successCurve.Evaluate(currentSuccessPercentage));

        fishOffset.anchoredPosition = new Vector2(0, successOffset);

        theFish.color = Color.Lerp(theFish.color, pullingFish ? successColor : failureColor, (Time.unscaledDeltaTime * 20));
        targetFishRB.drag = pullingFish ? touchingFishDrag : 0;

        // Scoring waits timeBeforeScoreStarts seconds of scaled time. Pulling adds
        // 1/GetFishingSuccessTime per second (4 s gives 0.25 per second) and resets the grace
        // timer. After 0.15 s without pulling, success decays by 1/decay time per second down to 0
        // and failure grows by 1/fail time per second; failure never decreases here.
        if (timeBeforeScoreStarts + gameTimeStarted < Time.time)
        {
            if (pullingFish)
            {
                currentSuccessPercentage += (1f / fishedEntity.GetFishingSuccessTime()) * Time.deltaTime;
                failureGraceTick = 0;
            }
            else
            {
                failureGraceTick += Time.deltaTime;
                if (failureGraceTick > failureGraceTime)
                {
                    currentSuccessPercentage -= (1 / enemyStats.fishingStats.defaultFishingSuccessDecayTime) * Time.deltaTime;
                    if (currentSuccessPercentage < 0) currentSuccessPercentage = 0;

                    currentFailurePercentage += (1f / enemyStats.fishingStats.defaultFishingFailTime) * Time.deltaTime;
                }
            }
        }
        // Success is checked first, so it wins if both reach 1 in the same frame.
        if (currentSuccessPercentage >= 1)
        {
            state = STATE.Success;
            return true;
        }
        if (currentFailurePercentage >= 1)
        {
            state = STATE.Failure;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Forces failure on the next UpdateSuccess, unless success also reaches 1 in that frame.
    /// </summary>
    public void Autofail()
    {
        currentFailurePercentage = 2;
    }
    /// <summary>
    /// Only an InProgress round becomes Cancelled, so Success and Failure stay readable through
    /// succeeded and failed. An Enemy gets its AI back with default pathfinding and chase speed,
    /// and the tether colour is reset.
    /// </summary>
    public void FinishGame(bool disableUI = true)
    {
        if (state == STATE.InProgress)
        {
            state = STATE.Cancelled;
        }
        if (disableUI)
        {
            uiObject.SetActive(false);
        }

        if (fishedEntity)
        {
            if (fishedEntity is Enemy fish)
            {
                fish.forcePathfinding = false;
                fish.chaseSpeedMultiplier = 1;

                fish.hasBrain = true;
            }
        }
        fishedEntity = null;
        Player.singlePlayer.spearTether.material.SetColor("_Color", tetherStartColor);
    }
}
