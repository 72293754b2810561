/*
 * Keeps a score table sorted from highest to lowest score, optionally capped in length and limited
 * to a date window. Every insertion goes through the full Add overload, which finds the slot,
 * applies the date window and trims the tail. In RankingList mode a player's new score is rejected
 * when one of their entries already meets it, and their lower entries are removed after an insert;
 * HighScoresList mode lets a player appear many times. Changing the type, narrowing the date
 * window, or renaming a player in ranking mode rebuilds the list by replaying the old entries
 * through Add.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HighScoreList {
	public string listName;
	/// <summary>
	/// Kept in descending score order by Add, with ties placed after existing equal scores because
	/// Add stops only at a strictly lower score: with 50, 40, adding 40 finds no lower score and is
	/// appended at index 2.
	/// </summary>
	private List<HighScoreListEntry> entries = new List<HighScoreListEntry>();
	private HighScoreListType listType;
	/// <summary>
	/// Zero means no cap; Add and the MaxEntries setter drop entries past this count.
	/// </summary>
	private int maxEntries;
	/// <summary>
	/// Optional inclusive date bounds checked by Add against performDate; null leaves that side
	/// open.
	/// </summary>
	private DateTime? scoresKeepStart;
	private DateTime? scoresKeepEnd;
	
	public enum HighScoreListType {
		HighScoresList,
		RankingList
	}
	
	public HighScoreList() {
	}
	
	/// <summary>
	/// Replays the old entries in their current order through Add(entry), so the current type, date
	/// window and cap apply to them again. Because they arrive highest first, in ranking mode each
	/// later entry of a player already re-added hits that player's earlier entry in Add's scan and
	/// is rejected. Add builds new entry objects, so references taken earlier stop matching
	/// GetIndex and RemoveEntry.
	/// </summary>
	private void ReAddEntries() {
		if (entries.Count == 0)
			return;
		
		// Kinda ugly, but shows that both highscoreslist and rankinglist share most of the original implementation code.
		
		List<HighScoreListEntry> prevEntries = entries;
		// Add writes into the entries field, so it must point at a fresh list before the replay
		// loop.
		entries = new List<HighScoreListEntry>();
		foreach(HighScoreListEntry prevEntry in prevEntries)
			Add(prevEntry);
	}
	
	public HighScoreListType ListType {
		get {
			return listType;
		}
		// Rebuilds only when the type really changes.
		set {
			if (this.listType != value) {
				this.listType = value;
				ReAddEntries();
			}
		}
	}
	
	public int MaxEntries {
		get {
			return this.maxEntries;
		}
		// Lowering the cap trims the lowest scores from the end; raising it brings nothing back,
		// and zero removes the cap without trimming.
		set {
			if (value > 0 && entries.Count > value)
				entries.RemoveRange(value, entries.Count-value);
			this.maxEntries = value;
		}
	}
	
	public DateTime? ScoresKeepStart {
		get {
			return this.scoresKeepStart;
		}
		// Rebuilds only when the start is set from null or moved later, the only cases where kept
		// entries can fall outside; moving it earlier cannot restore entries already rejected.
		set {
			DateTime? oldvalue = this.scoresKeepStart;
			this.scoresKeepStart = value;
			if(this.scoresKeepStart != null && (oldvalue == null || oldvalue.Value < this.scoresKeepStart.Value))
				ReAddEntries();
		}
	}

	public DateTime? ScoresKeepEnd {
		get {
			return this.scoresKeepEnd;
		}
		// Rebuilds only when the end is set from null or moved earlier.
		set {
			DateTime? oldvalue = this.scoresKeepEnd;
			this.scoresKeepEnd = value;
			if(this.scoresKeepEnd != null && (oldvalue == null || oldvalue.Value > this.scoresKeepEnd.Value))
				ReAddEntries();
		}
	}
	
	public void Clear() {
		entries.Clear();
	}
	
	public int Count {
		get {
			return entries.Count;
		}
	}
	
	/// <summary>
	/// Uses String.CompareTo for equality, which is culture-sensitive; an empty list gives false.
	/// </summary>
	public bool HasOtherPlayersThan(string playerId) {
		foreach (HighScoreListEntry entry in entries) {
			if (entry.playerId.CompareTo(playerId) != 0)
				return true;
		}
		return false;
	}

	/// <summary>
	/// The list is sorted high to low, so the first match is the player's best score.
	/// </summary>
	public float? GetBestScore(string playerId) {
		foreach (HighScoreListEntry entry in entries) {
			if (entry.playerId.CompareTo(playerId) == 0)
				return entry.score;
		}
		return null;
	}

	/// <summary>
	/// Zero-based position of the player's first entry, so the top entry gives 0.
	/// </summary>
	public int? GetBestRank(string playerId) {
		int rank = 0;
		foreach (HighScoreListEntry entry in entries) {
			if (entry.playerId.CompareTo(playerId) == 0)
				return rank;
			rank++;
		}
		return null;
	}

	/// <summary>
	/// Keeps the player's entries in their existing order.
	/// </summary>
	public void DropOutEveryoneBut(string playerId) {
		List<HighScoreListEntry> newEntries = new List<HighScoreListEntry>();
		foreach (HighScoreListEntry entry in entries) {
			if (entry.playerId.CompareTo(playerId) == 0)
				newEntries.Add(entry);
		}
		entries = newEntries;
	}

	/// <summary>
	/// Compares references, so a copy from GetEntry never matches; objects returned by
	/// GetBestEntry, GetEntries or GetEntriesBetweenExclusive do, until a rebuild replaces them.
	/// </summary>
	public int? GetIndex (HighScoreListEntry entry) {
		for (int i = 0; i < entries.Count; i++) {
			if (entries [i] == entry)
				return i;
		}
		return null;
	}

	/// <summary>
	/// These index accessors return null when the index is out of range instead of throwing.
	/// </summary>
	public string GetName(int index) {
		if (index >= 0 && index < entries.Count)
			return entries [index].playerName;
		return null;
	}

	public string GetPlayerId(int index) {
		if (index >= 0 && index < entries.Count)
			return entries [index].playerId;
		return null;
	}
	
	public float? GetScore(int index) {
		if (index >= 0 && index < entries.Count)
			return entries[index].score;
		return null;
	}
	
	public DateTime? GetDate(int index) {
		if (index >= 0 && index < entries.Count)
			return entries[index].performedAt;
		return null;
	}
	
	/// <summary>
	/// Returns a new object, so changing its fields leaves the list alone, though its appData
	/// dictionary is the same instance.
	/// </summary>
	public HighScoreListEntry GetEntry (int index) {
		if (index < 0 || index >= entries.Count)
			return null;
		return new HighScoreListEntry(entries[index]);
	}

	/// <summary>
	/// Returns the stored object itself; changing its score bypasses Add and the sort order.
	/// </summary>
	public HighScoreListEntry GetBestEntry(string playerId) {
		foreach (HighScoreListEntry entry in entries) {
			if (entry.playerId.CompareTo(playerId) == 0)
				return entry;
		}
		return null;
	}
	
	public bool RemoveEntry(HighScoreListEntry entry) {
		return entries.Remove(entry);
	}
	
	/// <summary>
	/// Matches ids with string == and returns how many entries were removed.
	/// </summary>
	public int RemoveEntries(string playerId) {
		return entries.RemoveAll(x => x.playerId == playerId);
	}
	
	/// <summary>
	/// Both bounds are exclusive: with 10 and 20, scores 10 and 20 are left out and 15 is kept.
	/// </summary>
	public List<HighScoreListEntry> GetEntriesBetweenExclusive(float minScore, float maxScore, string excludePlayerId = null) {
		List<HighScoreListEntry> retVal = new List<HighScoreListEntry>();
		foreach(HighScoreListEntry entry in entries) {
			if (entry.score > minScore && entry.score < maxScore) {
				if (excludePlayerId == null || excludePlayerId.CompareTo(entry.playerId) != 0)
					retVal.Add(entry);
			}
		}
		return retVal;
	}
	
	/// <summary>
	/// Renames matching entries in place, also overwriting their "pn" appData key, and returns how
	/// many changed; any null argument is logged and changes nothing. In ranking mode the rebuild
	/// removes the lower entries when the new id already had entries.
	/// </summary>
	public int ChangePlayerIdentity(string oldPlayerId, string newPlayerId, string newName) {
		if (oldPlayerId == null) {
			Debug.LogError("HighScoreList::ChangePlayerIdentity - called with null oldPlayerId");
			return 0;
		}
		if (newPlayerId == null) {
			Debug.LogError("HighScoreList::ChangePlayerIdentity - called with null newPlayerId");
			return 0;
		}
		if (newName == null) {
			Debug.LogError("HighScoreList::ChangePlayerIdentity - called with null newName");
			return 0;
		}
					
		int count = 0;
		foreach (HighScoreListEntry entry in entries) {
			if (entry.playerId.CompareTo(oldPlayerId) == 0) {
				entry.playerId = newPlayerId;
				entry.playerName = newName;
				if (entry.appData != null)
					entry.appData["pn"] = newName;
				count++;
			}
		}
		
		if (count > 0 && listType == HighScoreListType.RankingList)
			ReAddEntries();

		return count;
	}
	
	/// <summary>
	/// Stamps the entry with local DateTime.Now, which the date window is checked against.
	/// </summary>
	public int? Add(string playerId, string playerName, float score, Dictionary<string, object> appData = null) {
		return Add (playerId, playerName, DateTime.Now, score, appData);
	}
	
	/// <summary>
	/// Copies the fields into a new entry; the passed object is not stored.
	/// </summary>
	public int? Add(HighScoreListEntry entry) {
		return Add(entry.playerId, entry.playerName, entry.performedAt, entry.score, entry.appData);
	}
	
	public List<HighScoreListEntry> GetEntries() {
		return new List<HighScoreListEntry>(entries);
	}
	
	/// <summary>
	/// Returns the insertion index, or null when rejected: a null id or name, a date outside the
	/// window, a ranking-mode player who already has an equal or better entry, or a full list with
	/// no lower score.
	/// </summary>
	public int? Add(string playerId, string playerName, DateTime performDate, float score, Dictionary<string, object> appData = null) {
		int? index = null;
		
		if (playerId == null) {
			Debug.LogError("HighScoreList::Add - tried to add null playerId with score "+score);
			return null;
		}
		if (playerName == null) {
			Debug.LogError("HighScoreList::Add - tried to add null playerName with score "+score);
			return null;
		}
		
		if (scoresKeepStart != null && performDate < scoresKeepStart)
			return null;
		if (scoresKeepEnd != null && performDate > scoresKeepEnd)
			return null;
		
		// Example in ranking mode with A 90, B 80: adding A 85 meets A 90 first and is rejected;
		// adding A 95 stops at index 0.
		for (int i = 0; i < entries.Count; i++) {
			HighScoreListEntry entry = entries[i];
			if (entry.score < score) {
				index = i;
				break;
			}
			if (entry.score >= score && entry.playerId.CompareTo(playerId) == 0 && listType == HighScoreListType.RankingList) {
				return null;
			}
		}

		// Example with a cap of 3 and scores 90, 80, 70: adding 60 finds no lower score and no
		// room, so it is rejected; adding 75 goes in at index 2 and 70 is trimmed below.
		if (index == null && (maxEntries == 0 || entries.Count < maxEntries)) {
			index = entries.Count;
		}

		if (index == null)
			return null;
		
		entries.Insert(index.Value, new HighScoreListEntry(playerId, playerName, score, performDate, appData));
		
		// Removes the player's entries below the new one.
		if (listType == HighScoreListType.RankingList) {
			for (int i = index.Value+1; i < entries.Count; i++) {
				if (entries[i].playerId.CompareTo(playerId) == 0) {
					entries.RemoveAt (i);
				}
			}
		}

		// The new index is below maxEntries, so trimming never removes the new entry.
		if (maxEntries > 0 && entries.Count > maxEntries)
			entries.RemoveRange(maxEntries, entries.Count-maxEntries);
		
		return index;
	}

	/// <summary>
	/// Walks from the top: reaching the player's own entry first gives true only if the score meets
	/// it, and reaching a lower score first gives true. Example with B 90, A 80 and A scoring 85: B
	/// is neither, then A 80 is beaten, so true. The date window is not checked.
	/// </summary>
	public bool IsPlayersBestScore(string playerId, float score) {
		foreach(HighScoreListEntry entry in entries) {
			if (entry.playerId.CompareTo(playerId) == 0) {
				if (entry.score > score) {
					return false;
				}
				else if (entry.score <= score) {
					return true;
				}
			}
			if (entry.score < score)
				return true;
		}
		if (maxEntries == 0 || entries.Count < maxEntries) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Gives the slot Add would choose from score alone, with ties going after equal scores, or
	/// null when the list is full and nothing is beaten.
	/// </summary>
	public int? GetWouldBeIndex(float score) {
		int? rank;
		for (rank = 0; rank < entries.Count; rank++) {
			if (entries[rank.Value].score < score) {
				return rank;
			}
		}
		if (maxEntries > 0 && entries.Count >= maxEntries) {
			return null;
		}
		return rank;
	}

	/// <summary>
	/// Returns the lowest entry strictly above the score: with 90, 80, 70, score 80 gives 90, 60
	/// gives 70, and 95 or an empty list gives null.
	/// </summary>
	public HighScoreListEntry GetNextBetter(float score) {
		HighScoreListEntry prevEntry = null;
		foreach(HighScoreListEntry entry in entries) {
			if (entry.score <= score)
				return prevEntry;
			prevEntry = entry;
		}
		return prevEntry;
	}

	/// <summary>
	/// Compares the floats for exact equality.
	/// </summary>
	public bool HasMatchingScore(string playerId, float score) {
		foreach(HighScoreListEntry entry in entries) {
			if (entry.playerId.CompareTo(playerId) == 0 && entry.score == score)
				return true;
		}
		return false;
	}
}

public class HighScoreListEntry {
	public string playerId;
	public string playerName;
	public float score;
	public DateTime performedAt;
	public Dictionary<string, object> appData;

	public HighScoreListEntry(string playerId, string playerName, float score, DateTime performedAt, Dictionary<string, object> appData = null) {
		this.playerId = playerId;
		this.playerName = playerName;
		this.score = score;
		this.performedAt = performedAt;
		this.appData = appData;
	}

	/// <summary>
	/// Shares the other entry's appData dictionary instead of copying it.
	/// </summary>
	public HighScoreListEntry(HighScoreListEntry other) {
		this.playerId = other.playerId;
		this.playerName = other.playerName;
		this.score = other.score;
		this.performedAt = other.performedAt;
		this.appData = other.appData;
	}

	/// <summary>
	/// The cast throws if the stored value is not a string.
	/// </summary>
	public string GetAppdataString (string key) {
		if (this.appData != null && this.appData.ContainsKey (key))
			return (string)this.appData [key];
	
		return null;
	}

	public object GetAppdataObject (string key) {
		if (this.appData != null && this.appData.ContainsKey (key))
			return this.appData [key];
		
		return null;
	}
}
