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
			UnityEngine.Debug.LogError("Scrollable area not set.");
		}
	}

	/// <summary>
	/// Rebuilds the grid from scratch, sorted by country code, skipping codes without a flag
	/// sprite. Clone keeps the shared array unsorted.
	/// </summary>
	public void SetEntries()
	{
		foreach (CountrySelectionEntry entry in entries)
		{
			Object.Destroy(entry.gameObject);
		}
		entries.Clear();
		string[] array = (string[])CountryArrays.Abbreviations.Clone();
		System.Array.Sort(array);
		float num = 1.25f * scale;
		float num2 = 2f;
		int num3 = 0;
		float num4 = num2;
		// Entries move right by 2.5 * scale and wrap to a new row once X passes 25; each wrap adds
		// one row height to the scroll length.
		float num5 = -1f * num;
		float num6 = 25f;
		float num7 = 2.5f * scale;
		float num8 = 3f * scale;
		float num9 = 0f;
		string[] array2 = array;
		foreach (string text in array2)
		{
			if (!(Singleton<GameManager>.Instance.GetCountryFlagSprite(text) == null))
			{
				CountrySelectionEntry countrySelectionEntry = Object.Instantiate(entryPrefab) as CountrySelectionEntry;
				countrySelectionEntry.SetCountryCode(text);
				countrySelectionEntry.gameObject.name = "CountryEntry-" + text;
				countrySelectionEntry.transform.parent = base.transform;
				// Negative X scale mirrors each entry horizontally.
				countrySelectionEntry.transform.localScale = new Vector3(0f - scale, scale, scale);
				if (num3 > 0)
				{
					num4 += num7;
				}
				if (num4 > num6)
				{
					num4 = num2;
					num5 -= num8;
					num9 += num8;
				}
				countrySelectionEntry.transform.localPosition = new Vector3(num4, num5, 1f);
				entries.Add(countrySelectionEntry);
				num3++;
			}
		}
		if (scrollableArea != null)
		{
			scrollableArea.ContentLength = num9 + base.transform.localPosition.y;
			scrollableArea.Value = 0f;
		}
	}
}
