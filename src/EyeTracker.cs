/*
 * Sends an eye shader the direction to a look target, plus pupil dilation and jitter, through a
 * per-renderer property block. Nothing here runs each frame: other code must call UpdateEyes, and
 * only after OnEnable has created the block.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EyeTracker : MonoBehaviour
{
	private string eyeTrackString = "_PlayerEyeTracking";
	private string pupilDilationString = "_EyeDilation";
	private string pupilJitterString = "_PupilJitter";
	public NPC npc;
	public Transform eyeTarget;
	public Renderer eyeMeshRenderer;
	public int materialIndex;
	public float weight = 1;
	[Range(0.3f, 1)] public float pupilDilation = 1;
	[Range(0f, 1)] public float pupilJitter;
	MaterialPropertyBlock mpb;
	private float cachedDilation;
	private float cachedJitter;
	private bool dirty;

	private void OnEnable()
	{
		if (mpb == null)
			mpb = new MaterialPropertyBlock();
	}

	public void UpdateEyes()
	{
		// Without a target the component disables itself; a later call that has a target turns it
		// back on.
		if (!eyeTarget)
		{
			enabled = false;
			return;
		}

		enabled = true;

		// Target position in the parent's space, made relative to the eye's own local height.
		Vector3 eyeTargetDir = transform.parent.InverseTransformPoint(eyeTarget.position) - (Vector3.up * transform.localPosition.y);

		// With an NPC, weight blends from the NPC's resting head-look position (0) to the real
		// target (1).
		if (npc)
			mpb.SetVector(eyeTrackString, Vector3.Lerp(npc.initialHeadLookLocalPosition, eyeTargetDir, weight));

		else
			mpb.SetVector(eyeTrackString, eyeTargetDir);

		mpb.SetFloat(pupilDilationString, pupilDilation);
		mpb.SetFloat(pupilJitterString, pupilJitter);

		eyeMeshRenderer.SetPropertyBlock(mpb, materialIndex);
	}
}
