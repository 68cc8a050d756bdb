/*
 * Maps a breakable's material to the audio event played when it breaks. PlaySound fires that event
 * once at a given point.
 */
using UnityEngine;

public class BreakableObjectSounds : MonoBehaviour
{
	public enum Material
	{
		Glass,
		SandSmall,
		SandBig,
		Wood,
		Seashell,
		Styrofoam,
		Metal,
		Duchess,
		Bone
	}

	public Material material;

	public string destroySound
	{
		get
		{
			switch (material)
			{
			case Material.Glass:
				return "Environment/breakable_bottle";
			case Material.SandSmall:
				return "Environment/breakable_sand_small";
			case Material.SandBig:
				return "Environment/breakable_sand_large";
			case Material.Wood:
				return "Environment/breakable_wood";
			case Material.Seashell:
				return "Environment/breakable_shell";
			case Material.Styrofoam:
				return "Environment/breakable_styrofoam";
			case Material.Metal:
				return "Environment/breakable_metal";
			case Material.Duchess:
				return "Duchess/Duchess_Pillar";
			case Material.Bone:
				return "Enemy/Inkerton/Ink_BreakableBone";
			default:
				// Any value outside the listed materials gives an empty event path.
				return "";
			}
		}
	}

	public void PlaySound(Vector3 position)
	{
		AudioManager.PlayOneShot(destroySound, position);
	}
}
