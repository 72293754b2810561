/*
 * Shows a high score list as rows of rank, name, flag and score, optionally marking rank changes
 * against an older list. Rows are built in a coroutine, so long lists spread across frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuHighScoreList : MonoBehaviour
{
	public MenuHighScoreListEntry entryPrefab;

	public tk2dUIScrollableArea scrollableArea;

	public float entryYSpacing = 0.5f;

	public List<MenuHighScoreListEntry> entries = new List<MenuHighScoreListEntry>();

	private void Start()
	{
		if (scrollableArea == null)
		{
			UnityEngine.Debug.LogError("Scrollable area not set.");
		}
	}

	public void SetEntries(HighScoreList list, HighScoreList olderList = null)
	{
		// A list still being built stops; the new one clears its rows.
		StopAllCoroutines();
		StartCoroutine(SetEntriesRoutine(list, olderList));
	}

	private IEnumerator SetEntriesRoutine(HighScoreList list, HighScoreList olderList)
	{
		// Old rows are destroyed and the scroll area reset before anything is added.
		foreach (MenuHighScoreListEntry entry in entries)
		{
			Object.Destroy(entry.gameObject);
		}
		entries.Clear();
		if (scrollableArea != null)
		{
			scrollableArea.ContentLength = 0f;
			scrollableArea.Value = 0f;
		}
		// Two row heights of padding are counted before the first row.
		float contentLength = 2f * entryYSpacing;
		GameManager gm = Singleton<GameManager>.Instance;
		int i = 0;
		// Entries are read by zero-based index until GetEntry returns null.
		while (list.GetEntry(i) != null)
		{
			HighScoreListEntry listEntry = list.GetEntry(i);
			MenuHighScoreListEntry entry = Object.Instantiate(entryPrefab) as MenuHighScoreListEntry;
			bool isFriend = gm.IsFriend(listEntry.playerId);
			// In VSOne mode only the player's own row keeps the friend styling.
			if (gm.currentCompetitionMode == GameManager.CompetitionMode.VSOne && listEntry.playerId != gm.PlayerId)
			{
				isFriend = false;
			}
			entry.SetRanking(i + 1, isFriend);
			string playerName = listEntry.playerName;
			string playerId = listEntry.playerId;
			string countryCode = listEntry.GetAppdataString("cc");
			if (olderList != null)
			{
				// No best rank in the older list marks a new entry. A larger stored rank than this
				// index shows a move up, a smaller one a move down, and an equal one shows
				// nothing.
				int? bestRank = olderList.GetBestRank(playerId);
				if (!bestRank.HasValue)
				{
					entry.newEntryVisualization.gameObject.SetActive(true);
				}
				else if (bestRank.HasValue && bestRank.Value > i)
				{
					entry.upRankVisualization.gameObject.SetActive(true);
				}
				else if (bestRank.HasValue && bestRank.Value < i)
				{
					entry.downRankVisualization.gameObject.SetActive(true);
				}
			}
			string playerNameExtra = string.Empty;
			// The "Me" row has a leading "Me" replaced by the localized word and a localized
			// invisible suffix added.
			if (playerId == "Me")
			{
				if (playerName.StartsWith("Me"))
				{
					playerName = STools.GetTextValue("Result_Me") + playerName.Substring(2);
				}
				playerNameExtra = " " + STools.GetTextValue("Result_(Invisible)");
			}
			entry.SetName(playerName, playerNameExtra, isFriend);
			entry.SetCountry(countryCode);
			entry.SetScore($"{listEntry.score:0.00}", isFriend);
			entry.transform.parent = transform;
			// Each row sits one spacing lower: row i is at y = -i × entryYSpacing.
			entry.transform.localPosition = new Vector3(0.6f, -i * entryYSpacing, 0f);
			entries.Add(entry);
			contentLength += entryYSpacing;
			// Rows 0 to 30 are built in one go, then the scroll length is updated and there is a
			// 0.51 s pause. After that, one row is built per frame.
			if (i == 30)
			{
				if (scrollableArea != null)
				{
					scrollableArea.ContentLength = contentLength + transform.localPosition.y;
				}
				yield return new WaitForSeconds(0.51f);
			}
			if (i > 30)
			{
				yield return true;
			}
			i++;
		}
		if (scrollableArea != null)
		{
			// Keeps the same absolute scroll offset as the content grows; for example, value 0.5
			// at length 10 becomes 0.25 at length 20.
			float oldPosition = scrollableArea.Value;
			float oldLength = scrollableArea.ContentLength;
			scrollableArea.ContentLength = contentLength + transform.localPosition.y;
			scrollableArea.Value = oldPosition * oldLength / scrollableArea.ContentLength;
		}
	}
}
