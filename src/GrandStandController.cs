/*
 * Grows or shrinks a crowd of spectator objects in a grandstand between rounds, and plays its
 * cheers and looping background noise. Start and each level load apply the pending
 * newSpectatorCount through UpdateSpectators and recompute the score the crowd expects. Update
 * needs SetPlayer to have supplied the player's javelin; it waits for a throw to fly and land,
 * then sets the next round's count by comparing the score with that expectation. The object
 * survives scene loads, so the spectator list and the two alternating background AudioSources
 * carry over from round to round.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GrandStandController : MonoBehaviour {
	
	public GameObject[] spectatorPrefabs;
	public int maxSpectators;
	public int minSpectators;
	public List<GameObject> spectators = new List<GameObject>();
	public Transform[] rowStarts;
	public Transform[] rowEnds;
	
	/// <summary>
	/// Spectators past this many animated ones are frozen at a random pose by
	/// DisableExcessAnimators.
	/// </summary>
	public int maxAnimatedSpectators = 350;
	public int bigCrowdSpectatorLimit = 500;
	/// <summary>
	/// Exclusive upper bound of the random gain after a good throw; a third of it, in integer
	/// division, bounds the loss after a poor throw.
	/// </summary>
	public int maxCrowdChangePerRound = 50;
	
	public AudioClip[] bigCrowdCheers;
	public AudioClip[] smallCrowdCheers;
	public AudioClip[] bigCrowdBackgrounds;
	public AudioClip[] smallCrowdBackgrounds;
	private BackgroundAudioType currentBackgroundAudioType;
	
	/// <summary>
	/// The one of bgAudio1 and bgAudio2 that is playing now; SwitchBackgroundAudio alternates
	/// between the two so one can fade out while the other fades in.
	/// </summary>
	public AudioSource activeBgAudio;
	public AudioSource bgAudio1;
	public AudioSource bgAudio2;
	
	private float currentHappinessLevel = 0f;
	
	private PlayerControl player;
	private JavelinController javelin;
	private bool flyStarted = false;
	private bool alreadyLanded = false;
	private float expectedScore;
	
	/// <summary>
	/// Target crowd size decided during a round; it takes effect only when UpdateSpectators next
	/// runs, at the next level load.
	/// </summary>
	private int newSpectatorCount;
	
	private enum BackgroundAudioType {
		None,
		BigCrowd,
		SmallCrowd
	}
	
	void Start () {
		DontDestroyOnLoad(gameObject);

		// Integer Random.Range excludes its upper bound, so the first crowd has minSpectators to
		// minSpectators+maxCrowdChangePerRound-1 members.
		newSpectatorCount = UnityEngine.Random.Range(minSpectators, minSpectators+maxCrowdChangePerRound);
		CalculateExpectedScore();
		
		currentHappinessLevel = 0.1f;
		
		UpdateSpectators();
	}
	
	void OnLevelWasLoaded () {
		UpdateSpectators();
		
		CalculateExpectedScore();
	}
	
	/// <summary>
	/// Averages the distances of up to 20 records that beat 75% of today's best, or 0 if that is
	/// negative, and subtracts 3. With no such record it uses 80% of the all-time best, and the
	/// result never goes below 70. Example: today's best 100 gives a threshold of 75; records 80,
	/// 90 and 60 leave 80 and 90, so the expected score is 85 - 3 = 82.
	/// </summary>
	void CalculateExpectedScore () {
		List<ThrowRecord> records = GameManager.Instance.GetThrowRecords();
		float totalScore = 0;
		int numRecords = 0;
		float newExpectedScore;
		foreach (ThrowRecord record in records) {
			if (record.throwResultDistance > Math.Max(GameManager.Instance.todaysBestResult*0.75f, 0)) {
				totalScore += record.throwResultDistance;
				numRecords++;
				
				if (numRecords >= 20)
					break;
			}
		}
		if (numRecords > 0) {
			newExpectedScore = totalScore / numRecords - 3f;
		} else {
			newExpectedScore = GameManager.Instance.AlltimeBestResult * 0.8f;
		}
		if (newExpectedScore < 70f) {
			expectedScore = 70f;
		} else {
			expectedScore = newExpectedScore;
		}
	}
	
	public void SetPlayer (PlayerControl player) {
		this.player = player;
		this.javelin = player.GetJavelin();
		
		alreadyLanded = false;
		flyStarted = false;
	}
	
	/// <summary>
	/// javelin is read every frame, so SetPlayer must run first. flyStarted marks a flight's start,
	/// and alreadyLanded lets the landing branch run once per throw until SetPlayer clears both.
	/// </summary>
	void Update () {
		
		if (!flyStarted && javelin.IsFlying()) {
			flyStarted = true;
		}
		
		if (!javelin.IsFlying() && flyStarted && !alreadyLanded) {
			// A good throw adds 0 to maxCrowdChangePerRound-1 spectators, capped at maxSpectators;
			// a poor one removes 0 to maxCrowdChangePerRound/3-1, floored at minSpectators. With
			// 50 that is at most 49 gained or 15 lost.
			if (Score.Instance.score > expectedScore) {
				PlayCheerSound();
				newSpectatorCount = Mathf.Min(maxSpectators, spectators.Count + UnityEngine.Random.Range(0, maxCrowdChangePerRound));
			} else {
				newSpectatorCount = Mathf.Max(minSpectators, spectators.Count - UnityEngine.Random.Range(0, maxCrowdChangePerRound/3));
			}
			alreadyLanded = true;
		}
	}
	
	private void PlayCheerSound () {
		if (spectators.Count >= bigCrowdSpectatorLimit) {
			audio.PlayOneShot(STools.RandomSelect(bigCrowdCheers));
		} else {
			audio.PlayOneShot(STools.RandomSelect(smallCrowdCheers));
		}
	}
	
	private int RandomizeAmountOfSpectators () {
		return UnityEngine.Random.Range(minSpectators, maxSpectators);
	}
	
	private void UpdateSpectators () {
		
		if (spectators.Count > newSpectatorCount) {
			// Each pass removes one randomly chosen spectator until the list is down to
			// newSpectatorCount.
			for (int i = spectators.Count; i > newSpectatorCount; i--) {
				GameObject spectatorGO = spectators[UnityEngine.Random.Range(0, spectators.Count)];
				spectators.Remove(spectatorGO);
				Destroy(spectatorGO);
			}
		} else if (spectators.Count < newSpectatorCount) {
			for (int i = spectators.Count; i < newSpectatorCount; i++) {
				GameObject go = Instantiate(STools.RandomSelect(spectatorPrefabs)) as GameObject;
				
				// Each new spectator goes to a random point between the start and end transforms
				// of a randomly chosen row.
				int rowInd = UnityEngine.Random.Range(0, rowStarts.Length);
				Vector3 position = new Vector3(
					UnityEngine.Random.Range(rowStarts[rowInd].position.x, rowEnds[rowInd].position.x),
					UnityEngine.Random.Range(rowStarts[rowInd].position.y, rowEnds[rowInd].position.y),
					UnityEngine.Random.Range(rowStarts[rowInd].position.y, rowEnds[rowInd].position.y)-10f);
				
				go.transform.parent = transform;
				go.transform.position = position;
				// Dividing by the parent's x scale cancels that scale on the child's x axis.
				go.transform.localScale = new Vector3(1f / transform.localScale.x, 1f, 1f);
				
				if (UnityEngine.Random.Range(0f,1f) < 0.5f) {
					go.transform.localRotation = new Quaternion(0,180,0,0);	
				}
				
				// Spectators above local y 5 are scaled down in proportion; at local y 10 the
				// scale is halved.
				if (go.transform.localPosition.y > 5f) {
					go.transform.localScale /= (go.transform.localPosition.y / 5.0f);
				}
				
				Animator animator = go.GetComponent<Animator>();
				if (animator != null) {
					// A random speed between 1 and 2 keeps identical animations out of step with
					// each other.
					animator.speed = UnityEngine.Random.Range(1f, 2f);
				}
				
				spectators.Add(go);
			}
		}
		// The current type is remembered, so the background switches only when the crowd crosses
		// the limit. This check uses >, while PlayCheerSound uses >=.
		if (spectators.Count > bigCrowdSpectatorLimit) {
			if (currentBackgroundAudioType != BackgroundAudioType.BigCrowd) {
				StartCoroutine(SwitchBackgroundAudio());
				currentBackgroundAudioType = BackgroundAudioType.BigCrowd;
			}
		} else if (currentBackgroundAudioType != BackgroundAudioType.SmallCrowd) {
			StartCoroutine(SwitchBackgroundAudio());
			currentBackgroundAudioType = BackgroundAudioType.SmallCrowd;
		}
		StartCoroutine(DisableExcessAnimators());
	}
	
	/// <summary>
	/// Crossfade: the old source fades out over 1 second, while the other source starts a new
	/// random clip at volume 0 and fades in over the same second.
	/// </summary>
	private IEnumerator SwitchBackgroundAudio () {
		if (activeBgAudio != null) {
			StartCoroutine(FadeOutAudioSource(activeBgAudio,1f));
		}
		if (activeBgAudio == bgAudio1) {
			activeBgAudio = bgAudio2;
		} else {
			activeBgAudio = bgAudio1;
		}
		activeBgAudio.volume = 0f;
		activeBgAudio.loop = true;
		if (spectators.Count > bigCrowdSpectatorLimit) {
			activeBgAudio.clip = STools.RandomSelect(bigCrowdBackgrounds);
		} else {
			activeBgAudio.clip = STools.RandomSelect(smallCrowdBackgrounds);
		}
		activeBgAudio.Play();
		StartCoroutine(FadeInAudioSource(activeBgAudio,1f));
		yield break;
	}
	
	private IEnumerator FadeOutAudioSource (AudioSource audioSource, float time) {
		yield return StartCoroutine(ChangeVolumeRoutine(audioSource, time, 0f));
		yield break;
	}
	
	private IEnumerator FadeInAudioSource (AudioSource audioSource, float time) {
		yield return StartCoroutine(ChangeVolumeRoutine(audioSource, time, 1f));
		yield break;
	}
	
	/// <summary>
	/// Measures progress with realtimeSinceStartup and sets the volume every 0.05 seconds. Example:
	/// from 0 to 1 over 1 second, the volume is about 0.5 halfway through. The final assignment
	/// lands exactly on the target.
	/// </summary>
	public IEnumerator ChangeVolumeRoutine (AudioSource audioSource, float changeTime, float newVolume) {
		float startTime = Time.realtimeSinceStartup;
		float startVolume = audioSource.volume;
		while (Time.realtimeSinceStartup - startTime < changeTime) {
			audioSource.volume = Mathf.Lerp(startVolume, newVolume, (Time.realtimeSinceStartup - startTime) / changeTime);
			yield return new WaitForSeconds(0.05f);
		}
		audioSource.volume = newVolume;
		yield break;
	}
	
	/// <summary>
	/// Enables every animator and gives each one past maxAnimatedSpectators a random normalized
	/// time in its current state. It waits one frame so that pose is applied, then disables those
	/// animators, leaving them frozen in varied poses. Last, it sets every animator to cull based
	/// on renderers.
	/// </summary>
	private IEnumerator DisableExcessAnimators () {
		List<Animator> disableAnimators = new List<Animator>();
		int foundAnimators = 0;
		foreach (GameObject spectator in spectators) {
			Animator animator = spectator.GetComponent<Animator>();
			if (animator != null) {
				foundAnimators++;
				animator.enabled = true;
				if (foundAnimators > maxAnimatedSpectators) {
					disableAnimators.Add(animator);
					animator.Play(animator.GetCurrentAnimatorStateInfo(0).nameHash, 0, UnityEngine.Random.Range(0f,1f));
				}
			}
		}
		yield return true;
		foreach (Animator animator in disableAnimators) {
			animator.enabled = false;
		}
		foreach (GameObject spectator in spectators) {
			Animator animator = spectator.GetComponent<Animator>();
			if (animator != null) {
				animator.cullingMode = AnimatorCullingMode.BasedOnRenderers;
			}
		}
	}
}
