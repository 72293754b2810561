/*
 * Tints the pointer from white toward red as its direction turns away from the 45-degree up-right
 * diagonal.
 */
using UnityEngine;

public class DirectionPointerColorController : MonoBehaviour {

    SpriteRenderer renderer;

    // Use this for initialization
    void Start () {
        renderer = this.gameObject.GetComponent<SpriteRenderer>();
	}
	
	// Update is called once per frame
	void Update () {

        Vector2 vecHigh = new Vector2(1, 1);
        Vector2 vecCurrent = this.transform.TransformDirection(new Vector2(1, 0));

        float angle = Vector2.Angle(vecHigh, vecCurrent);

        // E.g. 30° gives (45 - 20) / 45 ≈ 0.56; up to 13.3° stays white, full red from 43.3°.
        float redBlend = Mathf.Max(0, (1.5f * angle - 20) / 45);

        this.renderer.color = Color.Lerp(Color.white, Color.red, redBlend);

	}
}
