/*
 * Drives a thrown javelin in 2D and picks how it is drawn. InitPhysics starts a flight, and
 * SetThrowAimError feeds the aim error. While flying, FixedUpdate turns the error into nose tilt,
 * extra force, drag and problem particles, and decays the error each step. When the tip or tail
 * drops below y = 0, FixedUpdate snaps the javelin to the ground, stops it and hands the score to
 * the score, analytics and game manager code. Update reads the drag that FixedUpdate sets and
 * swaps between the static look and wobbling animators with looping sound.
 */
using UnityEngine;

public class JavelinController : MonoBehaviour
{
	private float lastPrintSpeedTime;

	private Vector2 lastPosition;

	public Transform tip;

	public Transform tail;

	public GameObject directionPointer;

	public GameObject tailParticleSystem;

	public GameObject problemParticleSystem;

	public GameObject staticVisualization;

	public Animator[] wobblingVisualizations;

	public float[] wobblingVisualizationDragLimits;

	public AudioClip[] thudSounds;

	private GameObject activeVisualization;

	private Animator activeWobblingAnimator;

	private bool currentClipPingPonged;

	private float wobbleAnimationYScale = 1f;

	private float initPhysicsTime;

	public float throwSpeedFactor = 1f;

	private float throwAimError;

	public float errorDragAddFactor = 1f;

	public float throwAimErrorContinuationFactor = 0.95f;

	private bool flying;

	public float landedTime;

	public string rs;

	public AudioClip[] wobblingSounds;

	/// <summary>
	/// Starts hidden-pointer and static-look state, so Update has no wobble animator to step until
	/// drag crosses a limit.
	/// </summary>
	private void Awake()
	{
		directionPointer.SetActive(false);
		activeVisualization = staticVisualization;
		activeWobblingAnimator = null;
		landedTime = 0f;
	}

	public bool IsFlying()
	{
		return flying;
	}

	/// <summary>
	/// Clamps the error into [-2, 2], which bounds the nose shift and the drag in FixedUpdate (drag
	/// at most 0.3 times errorDragAddFactor).
	/// </summary>
	public void SetThrowAimError(float error)
	{
		throwAimError = error;
		if (throwAimError < -2f)
		{
			throwAimError = -2f;
		}
		if (throwAimError > 2f)
		{
			throwAimError = 2f;
		}
	}

	/// <summary>
	/// Plays each wobble clip forward and then backward. Reaching normalizedTime 1 reverses the
	/// speed, and returning to 0 reverses it again and mirrors the Y scale, so one full cycle bends
	/// the javelin both ways.
	/// </summary>
	private void Update()
	{
		bool wobbleCycleRestarted = false;
		if (activeWobblingAnimator != null)
		{
			AnimatorStateInfo currentAnimatorStateInfo = activeWobblingAnimator.GetCurrentAnimatorStateInfo(0);
			if (currentAnimatorStateInfo.normalizedTime >= 1f && activeWobblingAnimator.speed > 0f)
			{
				activeWobblingAnimator.speed *= -1f;
			}
			else if (currentAnimatorStateInfo.normalizedTime <= 0f && activeWobblingAnimator.speed < 0f)
			{
				activeWobblingAnimator.speed *= -1f;
				wobbleAnimationYScale *= -1f;
				activeVisualization.transform.localScale = new Vector3(1f, wobbleAnimationYScale, 1f);
				wobbleCycleRestarted = true;
			}
		}
		// A new visualization is chosen only with no wobble running or right after a cycle ends,
		// so switches happen at a straight pose.
		if (activeWobblingAnimator != null && !wobbleCycleRestarted)
		{
			return;
		}
		bool wobblingVisualizationChosen = false;
		// wobblingVisualizationDragLimits and wobblingVisualizations are parallel arrays; the
		// first index whose limit the current drag exceeds wins.
		for (int i = 0; i < wobblingVisualizationDragLimits.Length; i++)
		{
			if (!(rigidbody2D.drag > wobblingVisualizationDragLimits[i]))
			{
				continue;
			}
			Animator animator = wobblingVisualizations[i];
			if (animator == activeWobblingAnimator)
			{
				wobblingVisualizationChosen = true;
				break;
			}
			// The new animator takes the current mirrored Y scale so the swap does not flip the
			// pose.
			activeVisualization.SetActive(false);
			activeVisualization = animator.gameObject;
			activeWobblingAnimator = animator;
			activeVisualization.SetActive(true);
			activeVisualization.transform.localScale = new Vector3(1f, wobbleAnimationYScale, 1f);
			wobblingVisualizationChosen = true;
			if (!audio.isPlaying)
			{
				audio.clip = STools.RandomSelect(wobblingSounds);
				audio.loop = true;
				audio.Play();
			}
			// Volume grows with drag times speed and is capped at 0.3; for example, drag 0.1 at
			// speed 5 gives 0.15.
			audio.volume = Mathf.Min(0.3f * rigidbody2D.drag * rigidbody2D.velocity.magnitude, 0.3f);
			break;
		}
		// No limit exceeded while wobbling: revert to the static look and silence the loop.
		if (!wobblingVisualizationChosen && activeWobblingAnimator != null)
		{
			activeVisualization.SetActive(false);
			staticVisualization.SetActive(true);
			activeVisualization = staticVisualization;
			activeWobblingAnimator = null;
			audio.Stop();
		}
	}

	private void FixedUpdate()
	{
		if (!flying)
		{
			return;
		}
		// Tiny leftover errors snap to zero, so the sign test below does not keep acting on noise.
		if (Mathf.Abs(throwAimError) < 0.01f)
		{
			throwAimError = 0f;
		}
		Vector2 noseDirection = rigidbody2D.velocity.normalized;
		// Negative errors lift the nose by the full amount, and positive ones lower it by a 2.5th;
		// for example, -1 adds 1 to y, and 1 subtracts 0.4.
		if (throwAimError < 0f)
		{
			noseDirection.y -= throwAimError;
		}
		else
		{
			noseDirection.y -= throwAimError / 2.5f;
		}
		Quaternion rotation = Quaternion.LookRotation(noseDirection, Vector3.up);
		rotation.y = 0f;
		transform.rotation = rotation;
		Vector2 direction = transform.TransformDirection(Vector3.right);
		float angleToVelocity = Vector2.Angle(direction, rigidbody2D.velocity);
		float errorSign = throwAimError > 0f ? 1f : -1f;
		// The push grows with the angle between heading and velocity and with speed. A positive
		// error pushes down, and a negative one (sign -1) pushes up.
		Vector2 force = new Vector2(0f, -0.01f) * angleToVelocity * rigidbody2D.velocity.magnitude * errorSign;
		rigidbody2D.AddForce(force);
		rigidbody2D.drag = Mathf.Abs(throwAimError) * 0.15f * errorDragAddFactor;
		// Example: drag 0.3 at speed 20 gives a chance of 1.2, so a particle is emitted every step
		// once the 0.15 s grace after InitPhysics has passed.
		float problemChance = 4f * rigidbody2D.drag * (rigidbody2D.velocity.magnitude / 20f);
		if (rigidbody2D.drag > 0.005f && Time.time - initPhysicsTime > 0.15f && Random.Range(0f, 1f) < problemChance)
		{
			problemParticleSystem.particleSystem.Emit(1);
		}
		// With a factor of 0.95, the error roughly halves in about 14 fixed steps.
		throwAimError = throwAimErrorContinuationFactor * throwAimError;
		if (tip.position.y < 0f || tail.position.y < 0f)
		{
			// The lower end is moved back along the velocity until it sits on y = 0. For example,
			// an end at -0.2 with velocity.y -10 moves back by 0.02 of the velocity, which is +0.2
			// in y.
			Transform lowerEnd = (tip.position.y <= tail.position.y) ? tip : tail;
			transform.position -= (Vector3)rigidbody2D.velocity * (lowerEnd.position.y / rigidbody2D.velocity.y);
			rigidbody2D.isKinematic = true;
			// UpdateScore runs before the score is read below, and clearing flying makes later
			// FixedUpdate calls return at once.
			Singleton<Score>.Instance.UpdateScore();
			flying = false;
			AudioSource.PlayClipAtPoint(STools.RandomSelect(thudSounds), transform.position);
			tailParticleSystem.particleSystem.Stop();
			float score = Singleton<Score>.Instance.score;
			GA.API.Design.NewEvent("Throw:Landed", score);
			landedTime = Time.time;
			// Stores the hash string that Calc builds from the landed score and the landing time.
			rs = Calc(score, landedTime);
			throwAimError = 0f;
			rigidbody2D.drag = 0f;
			Singleton<GameManager>.Instance.player.OnJavelinLanded(score);
			if (Singleton<GameManager>.Instance.IsHelpOn())
			{
				StartCoroutine(Singleton<GameManager>.Instance.ReloadGame());
			}
			else
			{
				Singleton<GameManager>.Instance.DelayedEnableResultWindow();
				Singleton<GameManager>.Instance.DisableRestartButton();
			}
		}
		if (Time.time - lastPrintSpeedTime > 1f && Time.deltaTime > 0f)
		{
			lastPrintSpeedTime = Time.time;
		}
		lastPosition = transform.position;
	}

	/// <summary>
	/// Joins three rounds of the two inputs, mixed with fixed text and arithmetic, into one string,
	/// and returns its STools.sha1 result.
	/// </summary>
	public string Calc(float sum, float var)
	{
		string text = string.Empty;
		for (int i = 0; i < 3; i++)
		{
			string text2 = text;
			text = text2 + "04" + (int)var + "jkdf" + i + "byuu" + 3 * i * sum + "EDI" + (sum - 73547f + 10f * (float)i) + var;
		}
		return STools.sha1(text);
	}

	private void OnEnable()
	{
		lastPosition = transform.position;
	}

	/// <summary>
	/// Must be called to begin a flight. It enables gravity, records the time used for the particle
	/// grace period, and sets flying so FixedUpdate acts.
	/// </summary>
	public void InitPhysics()
	{
		initPhysicsTime = Time.time;
		rigidbody2D.gravityScale = 1f;
		flying = true;
		tailParticleSystem.SetActive(true);
	}
}
