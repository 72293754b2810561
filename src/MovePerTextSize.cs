using UnityEngine;

/// <summary>
/// Moves the content that follows a text by as much as the text's rendered height changed from
/// its original scale, so the content stays right below the text after ScaleTextsToFit shrank it.
/// </summary>
public class MovePerTextSize : MonoBehaviour {
	public tk2dTextMesh text;
	public Transform[] content;

	Vector3 originalScale;
	float movedBy;

	void Awake() {
		originalScale = text.scale;
	}

	public void Move() {
		float height = text.renderer.bounds.extents.y * 2;
		float heightChange = height * originalScale.y / text.scale.y - height;
		foreach (Transform t in content) {
			t.localPosition += new Vector3(0, heightChange - movedBy, 0);
		}
		movedBy = heightChange;
	}
}
