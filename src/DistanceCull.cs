/*
 * Switches a light, particle system, Animator or the whole GameObject on or off by its distance to
 * the player. On Awake each instance registers in LightController.CULLABLE_OBJECTS, and OnDestroy
 * removes it. The checks happen only when something calls DistanceCheck.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using NaughtyAttributes;

public class DistanceCull : MonoBehaviour
{
	public enum DistanceCullMode
	{
		Light,
		Particle,
		GameObject,
		Animator
	}

	public DistanceCullMode cullMode;

	public float cullDistance = 30f;

	[ShowIf("ShowIfLight")]
	public Light pointLight;

	[ShowIf("ShowIfParticle")]
	public float emitRatioOnSwitch = 1f;

	[ShowIf("ShowIfParticle")]
	public ParticleSystem particleToCull;

	[ShowIf("ShowIfAnimator")]
	public Animator animatorToCull;

	public Item item;

	public Transform overrideDistancePoint;

	private Color defaultColor;

	private Tweener tween;

	private bool ShowIfLight() => cullMode == DistanceCullMode.Light;
	private bool ShowIfParticle() => cullMode == DistanceCullMode.Particle;
	private bool ShowIfGO() => cullMode == DistanceCullMode.GameObject;
	private bool ShowIfAnimator() => cullMode == DistanceCullMode.Animator;

	/// <summary>
	/// In Light mode the component destroys itself if no light is assigned, because DistanceCheck
	/// would use the light.
	/// </summary>
	private void Awake()
	{
		LightController.CULLABLE_OBJECTS.Add(this);
		if (cullMode == DistanceCullMode.Light)
		{
			if (pointLight)
			{
				// The original colour is the target of the fade-in.
				defaultColor = pointLight.color;
			}
			else
			{
				Destroy(this);
			}
		}
	}

	private void OnDestroy()
	{
		if (LightController.CULLABLE_OBJECTS.Contains(this))
		{
			LightController.CULLABLE_OBJECTS.Remove(this);
		}
	}

	public void DistanceCheck()
	{
		// The comparison is strict: with cullDistance 30, a distance of 29.9 is on and exactly 30
		// is off.
		bool shouldBeOn = Vector3.Distance(overrideDistancePoint != null ? overrideDistancePoint.position : transform.position, Player.singlePlayer.cachedSelfTransform.position) < cullDistance;

		switch (cullMode)
		{
			case DistanceCullMode.Light:
				// True when no colour tween exists or when the last one has ended.
				bool motInTween = tween == null || !tween.active || !tween.IsPlaying();
				if (!gameObject.activeSelf && shouldBeOn && motInTween)
				{
					// The light comes on from black and fades to its stored colour over one
					// second.
					gameObject.SetActive(true);
					pointLight.color = Color.black;
					tween = pointLight.DOColor(defaultColor, 1f);
				}
				else if (gameObject.activeSelf && !shouldBeOn)
				{
					// The fade to black does not start while another tween is playing. When the
					// fade ends, the object is deactivated.
					if (tween == null || !tween.IsPlaying())
						tween = pointLight.DOColor(Color.black, 1f)
										  .OnComplete(() => gameObject.SetActive(false));
				}
				break;
			case DistanceCullMode.Particle:
				if (!particleToCull.isPlaying && shouldBeOn)
					particleToCull.Play();
				else if (particleToCull.isPlaying && !shouldBeOn)
					particleToCull.Stop();
				break;
			case DistanceCullMode.Animator:
				if (!animatorToCull.enabled && shouldBeOn)
					animatorToCull.enabled = true;
				else if (animatorToCull.enabled && !shouldBeOn)
					animatorToCull.enabled = false;
				break;
			// The GameObject mode lands here.
			default:
				gameObject.SetActive(shouldBeOn);
				// item
				if (shouldBeOn && item && !item.hasParticle)
				{
					item.SpawnParticles();
				}
				break;
		}
	}

	private void SetInactive() => gameObject.SetActive(false);

	private void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireSphere(overrideDistancePoint != null ? overrideDistancePoint.position : transform.position, cullDistance);
	}
}
