/*
 * Draws the camera image through a material, and turns itself off when no material is assigned.
 */
using TeltavexUtilities.ProfilerMarkers;
using UnityEngine;

[ExecuteInEditMode]
public class PostProcessExample : MonoBehaviour
{
	public Material PostProcessMat;

	private void Awake()
	{
		if (PostProcessMat == null)
		{
			enabled = false;
			return;
		}
		PostProcessMat.mainTexture = PostProcessMat.mainTexture;
	}

	/// called when render to screen is finished
	private void OnRenderImage(RenderTexture src, RenderTexture dest)
	{
		// The profiler scope lasts until the method returns, so it covers the blit.
		using var _ = CameraProfiler.RenderWaterDroplets.Auto();
		Graphics.Blit(src, dest, PostProcessMat);
	}

}
