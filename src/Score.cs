/*
 * Shows the live throw distance or a status message in a tk2dTextMesh label, with a child
 * system-font TextMesh used for text the tk2d font cannot draw. Awake finds both labels and starts
 * a coroutine that polls each frame until GameManager and its player exist, then takes the player
 * and the throw line; Update does nothing until a player is set. Each frame it shows help text, or
 * the distance from the throw line to the javelin tip while the player is behind the line and the
 * javelin flies, or an overstep message that zeroes the score.
 */
using System;
using UnityEngine;
using System.Collections;


public class Score : Singleton<Score> {
	public float score;
    public GameObject throwLine;

	private PlayerControl playerControl;
    private float previousScore = 0;
	/// <summary>
	/// Set on the first overstep and never cleared in this class, so the analytics event fires once
	/// per instance.
	/// </summary>
	private bool overStepped;
	private bool showingRage;
	private bool showingZen;
	private bool showingScore;
	
	
	private tk2dTextMesh scoreGuiText;
	private TextMesh scoreSysfont;
	
	
	public void ClearText() {
		SetText(string.Empty);
	}
	
	
	public void SetRage() {
		SetText(STools.GetTextValue("Game_Rage!!!"));
		showingRage = true;
	}
	
	public void SetZen() {
		SetText(STools.GetTextValue("Game_Zen"));
		showingZen = true;
	}
	
	public bool ShowingRage() {
		return showingRage;
	}
	
	
	public bool ShowingZen() {
		return showingZen;
	}
	
	public void SetText(string text) {
		// Exactly one of the two labels gets the text and the other is emptied, so they never show
		// text together.
		if (scoreGuiText.HasUnsupportedCharacters(text)) {
			scoreSysfont.text = text;
			scoreGuiText.text = string.Empty;
		} else {
			scoreGuiText.text = text;
			scoreSysfont.text = string.Empty;
		}
		// Every SetText clears both flags, which is why SetRage and SetZen set theirs after
		// calling it.
		showingRage = false;
		showingZen = false;
	}
	
	
	public string GetText() {
		return scoreGuiText.text;
	}
	
    private void Awake() {
		scoreGuiText = gameObject.GetComponent<tk2dTextMesh>();
		scoreSysfont = transform.Find("ScoreSysfont").GetComponent<TextMesh>();
		scoreSysfont.text = string.Empty;
		StartCoroutine(InitSelf());
	}
	
	public void SetPlayer(PlayerControl player) {
		playerControl = player;
	}
	
	
	public void SetRedColor() {
		scoreGuiText.color = Color.yellow;
		scoreGuiText.color2 = Color.red;
	}
	
	
	IEnumerator InitSelf() {
		while (GameObject.Find("GameManager") == null || Singleton<GameManager>.Instance.player == null) { yield return true; }
		Singleton<GameManager>.Instance.SetSysfontShader(scoreSysfont); 
		playerControl = Singleton<GameManager>.Instance.player;
        throwLine = Singleton<GameManager>.Instance.throwLine;
	}
	
	public void UpdateScore() {
		// Same condition Update checks before calling, so a direct call outside a flight changes
		// nothing.
		if(playerControl.transform.position.x <= throwLine.transform.position.x && playerControl.GetJavelin().IsFlying())
        {
            // Distance is measured along x from the line to the tip: tip at 12.5 and line at 2.0
            // give 10.5, shown as "10.50 m"; a tip behind the line shows 0.
            float throwLen = (playerControl.GetJavelin().tip.transform.position.x - throwLine.transform.position.x);
            if(throwLen < 0)
                throwLen = 0;
		    // Writes the tk2d label directly rather than through SetText, so the system-font label
		    // and the flags are only cleared once, on the first score shown.
		    scoreGuiText.text = String.Format("{0:0.00}", throwLen) + " m";

            score = throwLen;
			
            if (!showingScore) {
                showingScore = true;
				showingRage = false;
				showingZen = false;
				scoreSysfont.text = string.Empty;
			}			
		}
	}
	
	void Update() {
		if (playerControl == null) { return; }
        previousScore = score;
		
		if (Singleton<GameManager>.Instance.IsHelpOn()) {
			SetText("Throw Help");
		}
		else if (playerControl.transform.position.x <= throwLine.transform.position.x && playerControl.GetJavelin().IsFlying() ) {
			UpdateScore();
		}
		else if (playerControl.transform.position.x > throwLine.transform.position.x) {
			SetText(STools.GetTextValue("Game_Stepped over!"));
			score = 0;
			if (!overStepped) {
				GA.API.Design.NewEvent("Throw:OverStepped", playerControl.GetCurrentRunSpeed());
			}
			overStepped = true;
		}
	}
}
