/*
 * Drives an on-screen coach that reacts to the previous javelin throw with a pose and a short
 * localized message. A single instance survives scene loads. After each load it waits for the
 * GameManager and CoachMessage objects, then DecideAction picks a pose and text from the
 * competition state, the throw count and the previous throw record. Update shows the message
 * object while the player is in the Starting phase and fades it out once the phase moves on, with
 * isFadingOut keeping only one fade running. DecideAction writes the text, while Update and
 * FadeoutMessage decide whether it is visible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoachController : Singleton<CoachController>
{
	/// <summary>
	/// Three poses of which SetActiveVisualization keeps at most one active; all three must be
	/// assigned because it disables each of them unconditionally.
	/// </summary>
	public GameObject neutralVisualization;
	public GameObject instructVisualization;
	public GameObject happyVisualization;

	public PlayerControl player;
	public GameObject throwLine;

	public AudioClip[] happySounds;
	public AudioClip[] neutralSounds;
	public AudioClip[] unhappySounds;

	public tk2dTextMesh ourMessage;
	public ScaleTextsToFit textRescaler;

    /// <summary>
    /// Time.time at the latest scene load; Update waits until 0.7 s past it before showing the
    /// message.
    /// </summary>
    private float levelStartTime;
    /// <summary>
    /// True from the moment Update starts FadeoutMessage until that coroutine has hidden the
    /// message and restored its colours.
    /// </summary>
    private bool isFadingOut;

	private enum Feeling {
		Happy,
		Neutral,
		Unhappy
	}

	private void Start ()
    {
		// Only the registered singleton instance survives; a duplicate created by a later scene
		// destroys its own object and stops here.
		if (Instance != this)
        {
			Destroy(gameObject);
			return;
		}

		// Kept across scenes, so Unity's OnLevelWasLoaded message fires for every later load; the
		// first scene is handled by the direct call below.
		DontDestroyOnLoad(gameObject);

		OnLevelWasLoaded();
	}

	private void OnLevelWasLoaded()
    {
		// Re-fetches the scene objects, which are new after each load, and resets the timestamp
		// that gates showing the message in Update.
		StartCoroutine(InitializeSelf());
        levelStartTime = Time.time;
	}

	private IEnumerator InitializeSelf ()
    {
		// Polls once per frame until the GameManager object exists in the new scene.
		while (GameObject.Find("GameManager") == null)
        {
			yield return true;
		}

		GameManager gm = GameManager.Instance;
		player = gm.player;
		throwLine = gm.throwLine;

		// Same frame-by-frame wait for the text object, which may appear later than GameManager.
		while (GameObject.Find("CoachMessage") == null)
        {
			yield return true;
		}
		ourMessage = GameObject.Find("CoachMessage").GetComponent<tk2dTextMesh>();
		textRescaler = GameObject.Find("CoachMessage").GetComponent<ScaleTextsToFit>();

		// Decide which visualization to show
		// Then decide what to say
		StartCoroutine(DecideAction());
	}

	/// <summary>
	/// Picks exactly one case, in priority order: a competitor's throw while a competition
	/// continues, a competition won or lost, the welcome and first-throw lines, and finally a
	/// rating of the previous throw plus at most one technique tip. Every case except the last
	/// writes its text through Say and returns.
	/// </summary>
	private IEnumerator DecideAction()
    {
		GameManager gm = GameManager.Instance;

		yield return new WaitForSeconds(0.3f);

		// After the 0.3 s wait, a hidden message object means this level gets no coach reaction at
		// all.
		if(!ourMessage.gameObject.activeInHierarchy) yield break;

		if (gm.LastThrowWasCompetitors())
        {
			// Only while a competition continues or has just begun; a competitor's throw that
			// ended it falls through to the Won/Lost lines below.
			if(gm.LastTurnCompetitionModeTransition == GameManager.CompetitionModeTransition.None || gm.LastTurnCompetitionModeTransition == GameManager.CompetitionModeTransition.Started)
            {
				SetActiveVisualization(neutralVisualization);

				if(gm.currentCompetitionMode == GameManager.CompetitionMode.VSOne)
                {
					// Index 0 of CurrentCompetitionTop is the leader; when the player holds it
					// nothing is said, so the text keeps whatever it had.
					bool playerLeads = gm.CurrentCompetitionTop.GetPlayerId(0) == gm.PlayerId;

					if(gm.CurrentCompetitionTop.Count > 1)
                    {
						if(playerLeads)
                        {
						}
						else
                        {
							Say(STools.RandomSelect(new string[] {"Coach_A tough position!", "Coach_We need speed and accuracy!", "Coach_Give everything you have got!", "Coach_Just do your best!"}));
						}
					}
					else
                    {
						// With a single entry in the list, that entry's score is compared against
						// gm.CSM to pick an encouraging or a cautious line.
						if(gm.CurrentCompetitionTop.GetScore(0).Value < gm.CSM)
                        {
							Say(STools.RandomSelect(new string[] {"Coach_You can beat that!", "Coach_Should be doable for you!"}));
						}
						else
                        {
							Say(STools.RandomSelect(new string[] {"Coach_A tough throw. Let's concentrate!", "Coach_We'll need to fight for this one!"}));
						}
					}
				}

				yield break;
			}
		}

		// The last competition mode is of use here

		if(gm.LastTurnCompetitionModeTransition == GameManager.CompetitionModeTransition.Won)
        {
			Say(STools.RandomSelect(new string[] {"Coach_Great performance!", "Coach_Wohoo we did it!!", "Coach_Way to go champ!!"}));
			SetActiveVisualization(happyVisualization);

			// The won pose holds for 2 s before returning to neutral, while the text stays.
			yield return new WaitForSeconds(2.0f);
			SetActiveVisualization(neutralVisualization);
			yield break;
		}
		else if(gm.LastTurnCompetitionModeTransition == GameManager.CompetitionModeTransition.Lost)
        {
			Say(STools.RandomSelect(new string[] {"Coach_Too bad. Lets win the next one!", "Coach_Uh. Sometimes it goes like that.", "Coach_A silent moment now and then hard practice!"}));
			SetActiveVisualization(instructVisualization);

			yield return new WaitForSeconds(2.0f);
			SetActiveVisualization(neutralVisualization);
			yield break;
		}

        // Welcome messages
        if (GameManager.Instance.gameStartCount == 0 && GameManager.Instance.GetThrowNumber() == 0)
        {
            // A gameStartCount of 0 marks the first game: throw 0 gets a welcome and throw 1 a tip
            // chosen by its distance, e.g. 30 m gives the ok help tip and 60 m the happy
            // first-throw line.
            Say("Coach_Welcome!");
            SetActiveVisualization(neutralVisualization);
            yield break;
        }
        else if (GameManager.Instance.gameStartCount == 0 && GameManager.Instance.GetThrowNumber() == 1)
        {
            ThrowRecord prevThrow = GameManager.Instance.GetPreviousThrowRecord();

            if (prevThrow.throwResultDistance < 10)
            {
                Say("Coach_HelpTipPoor");
                SetActiveVisualization(neutralVisualization);
                yield break;
            }
            else if (prevThrow.throwResultDistance < 50)
            {
                Say("Coach_HelpTipOk");
                SetActiveVisualization(neutralVisualization);
                yield break;
            }
            else
            {
                Say("Coach_Nice first throw!");
                SetActiveVisualization(happyVisualization);

                yield return new WaitForSeconds(2.0f);
                SetActiveVisualization(neutralVisualization);

                yield break;
            }
        }
        else if (GameManager.Instance.GetThrowNumber() == 0)
		{
            // In later games only the very first throw gets a greeting; every other throw is rated
            // below.
            Say("Coach_Welcome_Let's throw some javelin!");
			SetActiveVisualization(neutralVisualization);
			yield break;
		}

		// Otherwise use the last throw as an indicator
		ThrowRecord lastNonErrorThrow = GameManager.Instance.GetPreviousThrowRecord();
		// Built in two parts: an optional rating line ending in a newline, then at most one
		// technique tip.
		string message = string.Empty;
		Feeling feeling;

		// Bands are checked from the top, so the first threshold exceeded wins: 125 m lands in the
		// above-120 band, 75 m is neutral with 'Decent throw.', and 60 m is neutral with no rating
		// line.
		if(lastNonErrorThrow.throwResultDistance > 130.0f)
        {
			message += STools.RandomSelectTranslated(new string[] {"Coach_EPIC THROW!!!!!"});
			message += "\n";
			SetActiveVisualization(happyVisualization);
			feeling = Feeling.Happy;
		}
		else if(lastNonErrorThrow.throwResultDistance > 120.0f)
        {
			message += STools.RandomSelectTranslated(new string[] {"Coach_UNBELIEVABLE THROW!!!!", "Coach_MONUMENTAL THROW!!!!"});
			message += "\n";
			SetActiveVisualization(happyVisualization);
			feeling = Feeling.Happy;
		}
		else if(lastNonErrorThrow.throwResultDistance > 110.0f)
        {
			message += STools.RandomSelectTranslated(new string[] {"Coach_MAGICAL THROW!!!", "Coach_STUNNING THROW!!!"});
			message += "\n";
			SetActiveVisualization(happyVisualization);
			feeling = Feeling.Happy;
		}
		else if(lastNonErrorThrow.throwResultDistance > 100.0f)
        {
			message += STools.RandomSelectTranslated(new string[] {"Coach_TERRIFIC THROW!!!", "Coach_SUPERIOR THROW!!!", "Coach_AWESOME THROW!!!"});
			message += "\n";
			SetActiveVisualization(happyVisualization);
			feeling = Feeling.Happy;
		}
		else if(lastNonErrorThrow.throwResultDistance > 90.0f)
        {
			message += STools.RandomSelectTranslated(new string[] {"Coach_Great Throw!!", "Coach_Very Good Throw!!", "Coach_Beautiful Throw!!"});
			message += "\n";
			feeling = Feeling.Happy;
			SetActiveVisualization(happyVisualization);
		}
		else if(lastNonErrorThrow.throwResultDistance > 80.0f)
        {
			message += STools.RandomSelectTranslated(new string[] {"Coach_Good throw!"});
			message += "\n";
			SetActiveVisualization(happyVisualization);
			feeling = Feeling.Happy;
		}
		else if(lastNonErrorThrow.throwResultDistance > 50.0f)
        {
			if(lastNonErrorThrow.throwResultDistance > 70.0f)
            {
				message += STools.RandomSelectTranslated(new string[] {"Coach_Decent throw."});
				message += "\n";
			}

			SetActiveVisualization(neutralVisualization);
			feeling = Feeling.Neutral;
		}
		else
        {
			// using the instruct visu 
			SetActiveVisualization(instructVisualization);
			// At 50 m or less no rating line is added and the feeling is Unhappy.
			feeling = Feeling.Unhappy;
		}

		// Only the first matching tip is added, with timing before angle before running speed.
		// Late counts above 0.3 and early below -0.5, so 0.45 reads a bit too late, 0.7 way too
		// late, -0.7 a bit too early and -1.2 way too early.
		if(lastNonErrorThrow.aimError > 0.3f)
        {
			if(lastNonErrorThrow.aimError < 0.6f)
				message += STools.GetTextValue("Coach_You started to throw a bit too late.");
			else
				message += STools.GetTextValue("Coach_You started to throw way too late.");
		}
		else if(lastNonErrorThrow.aimError < -0.5f)
        {
			if(lastNonErrorThrow.aimError > -1.0f)
				message += STools.GetTextValue("Coach_You started to throw a bit too early.");
			else
				message += STools.GetTextValue("Coach_You started to throw way too early.");
		}
		else if(lastNonErrorThrow.javelinAngle < 20.0f)
        {
			message += STools.RandomSelectTranslated(new string[] {"Coach_Try to aim higher.", "Coach_Aim higher.", "Coach_Try aiming higher."});
		}
		else if(lastNonErrorThrow.javelinAngle > 65.0f)
        {
			message += STools.RandomSelectTranslated(new string[] {"Coach_Try to aim lower.", "Coach_Aim lower.", "Coach_Try aiming lower."});
		}
		else if(lastNonErrorThrow.throwResultDistance < 80.0f)
        {
			// Reached only with acceptable timing and an angle between 20 and 65, so a throw of 80
			// m or more with both in range gets no tip.
			message += STools.RandomSelectTranslated(new string[] {"Coach_Work on running faster.", "Coach_Try to run faster.", "Coach_Run as fast as you can."});
		}

		// While either of these windows is open the text is left unchanged, although the pose
		// chosen above is already showing.
		if( GameManager.Instance.superSkillInfoWindow != null && GameManager.Instance.superSkillInfoWindow.gameObject.activeInHierarchy) yield break;
		if( GameManager.Instance.countrySelectionWindow != null && GameManager.Instance.countrySelectionWindow.gameObject.activeInHierarchy) yield break;

		// Say is bypassed because the message is built from pieces already passed through STools;
		// only the prefix is looked up here.
		ourMessage.text = STools.GetTextValue("Coach_Coach") + ": " + message;

		AudioClip[] possibleClips;

		switch(feeling)
        {
		case Feeling.Happy:
			possibleClips = happySounds; break;
		case Feeling.Neutral:
			possibleClips = neutralSounds; break;
		default:
            possibleClips = unhappySounds; break;
		}

        if (!Singleton<GameManager>.Instance.IsGameMenuOn())
        {
        }

		// every coach message lasts 2 secs
		yield return new WaitForSeconds(2.0f);
		SetActiveVisualization(neutralVisualization);
	}

	/// <summary>
	/// Hides the message at once; Update can show it again in a later Starting phase, once more
	/// than 0.7 s have passed since the level loaded.
	/// </summary>
	public void DisableMessage()
    {
		ourMessage.text = string.Empty;
		ourMessage.gameObject.SetActive(false);
	}

	public void DisableVisualization()
    {
		// Passing null hides all three poses.
		SetActiveVisualization(null);
	}

	private void SetActiveVisualization(GameObject visualization)
    {
		neutralVisualization.SetActive(false);
		instructVisualization.SetActive(false);
		happyVisualization.SetActive(false);

		if(visualization != null)
        {
			visualization.SetActive(true);
		}
	}

	private void Say(string messageKey)
    {
		// messageKey is looked up through STools, so callers pass keys, not display text.
		ourMessage.text = STools.GetTextValue("Coach_Coach") + ": " + STools.GetTextValue(messageKey);
	}

    /// <summary>
    /// Runs every frame: showing depends on the player's phase, the 0.7 s level delay and the game
    /// menu, while hiding always goes through a single delayed fade.
    /// </summary>
    private void Update()
    {
        // Show message when throwline is up and the message isn't up
        // The current throw's player: the one taken at level start may be the previous throw's.
        if (GameManager.Instance.player.GetCurrentThrowPhase() == PlayerControl.ThrowPhase.Starting)
        {
            if (Time.time - this.levelStartTime > 0.7f && !ourMessage.gameObject.activeInHierarchy && !Singleton<GameManager>.Instance.IsGameMenuOn())
            {
                ourMessage.gameObject.SetActive(true);
            }
        }
        else
        {
            // One fade at a time: the message stays active while it fades out.
            if (ourMessage.gameObject.activeInHierarchy && !isFadingOut)
            {
                // Set before the coroutine starts, so the following frames, in which the message
                // is still active, do not start a second fade.
                isFadingOut = true;
                // Fade out
                float delay = 0.5f;
                // Longer delay for competition
                if (Singleton<GameManager>.Instance.IsCompetitorsTurn())
                {
                    delay = 1.5f;
                }
                StartCoroutine(FadeoutMessage(delay));
            }
        }
    }

    private IEnumerator FadeoutMessage(float delay)
    {
		// Waits for the given delay, fades both tk2d colours to zero alpha, then clears and hides
		// the message and restores its colours.
		yield return new WaitForSeconds(delay);

		// fade out the text

		Color og = ourMessage.color;
		Color og2 = ourMessage.color2;
		Color tg = new Color(og.r, og.g, og.b, 0);
		Color tg2 = new Color(og2.r, og2.g, og2.b, 0);
		float startTime = Time.time;

		// The Lerp factor reaches 1 at 0.3 s, and Color.Lerp clamps anything above that, so the
		// last 0.05 s hold the text fully transparent.
		while(Time.time - startTime < 0.35f)
        {
			ourMessage.color = Color.Lerp(og, tg, (Time.time - startTime) / 0.3f);
			ourMessage.color2 = Color.Lerp(og2, tg2, (Time.time - startTime) / 0.3f);

			yield return true;
		}

		// once text has faded to zero, clear the message and disable it's gameObject
		yield return true;
		ourMessage.text = string.Empty;
		ourMessage.gameObject.SetActive(false);
		// The colours come back for the next message.
		ourMessage.color = og;
		ourMessage.color2 = og2;
		// Cleared only after the object is inactive, so Update cannot start a new fade for this
		// message.
		isFadingOut = false;

		yield break;
	}
}
