/*
 * Hides a particle system whenever a sphere around this object leaves the main camera's view, and
 * shows it again when the sphere comes back into view. OnEnable builds one CullingGroup on first
 * use and then re-enables it. The group reports visibility changes through OnStateChanged, which
 * passes them to Cull. Cull starts or stops the system and switches every child renderer on or
 * off. OnDisable and OnDestroy only pause or release the group. OnDisable also leaves the effect
 * playing and visible.
 */
using System;
using UnityEngine;

public class CustomParticleCulling : MonoBehaviour
{
	public float cullingRadius = 10f;

	public float cullingDistance = 50f;

	public bool useCullingDistance;

	public ParticleSystem target;

	public Vector3 offset;

	private CullingGroup m_CullingGroup;

	/// <summary>
	/// Every Renderer under target, gathered once on first enable and reused on later enables.
	/// </summary>
	private Renderer[] m_ParticleRenderers;

	private void OnEnable()
	{
		if (this.m_ParticleRenderers == null)
		{
			this.m_ParticleRenderers = this.target.GetComponentsInChildren<Renderer>();
		}
		if (this.m_CullingGroup == null)
		{
			this.m_CullingGroup = new CullingGroup();
			this.m_CullingGroup.targetCamera = CameraController.instance.cam;
			// The sphere centre is taken once, when the group is created, so later movement of
			// this object does not move it.
			this.m_CullingGroup.SetBoundingSpheres(new BoundingSphere[]
			{
				new BoundingSphere(base.transform.position + this.offset, this.cullingRadius)
			});
			this.m_CullingGroup.SetBoundingSphereCount(1);
			if (this.useCullingDistance)
			{
				this.m_CullingGroup.SetDistanceReferencePoint(CameraController.instance.cam.transform);
				this.m_CullingGroup.SetBoundingDistances(new float[]
				{
					this.cullingDistance
				});
			}
			CullingGroup cullingGroup = this.m_CullingGroup;
			cullingGroup.onStateChanged = (CullingGroup.StateChanged)Delegate.Combine(cullingGroup.onStateChanged, new CullingGroup.StateChanged(this.OnStateChanged));
			// Applies the current visibility at once rather than waiting for the first state
			// change.
			this.Cull(this.m_CullingGroup.IsVisible(0));
		}
		this.m_CullingGroup.enabled = true;
	}

	private void OnDisable()
	{
		if (this.m_CullingGroup != null)
		{
			this.m_CullingGroup.enabled = false;
		}
		// Restores playback and renderers so the effect is not left hidden while culling is
		// paused.
		this.target.Play(true);
		this.SetRenderers(true);
	}

	private void OnDestroy()
	{
		if (this.m_CullingGroup != null)
		{
			this.m_CullingGroup.Dispose();
		}
	}

	private void OnStateChanged(CullingGroupEvent sphere)
	{
		this.Cull(sphere.isVisible);
	}

	private void Cull(bool visible)
	{
		if (visible)
		{
			this.target.Play(true);
			this.SetRenderers(true);
			return;
		}
		this.target.Stop(true);
		this.SetRenderers(false);
	}

	private void SetRenderers(bool enable)
	{
		foreach (Renderer renderer in this.m_ParticleRenderers)
		{
			renderer.enabled = enable;
		}
	}

	private void OnDrawGizmos()
	{
		if (!base.enabled)
		{
			return;
		}
		Color color = Color.yellow;
		if (this.m_CullingGroup != null && !this.m_CullingGroup.IsVisible(0))
		{
			color = Color.gray;
		}
		Gizmos.color = color;
		Gizmos.DrawWireSphere(base.transform.position + this.offset, this.cullingRadius);
	}
}
