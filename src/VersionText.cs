/*
 * Shows the build settings name and the app version as "name: vversion" when the build's demo mode
 * matches demoOnly, and hides its object otherwise.
 */
using UnityEngine;
using TMPro;

public class VersionText : MonoBehaviour
{
	public TextMeshProUGUI versionNumber;
	public bool demoOnly;

	void Start()
	{
		if (versionNumber && DebugSettings.settings.debugBuildSettings.demoModeActive == demoOnly)
		{
			versionNumber.text = DebugSettings.settings.debugBuildSettings.name + ": v" + Application.version;
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
