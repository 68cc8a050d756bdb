/*
 * Keeps one shared list of camera shakes for the whole scene. The first CameraShaker found on a
 * Camera creates the shared state in Awake and becomes its owner, and any later instance only logs
 * a warning. RegisterShake starts each shake from the camera's current pose, adds it to the shared
 * list and asks the CameraController to attach a shaker to the active virtual camera.
 * ComputeDisplacement advances the shakes in a given list, removes the finished ones and returns
 * their summed offset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using PelbeLia;

namespace CameraShake
{
	/// <summary>Instantiates ICameraShake instances and updates all active ICameraShakes that were registered through <code>CameraShaker.RegisterShake()</code>.</summary>
	[DisallowMultipleComponent]
	public class CameraShaker : MonoBehaviour
	{
		/// <summary>
		/// Reads the owner's multiplier, not this instance's, so the slider on any other
		/// CameraShaker has no effect here.
		/// </summary>
		public static float Strength => _shared.firstShaker.StrengthMultiplier;

		[Tooltip("Scales the strength of all shakes.")]
		[Range(0f, 1f)]
		[SerializeField]
		public float StrengthMultiplier = 1f;

		/// <summary>
		/// Static, so every instance and static member uses the one object created by the first
		/// successful Awake; it stays null until then.
		/// </summary>
		private static CameraShakerShared _shared;
		public static List<ICameraShake> ActiveShakes => _shared.activeShakes;

		public CameraShakePresets ShakePresets;
		private Vector3 _offsetPosition = Vector3.zero;
		private Quaternion _offsetRotation = Quaternion.identity;

		public static bool sharedDataIsInitialized => _shared != null && _shared.hasOwner;

		private void Awake()
		{
			// A later instance returns here before assigning ShakePresets, so this code never sets
			// presets on it.
			if (sharedDataIsInitialized)
			{
				Teltavex.LogWarning(LoggerType.Camera, "CameraShakerShared was already initialized... does that mean there are multiple CameraShakers in the Scene?", this);
				return;
			}

			if (!TryGetComponent(out Camera camera))
			{
				Teltavex.LogError(LoggerType.Camera, "Couldn't initialize because not attached to a Camera", this);
				return;
			}

			_shared = new CameraShakerShared(camera.transform, this);

			ShakePresets = new CameraShakePresets(this);
		}

		public void RegisterShake(ICameraShake shake)
		{
			if (!sharedDataIsInitialized)
			{
				Teltavex.LogError(LoggerType.Camera, "Attempted to register a shake before any CameraShaker initialized!");
				return;
			}
			
			
			// Each shake takes the camera pose at registration time as its starting reference.
			shake.Initialize(_shared.cameraTransform.position, _shared.cameraTransform.rotation);
			_shared.activeShakes.Add(shake);

			// The shake is already in the list at this point, so it is still updated even when no
			// CameraController exists.
			if (CameraController.instance == null)
			{
				Teltavex.LogError(LoggerType.Camera, "No CameraController found! Shake probably won't work.", this);
				return;
			}

			var camCinemachine = CameraController.instance.mainBrain.ActiveVirtualCamera;
			if (CameraController.instance.MayNeedShaker(camCinemachine))
			{
				CameraController.instance.EnsureVCamShakerAttached(camCinemachine);
			}
		}

		/// <summary>Updates all active shakes and returns their total displacement.</summary>
		internal static Displacement ComputeDisplacement(List<ICameraShake> activeShakes, Vector3 cameraPosition, Quaternion cameraRotation)
		{
			Displacement displacement = Displacement.Zero;
			// Walking backwards lets RemoveAt drop an entry without skipping the one that follows
			// it.
			for (int i = activeShakes.Count - 1; i >= 0; i--)
			{
				var shake = activeShakes[i];
				// A finished shake is removed before it is updated, so it adds nothing to this
				// frame's total.
				if (shake.IsFinished)
				{
					activeShakes.RemoveAt(i);
					continue;
				}

				// Unscaled time keeps shakes moving while Time.timeScale is 0.
				shake.Update(Time.unscaledDeltaTime, cameraPosition, cameraRotation);
				displacement += shake.CurrentDisplacement;
			}
			return displacement;
		}

		internal class CameraShakerShared
		{
			internal CameraShaker firstShaker { get; private set; }
			internal List<ICameraShake> activeShakes { get; private set; }

			private Transform _cameraTransform;

			internal Transform cameraTransform
			{
				get
				{
					// If the stored transform is null or destroyed, it is replaced with
					// Camera.main's transform.
					if (_cameraTransform == null)
					{
						Teltavex.LogError("CameraShakerShared has no transform set, attempting to set now with Camera.main");
						_cameraTransform = Camera.main.transform;
					}
					return _cameraTransform;
				}
				private set => _cameraTransform = value;
			}

			internal bool hasOwner => firstShaker != null;

			internal CameraShakerShared(Transform mainCameraTransform, CameraShaker owner)
			{
				activeShakes = new List<ICameraShake>();
				cameraTransform = mainCameraTransform;
				firstShaker = owner;
			}
		}
	}
}
