/*
 * When enabled, waits frame by frame for GameManager.Instance.levelLoaded, then sets the text mesh
 * to the value looked up for translationKey, falling back to its own tk2dTextMesh component.
 */
using UnityEngine;
using System.Collections;

public class TranslateTK2DTextMesh : MonoBehaviour {

	public tk2dTextMesh textMesh;
	public string translationKey;

	void OnEnable () {
		StartCoroutine(TranslateRoutine());
	}
	
	IEnumerator TranslateRoutine() {
		while (!GameManager.Instance.levelLoaded) {
			yield return true;
		}

		if (textMesh == null) {
			textMesh = gameObject.GetComponent<tk2dTextMesh>();
		}

		if (textMesh != null && translationKey != null) {
			string text = STools.GetTextValue(translationKey);
			
			// A null lookup leaves the existing text in place.
			if (text != null) {
				textMesh.text = text;
			}
		}
	}
}
