using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SelsarenTK2DText : tk2dTextMesh
{
	/// <summary>
	/// Fit text inside specified width. If this is <= 0 then no width fitting functionality done.
	/// </summary>
	public float fitToWidth;
	/// <summary>
	/// Fit text inside specified height. If this is <= 0 then no height fitting functionality done.
	/// </summary>
	public float fitToHeight;
	bool initDone;

	Vector3 originalScale;

    [HideInInspector]
	public System.Action onScaleCallback;

    protected override void OnEnable()
	{
		if (!initDone)
		{
			SelsarenInit();
		}
	}

	void SelsarenInit()
	{
		initDone = true;

		// The scale at first enable becomes the baseline that fitting never exceeds. Scale changes
		// made before that moment are kept as the baseline.
		originalScale = this.scale;

		if (fitToWidth != 0 || fitToHeight != 0)
		{
			ApplyNewFitLimits();
		}
	}

	/// <summary>
	/// Normally changing fitting properties doesn't result scale updates. To be called after changing fit properties to update scaleto new limits.
	/// </summary>
	public void ApplyNewFitLimits()
	{
		if (!initDone)
		{
			SelsarenInit();
		}

		// Exactly one of fitToWidth and fitToHeight may be positive. Both positive, or neither,
		// removes the handler and leaves the current scale as it is.
		if (fitToWidth > 0 && fitToHeight > 0)
		{
			Debug.LogError("SelsarenTK2DText::ApplyFitLimits - both fitToWidth and fitToHeight are positive. Fitting functionality disabled.");
			RemoveTextChangedHandler(TextChangedHandler);
			return;
		}

		if (fitToWidth <= 0 && fitToHeight <= 0)
		{
			RemoveTextChangedHandler(TextChangedHandler);
			return;
		}

		AddTextChangedHandler(TextChangedHandler); // doesn't get called for first time when not rendering

		// The handler is called directly because it does not fire for the initial text while not
		// rendering.
		TextChangedHandler(); // force update 
	}

	void TextChangedHandler()
	{
		if (!initDone)
		{
			SelsarenInit();
		}

		if (!gameObject.activeInHierarchy) // need to be rendering to properly caluclate the bounds
		{
			return;
		}

		// Measuring at originalScale gives the unshrunk size. shownScale is kept so that a return
		// to the original scale can be reported.
		Vector3 shownScale = scale;
		scale = originalScale;

		Bounds textMeshBounds = GetEstimatedMeshBoundsForString(text);
		float width = textMeshBounds.extents.x * 2 * transform.lossyScale.x; // lossy scale is "global scale" of the sprite. does not give good results if transform is skewed.
		float height = textMeshBounds.extents.y * 2 * transform.lossyScale.y;
		// Targets are converted to world units the same way as the measured size, so both sides of
		// the ratio match.
		float targetWidth = fitToWidth * transform.lossyScale.x;
		float targetHeight = fitToHeight * transform.lossyScale.y;

		if (fitToWidth > 0)
		{
			Scale(width, targetWidth, 0);
		}
		if (fitToHeight > 0)
		{
			Scale(height, targetHeight, 0);
		}
		// Scale reports a shrink; a return to the original scale is reported here.
		if (scale == originalScale && shownScale != originalScale && onScaleCallback != null)
		{
			onScaleCallback();
		}
	}

    IEnumerator EnsureRightScale()
	{
		yield return true;

		// Renderer bounds are already in world space, so no lossyScale factor is applied. The
		// frame wait lets the bounds update first.
		float width = renderer.bounds.extents.x * 2;
		float height = renderer.bounds.extents.y * 2;
		float targetWidth = fitToWidth * transform.lossyScale.x;
		float targetHeight = fitToHeight * transform.lossyScale.y;

		if (fitToWidth > 0)
		{
			Scale(width, targetWidth, 0.02f);
		}
		if (fitToHeight > 0)
		{
			Scale(height, targetHeight, 0.02f);
		}
	}

	private void Scale(float measuredDimension, float targetDimension, float allowError)
	{
		// This ratio is applied to the current scale: measured 200 against a target of 150 at
		// scale 1 gives 0.75. Empty text measures 0, which gives infinity and restores
		// originalScale.
		Vector3 tryWithScale = targetDimension / measuredDimension * scale;

		if (tryWithScale.x > originalScale.x)
		{
			if (scale != originalScale)
			{
				scale = originalScale;

				if (onScaleCallback != null)
				{
					onScaleCallback();
				}
			}
		}
		else if (Mathf.Abs(scale.x - tryWithScale.x) > allowError * tryWithScale.x)
		{
			scale = tryWithScale;

			if (onScaleCallback != null)
			{
				onScaleCallback();
			}
		}
	}
}
