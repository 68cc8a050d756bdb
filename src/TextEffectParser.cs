/*
 * Strips bracket tags such as [j]...[/j] from dialogue text and attaches a matching effect
 * component for each tagged span. ApplyEffects runs one pass per tag type in a fixed order. Each
 * pass removes the first opening tag and the last closing tag of that type and records a
 * TextEffectTag holding the span's range in the stripped text. Every removal shifts the ranges
 * already recorded, so earlier spans stay aligned with the final string. The spans live in the
 * static currentTags list, which each call replaces, and are then applied to the object using the
 * box's shared text animator.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextEffectParser
{
	public static List<TextEffectTag> currentTags = new List<TextEffectTag>();

	public static string ApplyEffects(string sourceText, GameObject obj, DialogueBox box) 
	{
		// Replaced so spans from a previous line are not applied again.
		currentTags = new List<TextEffectTag>();
		// Only one span per tag type is handled per call.
		CreateEffectFromTag("[j]", "[/j]", sourceText, TextEffectType.Jitter, out sourceText);
		CreateEffectFromTag("[jj]", "[/jj]", sourceText, TextEffectType.MegaJitter, out sourceText);
		CreateEffectFromTag("[s]", "[/s]", sourceText, TextEffectType.Sine, out sourceText);
		CreateEffectFromTag("[gunk]", "[/gunk]", sourceText, TextEffectType.Gunk, out sourceText);
		CreateEffectFromTag("[u]", "[/u]", sourceText, TextEffectType.Umami, out sourceText);
		CreateEffectFromTag("[whorl]", "[/whorl]", sourceText, TextEffectType.Whorl, out sourceText);
		CreateEffectFromTag("[bleached]", "[/bleached]", sourceText, TextEffectType.Bleached, out sourceText);

		for (int i = 0; i < currentTags.Count; i++)
		{
			currentTags[i].Apply(obj, box);
		}


		return sourceText;
	}

	/// <summary>
	/// If the opening tag has no close tag, the opening tag is still removed from the returned
	/// text, but no span is recorded.
	/// </summary>
	private static bool CreateEffectFromTag(string openTag, string closeTag, string sourceText, TextEffectType type, out string newText)
	{
		int startIndex;
		if (ParseOpenTag(openTag, sourceText, out startIndex))
		{
			sourceText = sourceText.Remove(startIndex, openTag.Length);
			DeincrementExistingTags(startIndex, openTag.Length);

			int closeIndex;
			if (ParseCloseTag(closeTag, sourceText, out closeIndex))
			{
				sourceText = sourceText.Remove(closeIndex, closeTag.Length);
				DeincrementExistingTags(closeIndex, closeTag.Length);


				// Example: "[s]a[j]b[/j][/s]" first becomes "[s]ab[/s]" with jitter 4..5. The sine
				// pass then removes "[s]" at 0, which shifts jitter to 1..2 and leaves "ab" with
				// sine 0..2.
				TextEffectTag tag = new TextEffectTag(type, startIndex, closeIndex);

				currentTags.Add(tag);

				newText = sourceText;
				return true;
			}
		}

		newText = sourceText;
		return false;
	}

	private static bool ParseOpenTag(string tag, string sourceText, out int tagIndex)
    {
		tagIndex = -1;
		for (int i = 0; i < sourceText.Length; i++)
		{
			if (i + tag.Length >= sourceText.Length)
				return false;

			string testTag = sourceText.Substring(i, tag.Length);

			tagIndex = i;
			if (testTag.Equals(tag))
				return true;
		}

		return false;
	}
	/// <summary>
	/// Scans backwards, so it finds the last close tag in the text.
	/// </summary>
	private static bool ParseCloseTag(string tag, string sourceText, out int tagIndex)
    {
		tagIndex = -1;
		if (sourceText.Length < tag.Length)
			return false;

		for (int i = sourceText.Length - tag.Length; i >= 0 ; i--)
		{ 
			string testTag = sourceText.Substring(i, tag.Length);

			tagIndex = i;
			if (testTag.Equals(tag))
				return true;
		}

		return false;
	}

	/// <summary>
	/// Indices equal to the removal point stay put; only indices after it move back by count.
	/// </summary>
	private static void DeincrementExistingTags(int startIndex, int count)
    {
		for (int i = 0; i < currentTags.Count; i++)
        {
			if (currentTags[i].startIndex > startIndex)
			{
				currentTags[i].startIndex -= count;
			}
			if (currentTags[i].endIndex > startIndex)
			{
				currentTags[i].endIndex -= count;
			}
        }
    }
}

public class TextEffectTag
{
	public TextEffectType type;
	public int startIndex;
	public int endIndex;

	public TextEffectTag(TextEffectType type, int startIndex, int endIndex)
    {
		this.type = type;
		this.startIndex = startIndex;
		this.endIndex = endIndex;
    }

	/// <summary>
	/// Adds one effect component per call; an unrecognized type adds nothing.
	/// </summary>
	public void Apply(GameObject obj, DialogueBox box)
    {
		DialogueEffect effect = null;

		if (type == TextEffectType.Jitter)
			effect = obj.AddComponent<TextJitterEffect>();
		else if (type == TextEffectType.MegaJitter)
			effect = obj.AddComponent<TextMegaJitterEffect>();
		else if (type == TextEffectType.Sine)
			effect = obj.AddComponent<TextSineEffect>();
		else if (type == TextEffectType.Gunk)
			effect = obj.AddComponent<TextGunkEffect>();
		else if (type == TextEffectType.Umami)
			effect = obj.AddComponent<TextUmamiEffect>();
		else if (type == TextEffectType.Bleached)
			effect = obj.AddComponent<BleachedTextEffect>();
		else if (type == TextEffectType.Whorl)
			effect = obj.AddComponent<TextWhorlEffect>();

		if (effect != null)
		{
			effect.startIndex = startIndex;
			effect.endIndex = endIndex;
			effect.effectEnabled = true;
			effect.DTanimator = box.DTanimator;
		}
	}

	public override string ToString()
    {
		return type.ToString() + "\n" + startIndex.ToString() + "\n" + endIndex.ToString();
    }
}
