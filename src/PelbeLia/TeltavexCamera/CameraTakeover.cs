/*
 * Immutable record pairing a Cinemachine virtual camera with the MonoBehaviour claiming it, plus a
 * tracking mode and transform-assignment flag, all fixed at construction.
 */
using Cinemachine;
using UnityEngine;
namespace PelbeLia.TeltavexCamera
{
	public readonly struct CameraTakeover
	{
		public readonly TrackingMode TrackingMode;
		public readonly MonoBehaviour Owner;
		public readonly CinemachineVirtualCameraBase Camera;
		public readonly bool ShouldAssignTransforms;

		public CameraTakeover(MonoBehaviour owner, CinemachineVirtualCameraBase camera, TrackingMode mode = TrackingMode.DoNothing, bool assignTransforms = false)
		{
			Owner                 = owner;
			Camera                = camera;
			TrackingMode          = mode;
			ShouldAssignTransforms        = assignTransforms;
		}

		/// <summary>
		/// Reads Camera.name, so Camera must be non-null; default(CameraTakeover) leaves it null.
		/// </summary>
		public override string ToString() => $"{Camera.name}(takeover)";
	}
}
