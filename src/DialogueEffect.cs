using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Base of the text effects. Every frame each character from startIndex up to, but not including,
/// endIndex is passed to UpdateCharacter. The effect belongs to one line: once the text changes
/// it removes itself.
/// </summary>
public abstract class DialogueEffect : MonoBehaviour
{
	public int startIndex;
	public int endIndex;
	public bool effectEnabled;
	public DOTweenTMPAnimator DTanimator;

	private TMP_Text text;
	private string effectText;

	public abstract void UpdateCharacter(int index);

	private void Start()
	{
		text = GetComponent<TMP_Text>();
		if (text)
		{
			effectText = text.text;
		}
	}

	private void Update()
	{
		if (text && text.text != effectText)
		{
			Destroy(this);
			return;
		}

		if (!effectEnabled || DTanimator == null)
		{
			return;
		}

		for (int i = startIndex; i < endIndex; i++)
		{
			UpdateCharacter(i);
		}
	}
}
