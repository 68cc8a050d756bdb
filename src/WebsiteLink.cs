/*
 * Opens a web page, using the alternate address for Simplified or Traditional Chinese when one is
 * set.
 */
using UnityEngine;

public class WebsiteLink : MonoBehaviour
{
	public string url;
	public string alternateChineseUrl;

	public void OpenURL()
	{
		if (!alternateChineseUrl.Equals("") && (LocalizedText.currentLanguage == LocalizedText.Language.SimplifiedChinese || LocalizedText.currentLanguage == LocalizedText.Language.TraditionalChinese))
		{
			Application.OpenURL(alternateChineseUrl);
		}

		else
		{
			Application.OpenURL(url);
		}
	}
}
