/*
 * Decides on Awake, by a percent roll, whether this object stays active. While active, it keeps
 * itself on the ground below and turns toward the surface normal.
 */
using NaughtyAttributes;
using UnityEngine;

public class FishcarController : MonoBehaviour
{
	public static FishcarController instance;

	public bool debugMode;

	[Range(0f, 100f)]
	public int spawnChance;

	public float slerpySpeed = 0.4f;

	public float rayCastOffset = 2f;

	public LayerMask layerMask;

	public void Awake()
	{
		InitFishcar();
	}

	[Button]
	public void InitFishcar()
	{
		instance = this;
		RandomChanceForFishcar();
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void RandomChanceForFishcar()
	{
		int num = 0;
		// Integer Random.Range excludes its upper bound, so the roll is 0 to 99; debug mode fixes
		// it at 100.
		num = ((!debugMode) ? Random.Range(0, 100) : 100);
		bool choice = DropData.DoesRollPass(num, Mathf.RoundToInt(spawnChance));
		EnableFishcar(choice);
	}

	public void EnableFishcar(bool choice)
	{
		gameObject.SetActive(choice);
	}

	private void Start()
	{
	}

	private void Update()
	{
		Vector3 origin = new Vector3(0f, rayCastOffset, 0f);
		// Casts 5 units down from rayCastOffset above the position and needs a parent, whose
		// forward is the up hint; the slerp factor is speed times deltaTime, e.g. 0.4 at 60 fps is
		// about 0.0067 per frame.
		if (Physics.Raycast(new Ray(base.transform.position + origin, Vector3.down), out var hitInfo, 5f, layerMask))
		{
			base.transform.position = hitInfo.point;
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, Quaternion.LookRotation(hitInfo.normal, base.transform.parent.forward), slerpySpeed * Time.deltaTime);
		}
	}
}
