/*
 * Shrinks each listed tk2dTextMesh until its rendered width, or its height, fits a limit, but
 * never lets it grow past the scale recorded when the component was first enabled. OnEnable falls
 * back to the object's own text mesh, records the original scales and rejects having both limits
 * set. It then either measures once and disables itself, or leaves Update to poll for changed text
 * or limits. Changed indices are marked in dirtyTexts and handed to a coroutine that reads
 * renderer bounds a frame later and, one more frame later, records the text as known and clears
 * its mark.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[ExecuteInEditMode]
public class ScaleTextsToFit : MonoBehaviour {
	public float maxWidth;
	public float maxHeight;
	public tk2dTextMesh[] texts;
	public bool contiuousScaling = true;

	/// <summary>
	/// Filled only while null, so re-enabling the component does not store an already shrunk scale
	/// as the upper cap.
	/// </summary>
	private Vector3[] textOriginalScales;
	private string[] knownTexts;
	private float appliedMaxWidth;
	private float appliedMaxHeight;

	/// <summary>
	/// Indices queued for or being measured; HandleChanges skips them so a text already in a
	/// coroutine is not queued again.
	/// </summary>
	private List<int> dirtyTexts = new List<int>();


	void OnEnable() {
		if (texts == null || texts.Length == 0) {
			tk2dTextMesh text = gameObject.GetComponent<tk2dTextMesh>();
			if (text != null) {
				texts = new tk2dTextMesh[1] { text };
			}
		}
		if (textOriginalScales == null) {
			StoreOriginalScales();
		}
		
		if (maxWidth != 0 && maxHeight != 0) {
			Debug.LogError("ScaleTextsToFit::OnEnable - scaling by width and height simultaneously is not supported. MaxWidth " + maxWidth + " and MaxHeight " + maxHeight + " defined for " + gameObject.name + " in " + transform.root.gameObject.name);
			enabled = false;
			return;
		}
		
		dirtyTexts.Clear();
		// A fresh array of nulls differs from any active text's string, so every active text is
		// measured on the first poll after enabling.
		knownTexts = null;
		if (texts != null && texts.Length > 0) {
			knownTexts = new string[texts.Length];
		} else {
			enabled = false;
		}

		
		// One-shot mode measures once and then stops Update, so later text changes are not
		// followed. With no texts there is nothing to measure.
		if (!contiuousScaling && texts != null) {
			RemeasureAndAdjust();
			enabled = false;
		}
	}
	
	
	void StoreOriginalScales() {
		if (texts == null || texts.Length == 0) { return; }
		
		textOriginalScales = new Vector3[texts.Length];
		for (int i=0; i<texts.Length; i++) {
			textOriginalScales[i] = texts[i].scale;
		}
	}
	
	
	void Update () {
		HandleChanges();
	}
	
	
	public void RemeasureAndAdjust() {
		StopAllCoroutines();
		dirtyTexts.Clear();
		for (int i=0; i<texts.Length; i++) {
			dirtyTexts.Add(i);
		}
		
		if (gameObject.activeInHierarchy) {
			StartCoroutine(MeasureAndAdjust(new List<int>(dirtyTexts)));
		} else {
			Debug.LogError("ScaleTextsToFit::RemeasureAndAdjust - can't start a coroutine to remeasure and adjust because our gameobject is inactive");
		}
		
		appliedMaxWidth = maxWidth;
		appliedMaxHeight = maxHeight;
	}
	
	
	public void HandleChanges() {
		List<int> newDirtyTexts = null;
		// A changed limit invalidates every earlier result, so running coroutines are stopped and
		// all indices are measured again against the new values.
		if (appliedMaxWidth != maxWidth || appliedMaxHeight != maxHeight) {
			StopAllCoroutines();
			dirtyTexts.Clear();
			for (int i=0; i<texts.Length; i++) {
				dirtyTexts.Add(i);
			}
			StartCoroutine(MeasureAndAdjust(new List<int>(dirtyTexts)));
			appliedMaxWidth = maxWidth;
			appliedMaxHeight = maxHeight;
			return;
		}
		
		
		for (int i=0; i<texts.Length; i++) {
			if (dirtyTexts.Contains(i)) {
				continue;
			}
			tk2dTextMesh text = texts[i];
			
			if (!text.gameObject.activeInHierarchy) {
				// Storing empty here makes the text count as changed once it is active again with
				// non-empty text, so it is re-measured.
				knownTexts[i] = string.Empty;
				continue;
			}
			
			if (text.text != knownTexts[i]) {
				dirtyTexts.Add(i);
				if (newDirtyTexts == null) { newDirtyTexts = new List<int>(); }
				newDirtyTexts.Add(i);
			}
		}
		
		// One coroutine measures every text that changed in this pass.
		if (newDirtyTexts != null) {
			StartCoroutine(MeasureAndAdjust(newDirtyTexts));
		}
	}
	
	
	IEnumerator MeasureAndAdjust(List<int> newDirtyTexts) {
		// Bounds are read a frame after the change is seen, not in the frame the text changed.
		yield return true;
	
		foreach (int idx in newDirtyTexts) {
			tk2dTextMesh text = texts[idx];
			if (!text.gameObject.activeInHierarchy) { continue; }
			float width = (text.renderer.bounds.extents.x * 2);
			float height = (text.renderer.bounds.extents.y * 2);
			
			if (maxWidth > 0) {
				// Scales in proportion to the overflow: with maxWidth 4, a measured width of 5 and
				// scale 1, the scale becomes 0.8; a width of 2 gives 2.0, which the next line
				// caps.
				text.scale = maxWidth / width * text.scale;
				// Only the x component is compared, and the whole original scale vector is
				// restored when it is exceeded.
				if (text.scale.x > textOriginalScales[idx].x) { text.scale = textOriginalScales[idx]; }
			}
			else if (maxHeight > 0) {
				text.scale = maxHeight / height * text.scale;
				if (text.scale.x > textOriginalScales[idx].x) { text.scale = textOriginalScales[idx]; }
			}
		}
		
		// The text is recorded as known and unmarked a frame after scaling, and the poll keeps
		// skipping it until then.
		yield return true;
		
		foreach (int idx in newDirtyTexts) {
			tk2dTextMesh text = texts[idx];
			knownTexts[idx] = text.text;
			dirtyTexts.Remove(idx);	
		}
		yield break;
	}
}
