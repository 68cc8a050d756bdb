/*
 * Shows a text readout of camera controller state and places debug meshes for camera headings and
 * look vectors. Update keeps the panel's visibility in step with the debug settings and subscribes
 * OnControllerUpdated to the controller's UpdateApplied event once the controller is initialized.
 * OnDisable unsubscribes and clears the flag, so the next Update subscribes again. Each controller
 * update rebuilds the text from the sections enabled in DebugSettings and, depending on camera
 * state, shows either the focus or the follow visuals and hides the rest. Handle and arrow objects
 * are created on first use under one holder object and reused afterwards.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Cinemachine;

using TMPro;

using UnityEngine;
using UnityEngine.Serialization;

using PelbeLia.VFX;

namespace PelbeLia.Util
{
    [SuppressMessage("ReSharper", "CheckNamespace")]
    public class CameraControllerDebugPanel : MonoBehaviour
    {
        /// <summary>
        /// Offset in heading space, rotated by s_orientation and added to every heading handle's
        /// position.
        /// </summary>
        [SerializeField] private Vector3 transformHandleOffset = Vector3.one * 1.5f;
        [SerializeField] private TextMeshProUGUI readoutPanel;
        [SerializeField] private GameObject transformHandles;
        [SerializeField] private GameObject unitArrow;

        /// <summary>
        /// FormerlySerializedAs keeps values that were saved under the old field names.
        /// </summary>
        [FormerlySerializedAs("LookColor")] [SerializeField]
        private Material lookColor;

        [FormerlySerializedAs("FocusColor")] [SerializeField]
        private Material focusColor;

        [SerializeField] private Material nudgeColor;

        /// <summary>
        /// These look up the singletons on every access instead of caching them.
        /// </summary>
        private static CameraController cc => CameraController.instance;
        private static global::Player p => global::Player.singlePlayer;
        private static DebugSettings cfg => DebugSettings.settings;

        /// <summary>
        /// Shared heading taken from the follow heading before any handle is placed;
        /// ToWorldCoordinates relies on it having been set.
        /// </summary>
        private static Quaternion s_orientation;

        /// <summary>
        /// Each of these stays null until it is first drawn, then holds the instance that later
        /// frames reuse.
        /// </summary>
        private GameObject _handlesHolder;
        private GameObject _controlledHeadingHandles;
        private GameObject _trueFollowHandles;
        private GameObject _dampedFollowHandles;
        private GameObject _trueFocusHandles;
        private GameObject _dampedFocusHandles;
        private GameObject _playerToTargetVector;
        private GameObject _focusLookVector;

        private static CinemachineBrain GetBrain(int i = 0) => CinemachineCore.Instance.GetActiveBrain(i);
        private static ICinemachineCamera liveCam => cc.mainBrain.ActiveVirtualCamera;
        private static ICinemachineCamera activeCam => cc.activeCamera;

        #region Readout

        /// <summary>
        /// Cached shader property id for _Color, used by every property block below.
        /// </summary>
        private static readonly int handleMatcolor = Shader.PropertyToID("_Color");

        private string ToNameOrNull(UnityEngine.Object obj) => obj ? obj.name : "null";
        private string ToStr(bool val) => val ? "TRU" : "nah";

        private CinemachineBlendOverride _lastBlendOverride;

        /// <summary>
        /// Remembers the last non-null blend override, so the readout still shows it after the
        /// controller's field returns to null; BlendData reports that null as Consumed.
        /// </summary>
        private CinemachineBlendOverride LatestBlendOverride
        {
            get
            {
                if (cc.blendOverride != null && cc.blendOverride != _lastBlendOverride)
                    _lastBlendOverride = cc.blendOverride;
                return _lastBlendOverride;
            }
        }

        /// <summary>
        /// Seconds since the active coroutine started, or an empty string when no coroutine is
        /// running.
        /// </summary>
        private string TimeCoroutineActive => cc.coroutineLog.hasActiveCoroutine
            ? $"{Time.time - cc.coroutineLog.timeStarted}"
            : "";


        /// <summary>
        /// Set once the listener is added, so Update adds it only once; OnDisable resets it.
        /// </summary>
        private bool _isSubscribed;

        /// <summary>
        /// Panel visibility is applied even before the controller has finished initializing.
        /// </summary>
        private void Update()
        {
            readoutPanel.gameObject.SetActive(cfg.enableCameraReadout);
            if (!CameraController.IsInitialized)
                return;

            if (_isSubscribed)
                return;

            cc.UpdateApplied.AddListener(OnControllerUpdated);
            _isSubscribed = true;
        }

        private void OnDisable()
        {
            if (cc == null)
                return;
            
            cc.UpdateApplied.RemoveListener(OnControllerUpdated);
            _isSubscribed = false;
        }

        /// <summary>
        /// Runs after each controller update instead of in this component's Update, so the readout
        /// and visuals match the state just applied.
        /// </summary>
        private void OnControllerUpdated()
        {
            if (cfg.enableCameraReadout)
            {
                // Each section is passed as a delegate, so sections that are switched off are
                // never built; the focus section also needs the Focusing state.
                readoutPanel.text = $"Frame: {Time.frameCount} \n \n" + StateReadout() + " \n"
                    + PrintIfEnabled(cfg.showCMDetails, ActiveCamera)
                    + PrintIfEnabled(cfg.showZoomDebug, ExtraZoomReadout)
                    + PrintIfEnabled(cfg.showCoroutineDebug, ActiveCoroutine)
                    + PrintIfEnabled(cfg.showBlendDebug, BlendData)
                    + PrintIfEnabled(cfg.showPlayerFlags, RelevantFlags)
                    + PrintIfEnabled(cfg.showFocusDebug && cc.state == CameraController.CameraState.Focusing, FocusCamReadout);
            }

            if (cfg.drawHeadingTransforms)
            {
                // This must be set before the ToWorldCoordinates calls below.
                s_orientation = cc.DEBUG_FollowHeadingActual;
                if (_handlesHolder == null)
                {
                    _handlesHolder = new GameObject("[DEBUG] Heading Transforms");
                }
                // In Focusing only the focus handles are shown and the follow handles are hidden;
                // the other branch does the reverse.
                if(cc.state == CameraController.CameraState.Focusing)
                {
                    var trueFollowTransform = CameraController.Transforms.FollowFocusFollow;
                    DrawHandles("Focus (target)", ref _trueFocusHandles, 0.0f, ToWorldCoordinates(cc.DEBUG_FollowPositionActual), cc.DEBUG_FocusHeadingActual);
                    DrawHandles("Focus (damped)", ref _dampedFocusHandles, 0.3f, ToWorldCoordinates(trueFollowTransform.position), trueFollowTransform.rotation);
                    _trueFollowHandles?.SetActive(false);
                    _dampedFollowHandles?.SetActive(false);
                    _controlledHeadingHandles?.SetActive(false);
                }
                else
                {
                    DrawHandles("Follow (target)", ref _trueFollowHandles, 0.0f, ToWorldCoordinates(cc.DEBUG_FollowPositionActual), cc.DEBUG_FollowHeadingActual);

                    var headingTransforms = CameraController.Transforms.FollowLockedHeading;
                    DrawHandles("Follow (damped)", ref _dampedFollowHandles, 0.3f, ToWorldCoordinates(headingTransforms.position), headingTransforms.rotation);

                    headingTransforms = CameraController.Transforms.FollowControlledHeading;
                    DrawHandles("Follow (controlled)", ref _controlledHeadingHandles, 0.8f, ToWorldCoordinates(headingTransforms.position), headingTransforms.rotation);
                    _trueFocusHandles?.SetActive(false);
                    _dampedFocusHandles?.SetActive(false);
                }
            }
            else
            {
                _controlledHeadingHandles?.SetActive(false);
                _trueFollowHandles?.SetActive(false);
                _dampedFollowHandles?.SetActive(false);
                _trueFocusHandles?.SetActive(false);
                _dampedFocusHandles?.SetActive(false);
            }

            // The look lasers are drawn only in Focusing; outside it, or when the option is off,
            // both arrows are hidden.
            if (cfg.drawLookAtLasers)
            {
                if (cc.state == CameraController.CameraState.Focusing)
                {
                    DrawArrow("Player to Target Vector", ref _playerToTargetVector, lookColor, CameraController.Transforms.FollowFocusFollow.position, CameraController.Transforms.FromPlayerToTarget);
                    DrawArrow("Offset to Target Vector", ref _focusLookVector, focusColor, CameraController.Transforms.OffsetFocusPoint, CameraController.Transforms.FromFocusOffsetToLookAt);
                }
                else
                {
                    _focusLookVector?.SetActive(false);
                    _playerToTargetVector?.SetActive(false);
                }
            }
            else
            {
                _focusLookVector?.SetActive(false);
                _playerToTargetVector?.SetActive(false);
            }
        }

        /// <summary>
        /// Rotates the configured offset by the shared heading and adds it, so handles sit beside
        /// the tracked point rather than on it.
        /// </summary>
        private Vector3 ToWorldCoordinates(in Vector3 position)
        {
            return (s_orientation * transformHandleOffset) + position;
        }
        /// <summary>
        /// Calls getReadout only when enabled and otherwise returns an empty string.
        /// </summary>
        private string PrintIfEnabled(bool isEnabled, Func<string> getReadout) => isEnabled ? getReadout() : "";

        private string ActiveCoroutine() =>
            $"Coroutine: {cc.coroutineLog.nameActiveCoroutine ?? "None"} \n"
            + $"Time Active: {TimeCoroutineActive} \n"
            + $"NumClobbered: {cc.coroutineLog.numCoroutinesClobbered} \n";

        /// <summary>
        /// Lists the Cinemachine core's brain and camera counts, the main brain's live camera, and
        /// the follow and look-at targets of the controller's active camera.
        /// </summary>
        private string ActiveCamera()
        {
            var core = CinemachineCore.Instance;
            return $"Core.BrainCount: {core.BrainCount} \n"
                   + $"Core.VCamCount: {core.VirtualCameraCount} \n"
                   + $"LIVE: {liveCam.Name} : {liveCam.Priority} \n"
                   + $"Follow: {ToNameOrNull(cc.activeCamera?.Follow)} \n"
                   + $"LookAt: {ToNameOrNull(cc.activeCamera?.LookAt)} \n";
        }

        private string StateReadout() =>
            $"cc.active: {activeCam.Name}::{activeCam.Priority} \n" +
            $"State: {cc.previousState} => {cc.state} \n" +
            $"Mode: {cc.previousMode} => {cc.Mode} \n" +
            $"Time As: {Time.time - cc.timeLastStateChange} \n";

        /// <summary>
        /// Falls back to ??? when the active camera has no VCamDampedCollidingOffset.
        /// </summary>
        private string currentOffset => cc.activeCamera.TryGetComponent<VCamDampedCollidingOffset>(out var offset)
            ? offset.CurrentOffset.ToString(CultureInfo.CurrentCulture)
            : "???";

        private string ExtraZoomReadout() =>
            $"extraCameraLength: {CameraController.totalCameraDistanceOffset} \n" +
            $"{currentOffset} // {VCamDampedCollidingOffset.CameraDistanceOffset} \n";

        private string BlendData() =>
            $"Last Blend: {LatestBlendOverride} \n" +
            "Consumed: " + $"{ToStr(cc.blendOverride == null)} \n";

        private string FocusCamReadout() =>
            $"[target] pitch: {CameraController.Transforms.FocusPitchTarget} | yaw: {CameraController.Transforms.FocusYawTarget} \n" +
            $"[actual] pitch: {CameraController.Transforms.FocusPitch} | yaw: {CameraController.Transforms.FocusYaw} \n";

        private string RelevantFlags() => $"\n throwCamEnabled: {ToStr(CameraController.throwCamEnabled)} \n"
                                          + $"shouldUpdateDepthOfField: {ToStr(cc.shouldUpdateDepthOfField)} \n"
                                          + $"CutsceneContent.hasActivePlayerPuppet: {ToStr(CutsceneContent.hasActivePlayerPuppet)} \n"
                                          + "Player.singlePlayer.\n"
                                          + $"climb : {ToStr(p.climbing)} | grapl : {ToStr(p.grappling)} | focus : {ToStr(p.focusing)} \n"
                                          + $"cntrl : {ToStr(!p.blockControls)} | juump : {ToStr(p.currentlyJumping)} | bouns : {ToStr(p.lastJumpWasBounce)} \n"
                                          + $"rb.isKinematic: {ToStr(global::Player.singlePlayer.rb.isKinematic)}";

        #endregion

        /// <summary>
        /// On first use, creates the handle copy and tints each child renderer through a property
        /// block that keeps the material color but uses the given alpha; every call then shows and
        /// places it. Color and opacity are set only at creation. A zero opacity returns before
        /// anything is created or shown.
        /// </summary>
        private void DrawHandles(string name, ref GameObject handles, float opacity, in Vector3 position, in Quaternion orientation)
        {
            if (Mathf.Approximately(0f, opacity))
                return;

            if (handles == null)
            {
                handles = Instantiate(transformHandles, _handlesHolder.transform);
                handles.name = name;

                var children = handles.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer child in children)
                {
                    Color color = child.material.color;
                    MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();

                    color.a = opacity;
                    propertyBlock.SetColor(handleMatcolor, color);
                    child.SetPropertyBlock(propertyBlock);
                }
            }

            handles.SetActive(true);
            handles.transform.SetPositionAndRotation(position, orientation);
        }

        /// <summary>
        /// Creates the arrow on first use with the material's _Color. Every call then places it at
        /// worldPosition, turns its forward axis along vector and sets its local z scale to the
        /// vector's length, so a vector of length 3 gives a z scale of 3.
        /// </summary>
        private void DrawArrow(string name, ref GameObject arrow, Material colorMat, in Vector3 worldPosition, in Vector3 vector)
        {
            if (arrow == null)
            {
                arrow = Instantiate(unitArrow, _handlesHolder.transform);
                arrow.name = name;

                var color = colorMat.GetColor(handleMatcolor);
                var propertyBlock = new MaterialPropertyBlock();
                propertyBlock.SetColor(handleMatcolor, color);

                var children = arrow.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer child in children)
                    child.SetPropertyBlock(propertyBlock);
            }

            arrow.SetActive(true);
            arrow.transform.position = worldPosition;
            arrow.transform.rotation = Quaternion.LookRotation(vector);
            arrow.transform.localScale = new Vector3(1, 1, vector.magnitude);
        }

        private void BlendColors(GameObject visual, Material from, Material to, float amount)
        {
            var colorA = from.GetColor(handleMatcolor);
            var colorB = to.GetColor(handleMatcolor);

            var blended = Color.Lerp(colorA, colorB, amount);

            var propertyBlock = new MaterialPropertyBlock();
            propertyBlock.SetColor(handleMatcolor, blended);

            var children = visual.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer child in children)
                child.SetPropertyBlock(propertyBlock);
        }
    }
}
