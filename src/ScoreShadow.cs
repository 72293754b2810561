/*
 * Offsets the object 0.005 lower in y and 1 lower in z than guiCopy once at Awake, then copies
 * guiCopy's GUIText string into its own every frame.
 */
using UnityEngine;

public class ScoreShadow : MonoBehaviour {
	public GameObject guiCopy;

	void Awake() {
		transform.position = new Vector3(guiCopy.transform.position.x, guiCopy.transform.position.y - 0.005f, guiCopy.transform.position.z - 1.0f);
	}

	void Update() {
		guiText.text = guiCopy.guiText.text;
	}
}
