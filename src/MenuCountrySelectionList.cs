/*
 * Fills a scrollable grid with one entry for each known country that has a flag sprite, in sorted
 * code order, and sizes the scroll area to fit.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuCountrySelectionList : MonoBehaviour
{
	public CountrySelectionEntry entryPrefab;

	public tk2dUIScrollableArea scrollableArea;

	public List<CountrySelectionEntry> entries = new List<CountrySelectionEntry>();

	public float scale = 1.5f;

	private void Start()
	{
		if (scrollableArea == null)
		{
			Debug.LogError("Scrollable area not set.");
		}
	}

	/// <summary>
	/// Rebuilds from scratch: old entries are destroyed before new ones are laid out.
	/// </summary>
	public void SetEntries()
	{
		foreach (CountrySelectionEntry entry in entries)
		{
			Destroy(entry.gameObject);
		}
		entries.Clear();
		// Sorting a clone leaves the order of CountryArrays.Abbreviations unchanged.
		string[] sortedCodes = (string[])CountryArrays.Abbreviations.Clone();
		System.Array.Sort(sortedCodes);
		float halfRowHeight = 1.25f * scale;
		float rowStartX = 2f;
		int entryCount = 0;
		float x = rowStartX;
		float y = -1f * halfRowHeight;
		float maxX = 25f;
		float columnSpacing = 2.5f * scale;
		float rowSpacing = 3f * scale;
		float contentLength = 0f;
		foreach (string countryCode in sortedCodes)
		{
			// Codes without a flag sprite are skipped and take no grid slot.
			if (Singleton<GameManager>.Instance.GetCountryFlagSprite(countryCode) != null)
			{
				CountrySelectionEntry countrySelectionEntry = Instantiate(entryPrefab) as CountrySelectionEntry;
				countrySelectionEntry.SetCountryCode(countryCode);
				countrySelectionEntry.gameObject.name = "CountryEntry-" + countryCode;
				countrySelectionEntry.transform.parent = transform;
				// The negative X scale mirrors each entry horizontally.
				countrySelectionEntry.transform.localScale = new Vector3(-scale, scale, scale);
				if (entryCount > 0)
				{
					x += columnSpacing;
				}
				// With scale 1.5, x steps 3.75: 2, 5.75, … 24.5. The next step, 28.25, exceeds 25
				// and wraps, so rows hold seven entries and the next row is 4.5 lower.
				if (x > maxX)
				{
					x = rowStartX;
					y -= rowSpacing;
					contentLength += rowSpacing;
				}
				countrySelectionEntry.transform.localPosition = new Vector3(x, y, 1f);
				entries.Add(countrySelectionEntry);
				entryCount++;
			}
		}
		if (scrollableArea != null)
		{
			// Only wrapped rows add to contentLength, and the list's own Y offset is added; the
			// view resets to the top.
			scrollableArea.ContentLength = contentLength + transform.localPosition.y;
			scrollableArea.Value = 0f;
		}
	}
}
