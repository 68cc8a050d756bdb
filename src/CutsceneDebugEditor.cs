/*
 * Runs in the editor as well as in play mode. Two inspector buttons put the scene into cutscene or
 * skip mode: objects in the first array are set active and objects in the second inactive, or the
 * other way round. Every frame the status field shows whether the scene currently matches the
 * setup that cutscene mode needs.
 */
using UnityEngine;
using NaughtyAttributes;

[ExecuteInEditMode]
public class CutsceneDebugEditor : MonoBehaviour
{
	[ReadOnly]
	public string status;

	private readonly string worksString = "CUTSCENE MODE WORKS";

	private readonly string doesntworkString = "CUTSCENE MODE DOESNT WORK"; 

	public GameObject[] enableForCutsceneToWork;

	public GameObject[] disableForCutsceneToWork;

	[Button("Set Mode: Play Cutscene", EButtonEnableMode.Always)]
	public void SetCutsceneMode()
	{
		this.Set(true);
	}

	[Button("Set Mode: Skip Cutscene", EButtonEnableMode.Always)]
	public void SetTestMode()
	{
		this.Set(false);
	}

	/// <summary>
	/// Entries left empty in either array are skipped rather than throwing.
	/// </summary>
	private void Set(bool cutsceneWorks)
	{
		for (int i = 0; i < this.enableForCutsceneToWork.Length; i++)
		{
			if (this.enableForCutsceneToWork[i])
			{
				this.enableForCutsceneToWork[i].SetActive(cutsceneWorks);
			}
		}
		for (int j = 0; j < this.disableForCutsceneToWork.Length; j++)
		{
			if (this.disableForCutsceneToWork[j])
			{
				this.disableForCutsceneToWork[j].SetActive(!cutsceneWorks);
			}
		}
	}

	/// <summary>
	/// Returns true only if every assigned entry of the enable list has activeSelf equal to
	/// cutsceneWorks and every assigned entry of the disable list has the opposite value.
	/// </summary>
	private bool CheckCutsceneSetup(bool cutsceneWorks)
	{
		for (int i = 0; i < this.enableForCutsceneToWork.Length; i++)
		{
			if (this.enableForCutsceneToWork[i] && this.enableForCutsceneToWork[i].activeSelf != cutsceneWorks)
			{
				return false;
			}
		}
		for (int j = 0; j < this.disableForCutsceneToWork.Length; j++)
		{
			if (this.disableForCutsceneToWork[j] && this.disableForCutsceneToWork[j].activeSelf == cutsceneWorks)
			{
				return false;
			}
		}
		return true;
	}

	private void Update()
	{
		this.status = (this.CheckCutsceneSetup(true) ? this.worksString : this.doesntworkString);
	}
}
