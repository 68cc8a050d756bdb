/*
 * Shows one line of dialogue, reveals it character by character, then waits until it is
 * progressed. PlayDialogue(string) stores the text and starts a coroutine. That coroutine waits
 * out any loading screen, reveals characters through the shownCharacters setter, pauses after
 * punctuation, holds for waitTime, and then loops until the player, automatic progression or
 * Progress() sets progressed. Characters are hidden and shown by recoloring them through a shared
 * DOTween TMP animator, which the text effect components also write to. Advance, Finish and Cancel
 * then hide or destroy the box, with an animated two-step version when useDoubleBoxSystem is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using PelbeLia;
using NaughtyAttributes;
using Rewired;

public class DialogueBox : MonoBehaviour
{
	[SerializeField]
	public TextMeshProUGUI bodyText;
	[SerializeField]
	public TextMeshProUGUI headerText;
	[SerializeField]
	public TextMeshProUGUI headerText2;
	[HideInInspector]
	public RectTransform rectTransform;
	[ReadOnly]
	public bool playing;
	public float defaultCharsPerSecond = 40f;
	/// <summary>
	/// Marks after which the typewriter pauses for periodDelay, unless another such mark or a
	/// closing quote follows.
	/// </summary>
	private List<string> fullStopCharacters = new List<string>()
	{
		".",
		"!",
		")",
		"?",
	};
	/// <summary>
	/// Closing quotes; one directly after a full stop takes the pause instead, so in !" the pause
	/// falls on the quote.
	/// </summary>
	private List<string> fullStopAfterCharacters = new List<string>()
	{
		"\"", "'",
	};
	public GameObject progressArrow;
	private string currentDialogueText;
	public Animator anim;
	public bool progressedByPlayer;
	public bool progressAutomatically;
	public bool destroyOnFinish;
	[HideInInspector]
	public float waitTime;
	public bool useDoubleBoxSystem;
	public bool includeSpeakerInSubtitle;
	public GameObject hideIfEmpty;

	private DOTweenTMPAnimator _dta;
	/// <summary>
	/// Rebuilt from bodyText whenever it is missing or its text info is gone.
	/// </summary>
	public DOTweenTMPAnimator DTanimator
	{
		get { if (_dta == null || _dta.textInfo == null) { _dta = new DOTweenTMPAnimator(bodyText); } return _dta; }
	}

	public float commaDelay;
	public float periodDelay;

	public bool typewriter;

	void Awake()
	{
		rectTransform = transform as RectTransform;

		currentRevealedTextAmt = 0f;
		// Remembered so revealed characters can be restored to it after being cleared to
		// transparent.
		defaultTextColor = bodyText.color;

		if (progressArrow)
			progressArrow.SetActive(false);
	}

	public void PlayDialogue(string s)
	{
		// The object must be active first, because Unity cannot start a coroutine on an inactive
		// GameObject.
		gameObject.SetActive(true);

		currentDialogueText = s;

		bodyText.text = s;

		playing = true;
		StartCoroutine(PlayDialogue());
	}

	Color defaultTextColor;

	public Sprite noSpeakerSprite;
	string textBloop;
	public void SetTextBloop(string s)
	{
		if(!string.IsNullOrEmpty(s))
		{
			textBloop = s;
		}
		else
		{
			textBloop = DialogueData.data.defaultTextBloop;
		}
	}
	private float currentRevealedTextAmt;
	private bool progressed;
	private int _chars;
	public int shownCharacters
	{
		get
		{
			return _chars;
		}
		// Growing recolors characters 0 to value-1; shrinking clears from the old count down.
		// Example: going from 5 to 2 clears characters 4, 3 and 2, leaving 0 and 1 visible.
		// Setting 0 also clears the whole text color.
		private set
		{
			if (value == 0)
			{
				bodyText.color = Color.clear;
			}
			if (value > _chars && value > 0)
				for (int i = 0; i < value; i++)
				{
					try
					{
						DTanimator.SetCharColor(i, defaultTextColor);
					}
					catch (Exception e)
					{
						// A failed character is logged and the loop goes on with the rest.
						Teltavex.LogError("Tried to set " + value + " characters active on string '" + currentDialogueText + "'. Failed on character " + i + "\n" + e);
					}

				}
			else if (value < _chars && value >= 0)
				for (int i = _chars; i > value; i--)
					DTanimator.SetCharColor(i - 1, Color.clear);

			_chars = value;
        }
	}
	[ReadOnly]
	public bool animatingIn;
	public bool playingTypeWriter;
	private float lastPlayedBloop;

	private bool AdvanceButtonPressed()
    {
		return ReInput.players.GetPlayer(0).GetButtonDown("UIConfirm") || ReInput.players.GetPlayer(0).GetButtonDown("Interact");
	}

	private IEnumerator PlayDialogue()
    {
		progressed = false;

		currentRevealedTextAmt = 0f;
		// Starts fully hidden.
		shownCharacters = 0;

		float waitingTime = 0f;

		if (hideIfEmpty != null)
			hideIfEmpty.SetActive(!string.IsNullOrEmpty(currentDialogueText));

		yield return null;

		// While a load is in progress the reveal is held, then delayed a further second.
		if (GUIManager.instance.IsLoading()) {
			while (GUIManager.instance.IsLoading())
				yield return null;

			yield return new WaitForSeconds(1f);
		}

		DialogueManager.instance.TryEnableTalkAnimation(DialogueManager.instance.currentSpeakerCharacter, true);

		// No speaker, or an empty name, switches the box to the speakerless sprite.
		if (DialogueManager.instance.currentSpeaker == null || DialogueManager.instance.currentSpeaker.GetName().Equals(""))
		{
			if (boxBG)
				boxBG.sprite = noSpeakerSprite;
		}

		// Without typewriter or a current speaker, the whole line appears at once.
		if (typewriter && DialogueManager.instance.currentSpeaker != null)
		{
			bool waiting = false;
			while (currentRevealedTextAmt < currentDialogueText.Length)
			{
				// Characters to reveal this frame, e.g. 40 per second at 60 fps and speed 1 gives
				// about 0.67.
				float advanceRate = defaultCharsPerSecond * Time.deltaTime * DialogueManager.instance.currentTextSpeed;

				// Each pass reveals at most one character. With a rate of 2.5, two passes each add
				// 1 while the rate drops to 1.5 and then 0.5, so two characters show this frame.
				do
				{
					playingTypeWriter = true;

					if (AdvanceButtonPressed())
					{
						// Pressing advance mid-line jumps to the full text and cancels any pause,
						// unless auto-advance is on.
						if (!DialogueManager.instance.autoAdvance)
						{
							currentRevealedTextAmt = currentDialogueText.Length;
							waitingTime = 0;
						}
					}

					if (waitingTime > 0)
					{
						waiting = true;
						waitingTime = Mathf.Max(waitingTime - Time.deltaTime, 0);
						yield return null;
					}
					else
					{
						// The first step after a pause adds one whole character, whatever the
						// rate.
						if (waiting)
							currentRevealedTextAmt += 0 + 1;
						else
							currentRevealedTextAmt += Mathf.Min(advanceRate, 1f);

						waiting = false;

						shownCharacters = Mathf.Min(Mathf.FloorToInt(currentRevealedTextAmt), currentDialogueText.Length);

						// Bloops are skipped on voiced lines and limited to one per
						// defaultBloopDelay of unscaled time.
						if (!DialogueManager.instance.currentLineHasVO && lastPlayedBloop < Time.unscaledTime - DialogueData.data.defaultBloopDelay)
						{
							lastPlayedBloop = Time.unscaledTime;
							AudioManager.PlayOneShot(textBloop);
						}

						// index is the last revealed character; the final character never passes
						// the check below, so it never triggers a pause.
						int index = Mathf.Clamp(shownCharacters - 1, 0, currentDialogueText.Length - 1);
						if (index < currentDialogueText.Length - 1)
						{
							string s = currentDialogueText[index].ToString();
							string nextChar = index < currentDialogueText.Length - 1 ? currentDialogueText[(index + 1)].ToString() : "";
							string lastChar = index > 0 ? currentDialogueText[(index - 1)].ToString() : "";

							// Example: in "Wait... no" only the last dot pauses, because each
							// earlier dot is followed by another.
							if (fullStopCharacters.Contains(s) && !fullStopCharacters.Contains(nextChar) && !fullStopAfterCharacters.Contains(nextChar))
								waitingTime = periodDelay;
							else if (fullStopAfterCharacters.Contains(s) && fullStopCharacters.Contains(lastChar))
								waitingTime = periodDelay;

							if (s == ",")
								waitingTime = commaDelay;
						}

						// The rate is not reduced when a pause was just set, so with a rate above
						// 1 the inner loop keeps yielding through the pause.
						if(waitingTime <= 0)
							advanceRate--;
					}
				} while (advanceRate > 1);

				yield return null;
			}
		}
		else
		{
			shownCharacters = currentDialogueText.Length;
		}

		playingTypeWriter = false;


		if (progressArrow)
		{
			if (!progressAutomatically && !DialogueManager.instance.autoAdvance)
				progressArrow.SetActive(true);
		}

		// Holds for waitTime seconds of unscaled time before progression is accepted.
		yield return YieldForWait();

		if (DialogueManager.instance.autoAdvance)
		{
			progressed = true;
			if (progressArrow)
				progressArrow.SetActive(false);
		}

		// Ends when the player presses advance, progressAutomatically is set, or Progress() is
		// called.
		while (!progressed)
		{
			if (progressedByPlayer)
			{
				if (AdvanceButtonPressed())
					progressed = true;
			}
			else if (progressAutomatically)
			{
				progressed = true;
			}

			yield return null;
		}

		if (skipVOOnProgress)
			DialogueManager.instance.SkipVO();

		playing = false;
	}

	public bool skipVOOnProgress = true;

	/// <summary>
	/// Counts unscaled time, so it still runs out while the time scale is zero; in the editor,
	/// Escape skips it.
	/// </summary>
	private IEnumerator YieldForWait()
    {
		float t = 0f;
		if(waitTime > 0)
        {
			while (t < waitTime)
            {
				t += Time.unscaledDeltaTime;

				if (GameManager.DevKeyDown(KeyCode.Escape) && Application.isEditor)
					t = waitTime;

				yield return null;
            }
        }
    }

    [HideInInspector]
	public string characterName;

	public Image boxBG;
	public void SetSpeaker(DialogueCharacterData data)
	{
		if(data != null && !data.GetName().Equals(""))
		{
			characterName = LocalizedText.GetText(data.displayName, true);
			// An empty localized name falls back to the English text.
			if (string.IsNullOrEmpty(characterName))
			{
				characterName = LocalizedText.GetText(data.displayName, LocalizedText.Language.English);
			}

			if (boxBG)
			{
				boxBG.color = data.textBoxTint;
				// A pure white tint becomes Color.white * 0.75, which also lowers alpha to 0.75.
				if (data.textBoxTint == Color.white)
					boxBG.color = Color.white * 0.75f;
            }
		}
		else
		{
			characterName = "";

			if (boxBG)
            {
				// Speakerless lines use 0.6 white, alpha included.
				boxBG.color = Color.white * 0.6f;
			}
		}
		
		headerText.text = characterName;
	}

	bool advanced;
	/// <summary>
	/// With the double box system, the first call plays Transition1 and dims the box to 90% over
	/// 0.5 s. Any later call plays Transition2 and destroys the box after 0.5 s. Otherwise the box
	/// is simply deactivated.
	/// </summary>
	public void Advance()
	{
		if (useDoubleBoxSystem)
		{
			if (advanced)
			{
				if(anim)
					anim.Play("Transition2");

				Destroy(gameObject, 0.5f);
			}
			else
			{
				if (anim)
				{
					anim.Play("Transition1");

					if (boxBG)
						boxBG.DOColor(boxBG.color * 0.9f, 0.5f);
				}
				if (progressArrow)
					progressArrow.SetActive(false);
			}

			advanced = true;
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void Finish()
	{
		if (progressArrow)
			progressArrow.SetActive(false);

		// Destroyed at once, destroyed after 0.5 s so the Abort animation can play, or deactivated
		// for reuse.
		if (destroyOnFinish)
		{
			Destroy(gameObject);
		}
		else
		{
			if (useDoubleBoxSystem)
			{
				progressed = false;

				playing = false;
				if(anim)
					anim.Play("Abort");

				Destroy(gameObject, 0.5f);
			}
			else
			{
				progressed = false;

				playing = false;
				gameObject.SetActive(false);
			}
		}
	}

	public void Cancel()
	{
		// Stops the reveal coroutine first so it cannot carry on after the box is finished.
		StopAllCoroutines();
		Finish();
	}

	public void Progress()
	{
		progressed = true;
	}
}
