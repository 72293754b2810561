/*
 * Fades every child SpriteRenderer and tk2dTextMesh in from transparent to its original color when
 * enabled, and can fade them back out after a delay. Start records each original color, both
 * colors for text meshes, and sets alpha to zero. Update recomputes every color each frame from
 * the time since OnEnable.
 */
using UnityEngine;

public class HelpObjectAlphaFadeIn : MonoBehaviour {

	public float fadeInTime = 0.33f;
	public float fadeOutTime = 0.33f;
	/// <summary>
	/// Seconds after enabling at which the fade-out begins; 0 means the objects never fade out.
	/// </summary>
	public float fadeOutStartTime;
	
	/// <summary>
	/// Set in OnEnable, so enabling the object again restarts the fade from transparent.
	/// </summary>
	private float startTime;
	
	private SpriteRenderer[] renderers;
	private Color[] rendererOrigColors;
	
	private tk2dTextMesh[] tk2dTexts;
	private Color[] tk2dTextOrigColors;
	private Color[] tk2dTextOrigColors2;
	
	void Start () {
		renderers = GetComponentsInChildren<SpriteRenderer>();
		tk2dTexts = GetComponentsInChildren<tk2dTextMesh>();
		rendererOrigColors = new Color[renderers.Length];
		tk2dTextOrigColors = new Color[tk2dTexts.Length];
		tk2dTextOrigColors2 = new Color[tk2dTexts.Length];
		
		if (renderers != null) {
			for (int i = 0; i < renderers.Length; i++) {
				SpriteRenderer renderer = renderers[i];
				rendererOrigColors[i] = renderer.color;
				renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 0f);
			}
		}
		
		if (tk2dTexts != null) {
			for (int i = 0; i < tk2dTexts.Length; i++) {
				tk2dTextMesh tk2dText = tk2dTexts[i];
				tk2dTextOrigColors[i] = tk2dText.color;
				tk2dTextOrigColors2[i] = tk2dText.color2;
				tk2dText.color = new Color(tk2dText.color.r, tk2dText.color.g, tk2dText.color.b, 0f);
				tk2dText.color2 = new Color(tk2dText.color2.r, tk2dText.color2.g, tk2dText.color2.b, 0f);
			}
		}
	}
	
	void OnEnable () {
		startTime = Time.time;
	}
	
	void Update () {
		if (renderers != null) {
			for (int i = 0; i < renderers.Length; i++) {
				SpriteRenderer renderer = renderers[i];
				Color renderOrigColor = rendererOrigColors[i];
				// Color.Lerp clamps its factor to 0..1, so colors hold at their original value
				// once fadeInTime has passed. Example with fadeInTime 0.33: at 0.165 seconds alpha
				// is half the original.
				if (fadeOutStartTime == 0 || Time.time - startTime < fadeOutStartTime) {
					renderer.color = Color.Lerp(new Color(renderOrigColor.r, renderOrigColor.g, renderOrigColor.b, 0f), renderOrigColor, (Time.time - startTime) / fadeInTime);
				} else {
					// The fade-out starts from the color the fade-in had reached at
					// fadeOutStartTime, so an early fade-out does not jump to full color first.
					// Example: fadeOutStartTime 0.1 with fadeInTime 0.33 starts from about 30%
					// alpha.
					Color tempColor = Color.Lerp(new Color(renderOrigColor.r, renderOrigColor.g, renderOrigColor.b, 0f), renderOrigColor, (fadeOutStartTime) / fadeInTime);
					renderer.color = Color.Lerp(tempColor, new Color(renderOrigColor.r, renderOrigColor.g, renderOrigColor.b, 0f), (Time.time - startTime - fadeOutStartTime) / fadeOutTime);
				}
			}
		}
		
		if (tk2dTexts != null) {
			for (int i = 0; i < tk2dTexts.Length; i++) {
				tk2dTextMesh tk2dText = tk2dTexts[i];
				Color tk2dTextOrigColor = tk2dTextOrigColors[i];
				Color tk2dTextOrigColor2 = tk2dTextOrigColors2[i];
				
				// Same timing as for the sprites, applied to both color and color2 of each text
				// mesh.
				if (fadeOutStartTime == 0 || Time.time - startTime < fadeOutStartTime) {
					tk2dText.color = Color.Lerp(new Color(tk2dTextOrigColor.r, tk2dTextOrigColor.g, tk2dTextOrigColor.b, 0f), tk2dTextOrigColor, (Time.time - startTime) / fadeInTime);
					tk2dText.color2 = Color.Lerp(new Color(tk2dTextOrigColor2.r, tk2dTextOrigColor2.g, tk2dTextOrigColor2.b, 0f), tk2dTextOrigColor2, (Time.time - startTime) / fadeInTime);
				} else {
					Color tempColor = Color.Lerp(new Color(tk2dTextOrigColor.r, tk2dTextOrigColor.g, tk2dTextOrigColor.b, 0f), tk2dTextOrigColor, (fadeOutStartTime) / fadeInTime);
					Color tempColor2 = Color.Lerp(new Color(tk2dTextOrigColor2.r, tk2dTextOrigColor2.g, tk2dTextOrigColor2.b, 0f), tk2dTextOrigColor2, (fadeOutStartTime) / fadeInTime);
					
					tk2dText.color = Color.Lerp(tempColor, new Color(tk2dTextOrigColor.r, tk2dTextOrigColor.g, tk2dTextOrigColor.b, 0f), (Time.time - startTime - fadeOutStartTime) / fadeOutTime);
					tk2dText.color2 = Color.Lerp(tempColor2, new Color(tk2dTextOrigColor2.r, tk2dTextOrigColor2.g, tk2dTextOrigColor2.b, 0f), (Time.time - startTime - fadeOutStartTime) / fadeOutTime);
				}
			}
		}
	}
}
