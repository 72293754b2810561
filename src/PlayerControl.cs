/*
 * Drives the thrower in a javelin game through four phases: Starting (the javelin angle swings
 * until the runner moves), Running (alternating left and right step taps push the body forward),
 * Aiming (the throw button is held and the javelin slides back) and Throwing (the button is
 * released and the javelin is launched). Button handlers only set flags. FixedUpdate consumes the
 * step flags to apply impulses, and Update dispatches to the phase methods, which consume the
 * throw flags. When a CompetitionThrowRecord is set, SimulateInput replays its recorded angle, tap
 * times and positions by setting those same flags. Super-skill values are stored with a time stamp
 * and a Calc hash, and only entries whose hash matches scale the throw speed.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;


/// <summary>
/// Other code reaches the single instance through Singleton&lt;PlayerControl&gt;. Awake reads
/// Singleton&lt;GameManager&gt;.Instance directly, so the GameManager singleton must already be
/// reachable when this object wakes.
/// </summary>
public class PlayerControl : Singleton<PlayerControl> {
    // This is public so that we could access it game controller. This
    // defines the direction player should be facing.
    [HideInInspector] public bool facingRight = true;

    [HideInInspector] public bool jump;

    // Gets the transform for ground check (defined in a child object)
    Transform groundCheck;

    // If the thrower is grounded (If groundCheck touches anything in Linecast)
    bool grounded = false;
    /// <summary>
    /// Set in Update on the frame the groundCheck linecast first touches the Ground layer.
    /// FixedUpdate subtracts groundedTime from the step time to grade how soon after landing the
    /// step came.
    /// </summary>
    Vector3 groundedPosition;
    float groundedTime;
    /// <summary>
    /// Time of the last step that produced an impulse. It stays zero until the first one, which is
    /// how FixedUpdate recognises the first step. UpdateRunning uses it to choose loud or silent
    /// step sounds.
    /// </summary>
    float lastRunningSuccessTime;
    /// <summary>
    /// Only UpdateRunning changes this after Awake zeroes it, so during Starting the javelin swing
    /// in UpdateStarting depends on Time.time alone.
    /// </summary>
    float lastStepSoundPlayTime = 0f;

    /// <summary>
    /// Position at the previous FixedUpdate in Running or Starting; the dp derived from it is only
    /// copied into lastDP.
    /// </summary>
    Vector3 previousPosition;

    // This is multiplied with running speed to determine throwing speed.
    [SerializeField] public float runToThrowSpeedFactor = 1.4f;
    // This is the static throwing speed (constant part)
    [SerializeField] public float staticThrowSpeed = 12f;

    // How much force is used in tries to run
    [SerializeField] public float moveForce = 365f;
    [SerializeField] public float maxSpeed = 5f;
    
    [SerializeField] public Animator runAnimator;
    [SerializeField] public Animator shoesRunAnimator;
    /// <summary>
    /// FixedUpdate sets the animator speed to velocity.x divided by this value, so with 1 m a 5 m/s
    /// run plays 5 cycles per second. A nonzero animator speed is also what ends the Starting
    /// phase.
    /// </summary>
    [SerializeField] public float runAnimationCycleMeters = 1f;

    [SerializeField] public GameObject aimVisualization;
    [SerializeField] public GameObject aimShoesVisualization;

    [SerializeField] public GameObject throwVisualization;
    [SerializeField] public GameObject throwShoesVisualization;

    /// <summary>
    /// Any is used only before the first step and accepts either button; after that the expected
    /// foot alternates.
    /// </summary>
    public enum Foot {Any, Right, Left};
    Foot nextEffortFoot = Foot.Any;
    
    [SerializeField] public AudioClip[] loudStepSounds;

    [SerializeField] public AudioClip[] silentStepSounds;
    [SerializeField] public AudioClip[] slidingSounds;
    /// <summary>
    /// Compared against the final launch speed to choose the grunt set in UpdateAiming, highest
    /// limit first. A rage throw always uses the hyper grunts.
    /// </summary>
    [SerializeField] public float hyperThrowVelocityLimit = 33f;
    [SerializeField] public float superThrowVelocityLimit = 25f;
    [SerializeField] public float fairThrowVelocityLimit = 17.5f;

    [SerializeField] public AudioClip[] hyperThrowGrunts;
    [SerializeField] public AudioClip[] superThrowGrunts;
    [SerializeField] public AudioClip[] fairThrowGrunts;
    [SerializeField] public AudioClip[] poorThrowGrunts;
    [SerializeField] public AudioClip[] happyGrunts;
    [SerializeField] public AudioClip[] rageBackgroundLoops;
    [SerializeField] public AudioClip[] zenBackgroundLoops;
    [SerializeField] public AudioSource specialThrowBackgroundAudioSource;

    [SerializeField] public JavelinController basicJavelinPrefab;
    [SerializeField] public JavelinController advancedJavelinPrefab;
    [SerializeField] public JavelinController proJavelinPrefab;
    [SerializeField] public JavelinController superJavelinPrefab;
    
    /// <summary>
    /// Current instance made by SetJavelin. It is parented to the running hand, then to the aiming
    /// hand on the throw press, and unparented at release.
    /// </summary>
    public JavelinController javelin;

    [SerializeField] public GameObject javelinAttachPointRunning;
    [SerializeField] public GameObject javelingAttachPointAiming;

    [SerializeField] public GameObject throwStartLine;
    [SerializeField] public GameObject throwLine;

    [SerializeField] public tk2dUIItem rightStepButton;
    [SerializeField] public tk2dUIItem leftStepButton;
    [SerializeField] public tk2dUIItem throwButton;
    [SerializeField] public tk2dSprite rightStepButtonSprite;
    [SerializeField] public tk2dSprite leftStepButtonSprite;
    [SerializeField] public tk2dSprite throwButtonSprite;

    [SerializeField] public tk2dSprite rightStepButtonDisabledSprite;
    [SerializeField] public tk2dSprite leftStepButtonDisabledSprite;
    [SerializeField] public tk2dSprite throwButtonDisabledSprite;
    // Is throw button gray this frame
    bool throwButtonGray = true;

    // Was throw button pressed down in last FixedUpdate
    bool throwButtonPressed;
    // Was throw button released in last FixedUpdate
    bool throwButtonReleased;

    // Was right step button pressed down in last FixedUpdate
    bool rightStepButtonPressed;
    // Was left step button pressed down in last FixedUpdate
    bool leftStepButtonPressed;

    /// <summary>
    /// Screen touch position of the latest step press. FixedUpdate stores it in runSuccessTaps
    /// under the elapsed run time when that press yields a step.
    /// </summary>
    Vector2 lastStepButtonPressPosition = Vector2.zero;

    /// <summary>
    /// runStartTime is set by the first successful step. currentRunSpeed is the rigidbody x
    /// velocity sampled in FixedUpdate. throwAimError is the x offset from throwStartLine at the
    /// throw press, positive beyond the line.
    /// </summary>
    float runStartTime;
    float currentRunSpeed;
    float throwAimError;

    /// <summary>
    /// Exponential average of per-frame speed: 85% of the old value plus 15% of the new one. It
    /// uses the full displacement length, not just x.
    /// </summary>
    float weighedAvgRunSpeed;

    // these variables are used for debugging
    float lastDP = 0f;
    float lastDT = 0f;
    Vector3 posLastFrame;

    Vector3 javelinThrowPos;
    float javelinThrowTime;
    
    /// <summary>
    /// The value counts in UpdateSuperSkill only when Calc(alltimeBestResult, abrut) equals abrs.
    /// </summary>
    public float alltimeBestResult = 0f;
    public float abrut = 0f;
    public string abrs;

    /// <summary>
    /// Parallel arrays of 100 entries allocated in Awake. Entry i of superSkillDistances pairs with
    /// ssduts[i] as stamp and ssds[i] as hash, and the bonus arrays pair the same way.
    /// </summary>
    public float[] superSkillDistances;
    public float[] ssduts;
    public string[] ssds;

    public float[] superSkillBonuses;
    public float[] ssbuts;
    public string[] ssbs;

    /// <summary>
    /// Written together by UpdateSuperSkill. UpdateAiming uses superSkill only if Calc(superSkill,
    /// ssut) still equals sss, and otherwise uses 0.
    /// </summary>
    public float superSkill = 0f;
    public float ssut = 0f;
    public string sss;

    bool rageThrow = false;
    bool zenThrow = false;
    [SerializeField] public ParticleSystem rageParticleSystem;

    // Graded throw speeds. Please check all references to these variables
    // in case we add more grades.
    public float greatThrowSpeed;
    /// <summary>
    /// Any nonzero value replaces the computed throw speed entirely, after every other adjustment.
    /// </summary>
    public float constantTestThrowSpeed;

    /// <summary>
    /// Shared by rage and zen. The test is strict, so with 1 the current throw number must exceed
    /// the last special one by at least 2.
    /// </summary>
    [SerializeField] public int minThrowsBetweenRage = 1;
    [SerializeField] public float rageThrowProbability = 1f;
    [SerializeField] public float zenThrowProbability = 1f;

    /// <summary>
    /// UpdateAiming lerps from max to min by speed / minRageFactorThrowSpeed. A speed of 17.5
    /// against 35 gives t = 0.5 and a factor of 1.515. At 35 or more, Lerp clamps the factor to
    /// 1.03.
    /// </summary>
    [SerializeField] public float maxRageFactor = 2f;
    [SerializeField] public float minRageFactor = 1.03f;
    [SerializeField] public float minRageFactorThrowSpeed = 35f;

    /// <summary>
    /// Multiplies every step impulse in FixedUpdate. SetShoes picks it from the per-shoe values
    /// below.
    /// </summary>
    float currentShoeRunImproveFactor = 1f;

    public float noneShoeRunImproveFactor = 1f;
    public float basicShoeRunImproveFactor = 1.01f;
    public float advancedShoeRunImproveFactor = 1.02f;
    public float proShoeRunImproveFactor = 1.03f;
    public float superShoeRunImproveFactor = 1.06f;

    float lastRunSpeedLogTime = 0f;

    public float GetCurrentRunSpeed() {
        return currentRunSpeed;
    }

    /// <summary>
    /// The shown code only moves the phase forward, in this order; Throwing has no per-frame
    /// handler in Update.
    /// </summary>
    public enum ThrowPhase {Starting, Running, Aiming, Throwing};
    ThrowPhase currentThrowPhase = ThrowPhase.Starting;

    public ThrowPhase GetCurrentThrowPhase() {
        return this.currentThrowPhase;
    }

    public JavelinController GetJavelin() {
        return javelin;
    }

    /// <summary>
    /// Any type other than the first three gets superJavelinPrefab. The new javelin is reset to the
    /// running hand's origin, and CameraFollow is told to refresh so it tracks the new object.
    /// </summary>
    public void SetJavelin(GameManager.JavelinType javelinType) {
        // Destroy previous javelin, if any
        if (javelin != null) {
            Destroy(javelin.gameObject);
        }

        // Create new one
        if (javelinType == GameManager.JavelinType.BasicJavelin) {
            javelin = Instantiate(basicJavelinPrefab) as JavelinController;
        }
        else if (javelinType == GameManager.JavelinType.AdvancedJavelin) {
            javelin = Instantiate(advancedJavelinPrefab) as JavelinController;
        }
        else if (javelinType == GameManager.JavelinType.ProJavelin) {
            javelin = Instantiate(proJavelinPrefab) as JavelinController;
        }
        else {
            javelin = Instantiate(superJavelinPrefab) as JavelinController;
        }

        // Parent it to running position hand
        javelin.transform.parent = javelinAttachPointRunning.transform;
        // Initialize local position and rotation
        javelin.transform.localPosition = Vector3.zero;
        javelin.transform.localRotation = Quaternion.identity;

        // Update camera focus list
        FindObjectOfType<CameraFollow>().UpdateTrackedObjects();
    }

    /// <summary>
    /// Each of the three objects must carry a SpriteRenderer.
    /// </summary>
    private void SetShoeColor(Color color) {
        shoesRunAnimator.gameObject.GetComponent<SpriteRenderer>().color = color;
        aimShoesVisualization.GetComponent<SpriteRenderer>().color = color;
        throwShoesVisualization.GetComponent<SpriteRenderer>().color = color;
    }

    /// <summary>
    /// None hides all three shoe sprites and uses the neutral run factor. An unknown type keeps
    /// the sprites visible and leaves the previous factor and colour in place.
    /// </summary>
    public void SetShoes(GameManager.ShoeType shoeType) {
        if (shoeType == GameManager.ShoeType.None) {
            shoesRunAnimator.gameObject.SetActive(false);
            aimShoesVisualization.SetActive(false);
            throwShoesVisualization.SetActive(false);

            currentShoeRunImproveFactor = noneShoeRunImproveFactor;
        } else {
            shoesRunAnimator.gameObject.SetActive(true);
            aimShoesVisualization.SetActive(true);
            throwShoesVisualization.SetActive(true);

            if (shoeType == GameManager.ShoeType.BasicShoes) {
                currentShoeRunImproveFactor = basicShoeRunImproveFactor;

                SetShoeColor(new Color(0.4f, 0.4f, 0.7f));
            } else if (shoeType == GameManager.ShoeType.AdvancedShoes) {
                currentShoeRunImproveFactor = advancedShoeRunImproveFactor;

                SetShoeColor(new Color(0.1f, 0.7f, 0.1f));
            } else if (shoeType == GameManager.ShoeType.ProShoes) {
                currentShoeRunImproveFactor = proShoeRunImproveFactor;

                SetShoeColor(new Color(0.3f, 0.25f, 0.25f));
            } else if (shoeType == GameManager.ShoeType.SuperShoes) {
                currentShoeRunImproveFactor = superShoeRunImproveFactor;

                SetShoeColor(new Color(0.8f, 0.8f, 0.8f));
            } else {
                Debug.LogError("PlayerControl::SetShoes - unsupported shoe type " + shoeType);
            }
        }
    }

    /// <summary>
    /// Replay state reset by SetSimulatedThrow. A non-null simulatedThrow makes FixedUpdate ignore
    /// the Horizontal axis and call SimulateInput, and it makes the phase methods ignore the Space
    /// key.
    /// </summary>
    CompetitionThrowRecord simulatedThrow = null;
    float simulationStartTime = 0f;
    int simulationTapIndex = 0;
    bool simulationThrowbuttonPressed = false;
    bool simulationThrowbuttonReleased = false;
    Foot simulationNextSuccessFoot = Foot.Any;
    /// <summary>
    /// Found by InitializeSelf and hidden when the run begins in UpdateStarting.
    /// </summary>
    GameObject gameMenuButton;

    /// <summary>
    /// simulationStartTime of zero tells SimulateInput to stamp the start time on its next call,
    /// which begins its 0.8 s wait.
    /// </summary>
    public void SetSimulatedThrow(CompetitionThrowRecord throwRecord) {
        simulatedThrow = throwRecord;
        simulationTapIndex = 0;
        simulationStartTime = 0f;
        simulationNextSuccessFoot = Foot.Any;
        simulationThrowbuttonPressed = false;
        simulationThrowbuttonReleased = false;
    }

    /// <summary>
    /// Sizes the six super-skill arrays to 100, spawns the javelin and shoes chosen in GameManager,
    /// and finds the child that must be named "groundCheck".
    /// </summary>
    void Awake() {
        superSkillDistances = new float[100];
        ssduts = new float[100];
        ssds = new string[100];
        superSkillBonuses = new float[100];
        ssbuts = new float[100];
        ssbs = new string[100];

        SetJavelin(Singleton<GameManager>.Instance.currentJavelinType);
        SetShoes(Singleton<GameManager>.Instance.currentShoeType);
        
        // Setting up references.
        groundCheck = transform.Find("groundCheck");

        previousPosition = transform.position;
        lastStepSoundPlayTime = 0f;

        // A zero animator speed is the condition that keeps UpdateStarting in the Starting phase.
        runAnimator.speed = 0f;
        shoesRunAnimator.speed = 0f;
        
        // Initialize flags
        throwButtonPressed = false;
        throwButtonReleased = false;
        rightStepButtonPressed = false;
        leftStepButtonPressed = false;

        posLastFrame = transform.position;
    }

    void Start() {
        StartCoroutine(InitializeSelf());
    }

    /// <summary>
    /// Polls once per frame until an object named "GameManager" exists. It then takes the button
    /// references from GameManager, replacing the serialized ones, and subscribes the four
    /// handlers. The throw button starts gray until FixedUpdate finds the player within 20 units of
    /// throwLine.
    /// </summary>
    IEnumerator InitializeSelf() {
        while (GameObject.Find("GameManager") == null) {
            yield return true;
        }

        GameManager gm = Singleton<GameManager>.Instance;
        rightStepButton = gm.rightStepButton;
        rightStepButtonSprite = gm.rightStepButtonSprite;
        leftStepButton = gm.leftStepButton;
        leftStepButtonSprite = gm.leftStepButtonSprite;
        throwButton = gm.throwButton;
        throwButtonSprite = gm.throwButtonSprite;

        throwButton.OnDown += OnThrowButtonDown;
        throwButton.OnRelease += OnThrowButtonReleased;
        rightStepButton.OnDown += OnRightStepButtonDown;
        leftStepButton.OnDown += OnLeftStepButtonDown;
        
        throwButtonSprite.color = gm.disabledButtonColor;
        throwButtonGray = true;

        while (GameObject.Find("GameMenuButton") == null) {
            yield return true;
        }
        
        gameMenuButton = GameObject.Find("GameMenuButton");
        
        // On throw number 0 both pose visualizations are switched on, then switched off again at
        // the end of the frame by DisableCookingVisualizations.
        if (gm.GetThrowNumber() == 0) {
            aimVisualization.SetActive(true);
            throwVisualization.SetActive(true);

            StartCoroutine(DisableCookingVisualizations());
        }
    }


    /// <summary>
    /// Example: throw 5 with the last rage on throw 3 gives a difference of 2, which exceeds 1, so
    /// a roll below rageThrowProbability triggers Rage. Returns whether rage started.
    /// </summary>
    public bool ChooseToRage() {
        GameManager gm = Singleton<GameManager>.Instance;
            
        if (gm.GetThrowNumber() - gm.GetLastRageThrowNumber() > minThrowsBetweenRage) {
            if (UnityEngine.Random.Range(0f, 1f) < rageThrowProbability) {
                Rage();

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Starts the loop at volume 0 so that ControlSpecialThrow can fade it in, and marks the
    /// current throw record.
    /// </summary>
    public void Rage() {
        specialThrowBackgroundAudioSource.clip = STools.RandomSelect<AudioClip>(rageBackgroundLoops);
        specialThrowBackgroundAudioSource.loop = true;
        specialThrowBackgroundAudioSource.volume = 0f;
        specialThrowBackgroundAudioSource.Play();
        rageParticleSystem.gameObject.SetActive(true);
        StartCoroutine(ControlSpecialThrow());

        rageThrow = true;

        Singleton<GameManager>.Instance.GetCurrentThrowRecord().wasRageOn = true;
    }

    /// <summary>
    /// Same gate and roll as ChooseToRage, but it compares against the last zen throw number and
    /// uses zenThrowProbability.
    /// </summary>
    public bool TryAchieveZen() {
        GameManager gm = Singleton<GameManager>.Instance;

        if (gm.GetThrowNumber() - gm.GetLastZenThrowNumber() > minThrowsBetweenRage) {
            if (UnityEngine.Random.Range(0f, 1f) < zenThrowProbability) {
                AchieveZen();

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Unlike Rage, no particles are shown; only the loop and the zen flag are set.
    /// </summary>
    public void AchieveZen() {
        specialThrowBackgroundAudioSource.clip = STools.RandomSelect<AudioClip>(zenBackgroundLoops);
        specialThrowBackgroundAudioSource.loop = true;
        specialThrowBackgroundAudioSource.volume = 0f;
        specialThrowBackgroundAudioSource.Play();
        StartCoroutine(ControlSpecialThrow());

        zenThrow = true;

        Singleton<GameManager>.Instance.GetCurrentThrowRecord().wasZenOn = true;
    }

    /// <summary>
    /// After 0.1 s the volume fades from 0 to 1 over 1 s. It then holds until 15 s after the fade
    /// start or until the Throwing phase is seen, checked every 0.1 s, and fades out over 1 s. Both
    /// special flags are cleared only after the fade-out, so a throw released after the 15 s window
    /// gets no rage factor.
    /// </summary>
    IEnumerator ControlSpecialThrow() {
        yield return new WaitForSeconds(0.1f);

        float fadeInTime = 1f;
        float fadeInStartTime = Time.time;
        
        float specialTime = 15f;

        while (Time.time - fadeInStartTime < fadeInTime) {
            specialThrowBackgroundAudioSource.volume = 
                Mathf.Lerp(0f, 1f, (Time.time - fadeInStartTime) / fadeInTime);
            yield return true;
        }

        while (Time.time - fadeInStartTime < specialTime) {
            yield return new WaitForSeconds(0.1f);
            
            if (currentThrowPhase == ThrowPhase.Throwing) {
                break;
            }
        }

        float fadeOutStartTime = Time.time;
        
        while (Time.time - fadeOutStartTime < fadeInTime) {
            specialThrowBackgroundAudioSource.volume = 
                Mathf.Lerp(1f, 0f, (Time.time - fadeOutStartTime) / fadeInTime);
            yield return true;
        }

        specialThrowBackgroundAudioSource.Stop();

        rageThrow = false;
        zenThrow = false;
    }

    IEnumerator DisableCookingVisualizations() {
        // Because we could change the active state of parent object in Start
        // We wait until end of this frame to disable cooking visualizations
        yield return new WaitForEndOfFrame();

        aimVisualization.SetActive(false);
        throwVisualization.SetActive(false);
    }

    
    /// <summary>
    /// Ignored while controls are being adjusted, and ignored in Starting so that a press before
    /// the run is not queued. UpdateRunning consumes the flag.
    /// </summary>
    private void OnThrowButtonDown() {
        if (Singleton<GameManager>.Instance.adjustingControls) {
            return;
        }

        if (currentThrowPhase == ThrowPhase.Starting) {
            return;
        }


        throwButtonPressed = true;
    }

    /// <summary>
    /// UpdateAiming consumes this flag; the same two gates as the press handler apply.
    /// </summary>
    private void OnThrowButtonReleased() {
        if (Singleton<GameManager>.Instance.adjustingControls) {
            return;
        }

        if (currentThrowPhase == ThrowPhase.Starting) {
            return;
        }

        throwButtonReleased = true;
    }

    /// <summary>
    /// Not gated by phase, but FixedUpdate only acts on step flags in Running or Starting. The
    /// touch position is kept for the run record.
    /// </summary>
    private void OnRightStepButtonDown() {
        if (Singleton<GameManager>.Instance.adjustingControls) {
            return;
        }

        rightStepButtonPressed = true;
        lastStepButtonPressPosition = rightStepButton.Touch.position;
    }

    private void OnLeftStepButtonDown() {
        if (Singleton<GameManager>.Instance.adjustingControls) {
            return;
        }

        leftStepButtonPressed = true;
        lastStepButtonPressPosition = leftStepButton.Touch.position;
    }

    /// <summary>
    /// Adds up the all-time best, every positive distance and every nonzero bonus (bonuses may be
    /// negative), each only if its Calc hash matches its stored hash. A mismatch skips that value,
    /// sets GameManager.xiitor and sends an event with the value. The total is then stored with
    /// Time.time as its stamp and a new hash.
    /// </summary>
    public void UpdateSuperSkill() {
        float result = 0f;
        if (alltimeBestResult > 0f) {
            if (Calc(alltimeBestResult, abrut) == abrs) {
                result += alltimeBestResult;
            }
            else {
                Singleton<GameManager>.Instance.xiitor = true;
                GA.API.Design.NewEvent("Cheat:Player:AlltimeBestResult",
                    alltimeBestResult);
            }
        }
        for (int i = 0; i < superSkillDistances.Length; i++) {
            if (superSkillDistances[i] > 0f) {
                if (Calc(superSkillDistances[i], ssduts[i]) == ssds[i]) {
                    if (i < 7) {
                        result += superSkillDistances[i];
                    }
                    else {
                        result += superSkillDistances[i];
                    }
                }
                else {
                    Singleton<GameManager>.Instance.xiitor = true;

                    GA.API.Design.NewEvent("Cheat:Player:SuperSkillDistance",
                                           superSkillDistances[i]);
                }
            }
        }
        for (int i = 0; i < superSkillBonuses.Length; i++) {
            if (superSkillBonuses[i] != 0f) {
                if (Calc(superSkillBonuses[i], ssbuts[i]) == ssbs[i]) {
                    if (i < 7) {
                        result += superSkillBonuses[i];
                    }
                    else {
                        result += superSkillBonuses[i];
                    }
                }
                else {
                    Singleton<GameManager>.Instance.xiitor = true;

                    GA.API.Design.NewEvent("Cheat:Player:SuperSkillBonus",
                                           superSkillBonuses[i]);
                }
            }
        }
        superSkill = result;
        ssut = Time.time;
        sss = Calc(result, ssut);
    }

    /// <summary>
    /// Adds only hash-valid entries with an index below 7. In each array the scan stops at the
    /// first valid entry of index 7 or more. Unlike UpdateSuperSkill, invalid entries are skipped
    /// without setting any flag.
    /// </summary>
    public float GetWeeklySuperSkill() {
        float result = 0f;
        for (int i = 0; i < superSkillDistances.Length; i++) {
            if (superSkillDistances[i] > 0f) {
                if (Calc(superSkillDistances[i], ssduts[i]) == ssds[i]) {
                    if (i < 7) {
                        result += superSkillDistances[i];
                    }
                    else {
                        break;
                    }
                }
            }
        }
        for (int i = 0; i < superSkillBonuses.Length; i++) {
            if (superSkillBonuses[i] != 0f) {
                if (Calc(superSkillBonuses[i], ssbuts[i]) == ssbs[i]) {
                    if (i < 7) {
                        result += superSkillBonuses[i];
                    }
                    else {
                        break;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Joins two rounds of text built from the value and the stamp and hashes the result with
    /// STools.sha1. The same pair always yields the same hash, so the checks recompute it and
    /// compare; changing either the value or the stamp changes the hash.
    /// </summary>
    public static string Calc(float sum, float var) {
        string result = string.Empty;

        for (int i = 0; i < 2; ++i) {
            result += i + "BabsdSSuu" + (9 * i * sum) + "bache" + (var - 91 + (10 * i));
        }

        result = STools.sha1(result);

        return result;
    }

    /// <summary>
    /// Same scheme as the float overload, but it takes a string key in place of the value.
    /// </summary>
    public static string Calc(string key, float var) {
        string result = string.Empty;

        for (int i = 0; i < 2; ++i) {
            result += i + "BabsdSSuu" + 9 + key + "ACHE" + var + (10 * i);
        }

        result = STools.sha1(result);

        return result;
    }

    /// <summary>
    /// A zero deltaTime means time is stopped, so input and phases are skipped. Escape opens the
    /// menu in Starting when help is off, and otherwise restarts. Grounding is re-tested each frame
    /// by a linecast to groundCheck against the Ground layer, and the landing time is recorded on
    /// the frame contact begins.
    /// </summary>
    void Update() {
        // If we're in a time slowdown, do nothing
        if (Time.deltaTime == 0f) {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (currentThrowPhase == ThrowPhase.Starting && !Singleton<GameManager>.Instance.IsHelpOn()) {
                Singleton<GameManager>.Instance.EnableGameMenuWindow();
            } else {
                Singleton<GameManager>.Instance.RestartNow();
            }
        }

        bool wasGrounded = grounded;

        grounded = Physics2D.Linecast(transform.position, groundCheck.position, 1 << LayerMask.NameToLayer("Ground"));

        if (wasGrounded != grounded) {
            // We've either jumped or landed.
            if (grounded) {
                groundedPosition = transform.position;
                groundedTime = Time.time;
            }
        }

        if (currentThrowPhase == ThrowPhase.Starting) {
            UpdateStarting();
        } else if (currentThrowPhase == ThrowPhase.Running) {
            UpdateRunning();
        } else if (currentThrowPhase == ThrowPhase.Aiming) {
            UpdateAiming();
        }
    }

    /// <summary>
    /// While the animator is still, the angle follows a triangle wave. dt = Time.time / 2 + 0.5, so
    /// t = 1 s gives 80°, t = 1.5 s gives 45°, t = 2 s gives 10°, and t = 3 s gives 80° again: a
    /// 10–80° sweep with a 2 s period.
    /// </summary>
    void UpdateStarting() {
        if (runAnimator.speed == 0f) {
            // Cook the javelin (look up and change angle).
            // Calculate current angle here.
            float dt = Time.time / 2f - lastStepSoundPlayTime / 2f + 0.5f;
            int percentsInt = (int)(dt * 100f) % 100;
            float percents = Mathf.Abs(percentsInt - 50) / 50f;

            float javelinAngle = 10f + 70f * percents;

            javelin.transform.localEulerAngles =
                new Vector3(0f, 0f, javelinAngle);

            javelin.transform.localPosition = Vector3.zero;
        }
        else {
            // Switch to running phase.
            currentThrowPhase = ThrowPhase.Running;

            throwButtonPressed = false;

            Singleton<GameManager>.Instance.GetCurrentThrowRecord().javelinAngle =
                javelin.transform.localEulerAngles.z;

            gameMenuButton.SetActive(false);
            Singleton<GameManager>.Instance.DisableStartingButtons();
            Singleton<GameManager>.Instance.EnableRestartButton();
            Singleton<GameManager>.Instance.restarted = false;
            Singleton<GameManager>.Instance.LockScreenRotation();
        }

        // Keeps the shoe animation on the same normalized time as the body animation every frame.
        AnimatorStateInfo animatorInfo = runAnimator.GetCurrentAnimatorStateInfo(0);

        shoesRunAnimator.Play(0, 0, animatorInfo.normalizedTime);
    }

    /// <summary>
    /// Step sounds are spaced 1 / (animator speed * 1.5) apart; an animator speed of 4 gives about
    /// 0.167 s. A step sound is loud if a successful step fell within that same interval, and
    /// silent otherwise.
    /// </summary>
    void UpdateRunning() {
        float speedMult = runAnimator.speed * 1.5f;

        if (speedMult > 0f) {
            float stepDeltaTime = 1f / speedMult;

            if (Time.time - lastStepSoundPlayTime > stepDeltaTime && grounded) {
                if (Time.time - lastRunningSuccessTime < stepDeltaTime) {
                    audio.PlayOneShot(STools.RandomSelect<AudioClip>(loudStepSounds)); 
                }
                else {
                    audio.PlayOneShot(STools.RandomSelect<AudioClip>(silentStepSounds));
                }

                lastStepSoundPlayTime = Time.time;
            }
        }

        // && binds tighter than ||, so this reads (Space down and not simulating) or
        // throwButtonPressed, all while controls are not being adjusted.
        if (!Singleton<GameManager>.Instance.adjustingControls &&
            (Input.GetKeyDown(KeyCode.Space) && simulatedThrow == null || throwButtonPressed)) {
            throwButtonPressed = false;

            throwButtonSprite.color = Singleton<GameManager>.Instance.selectedButtonColor;

            throwAimError = transform.position.x - throwStartLine.transform.position.x;

            ThrowRecord tr = Singleton<GameManager>.Instance.GetCurrentThrowRecord();
            tr.aimError = throwAimError;

            // Setting transform.parent keeps the world position, so the javelin's local offset
            // under the aiming hand is saved below. It is then lerped back to zero.
            javelin.transform.parent = javelingAttachPointAiming.transform;

            // Start aiming phase.
            currentThrowPhase = ThrowPhase.Aiming;
            runAnimator.gameObject.SetActive(false);
            shoesRunAnimator.gameObject.SetActive(false);
            aimVisualization.gameObject.SetActive(true);

            // The slide loop's volume follows the player's speed in UpdateAiming.
            int soundIndex = UnityEngine.Random.Range(0, slidingSounds.Length);

            audio.loop = true;
            audio.clip = slidingSounds[soundIndex];
            audio.Play();

            javelinThrowPos = javelin.transform.localPosition;
            javelinThrowTime = Time.time;
        }
        else {
            javelin.transform.localPosition = Vector3.zero;
        }

        if (Time.time - lastRunSpeedLogTime > 0.1f) {
            lastRunSpeedLogTime = Time.time;
        }

        AnimatorStateInfo animatorInfo = runAnimator.GetCurrentAnimatorStateInfo(0);
        shoesRunAnimator.Play(0, 0, animatorInfo.normalizedTime);
    }

    /// <summary>
    /// Slide volume is speed / 9, capped at 1, so 4.5 m/s gives 0.5. currentRunSpeed is frozen here
    /// because FixedUpdate samples it only in Running or Starting, so it holds the speed at the
    /// throw press.
    /// </summary>
    void UpdateAiming() {
        audio.volume = Mathf.Min(1f, rigidbody2D.velocity.magnitude / 9f);

        if (!Singleton<GameManager>.Instance.adjustingControls) {
            if (Input.GetKeyUp(KeyCode.Space) && simulatedThrow == null || throwButtonReleased) {
                throwButtonReleased = false;
                
                throwButtonSprite.color = Singleton<GameManager>.Instance.enabledButtonColor;
                
                float javelinThrowSpeed;
                javelinThrowSpeed = runToThrowSpeedFactor * currentRunSpeed +
                    staticThrowSpeed;

                float superSkillToUse = superSkill;
                if (Calc(superSkill, ssut) != sss) {
                    superSkillToUse = 0f;
                }
                // Skill above 700 is compressed: 1000 gives d = 400, which becomes 100 * sqrt(4) =
                // 200, for a total of 800. Then 800 / 8 = 100, sqrt gives 10, times 0.01 gives
                // 0.1, and the multiplier is 1.0. A skill of 200 stays 200 and gives 0.9 + 0.05 =
                // 0.95.
                float break1 = 600f;
                float break2 = 100f;
                if (superSkillToUse > (break1 + break2)) {
                    float d = superSkillToUse - break1;
                    d = break2 * Mathf.Sqrt((d / break2));

                    superSkillToUse = break1 + d;
                }
                superSkillToUse /= 8f;

                superSkillToUse = Mathf.Sqrt(superSkillToUse) * 0.01f;

                javelinThrowSpeed *= (0.9f + superSkillToUse);

                if (rageThrow) {
                    float rageFactor = Mathf.Lerp(maxRageFactor, minRageFactor,
                                                  javelinThrowSpeed / minRageFactorThrowSpeed);

                    javelinThrowSpeed *= rageFactor;
                    rageParticleSystem.Stop();
                }

                javelinThrowSpeed *= javelin.throwSpeedFactor;

                // Soft cap: excess speed above greatThrowSpeed beyond 3 becomes 3 * sqrt(excess /
                // 3). An excess of 12 becomes 6, while an excess of 3 or less is kept.
                if (javelinThrowSpeed > greatThrowSpeed) {
                    float dt = javelinThrowSpeed - greatThrowSpeed;

                    if (dt > 3f) {
                        dt = 3f * Mathf.Sqrt((dt / 3f));

                        javelinThrowSpeed = greatThrowSpeed + dt;
                    }
                }

                if (constantTestThrowSpeed != 0f) {
                    javelinThrowSpeed = constantTestThrowSpeed;
                }

                // For a javelin rotated only about z by θ, the inverse transform of world right is
                // (cos θ, −sin θ). Negating y gives (cos θ, sin θ), the direction it points, so
                // 45° gives (0.707, 0.707).
                Vector3 pointingDirVect = javelin.transform.InverseTransformDirection(Vector3.right);
                Vector2 throwDir = new Vector2(pointingDirVect.x, -pointingDirVect.y).normalized;
                Vector2 throwVel = javelinThrowSpeed * throwDir;

                ThrowRecord tr = Singleton<GameManager>.Instance.GetCurrentThrowRecord();
                tr.throwPosition = transform.position;
                tr.throwJavelinPosition = javelin.transform.localPosition;
                tr.throwJavelinVelocity = throwVel;
                tr.throwRunSpeed = currentRunSpeed;
                tr.weighedAvgRunSpeed = weighedAvgRunSpeed;
                
                // Detached before its physics starts so it flies free of the player's hand.
                javelin.transform.parent = null;

                // Fire javelin!
                javelin.InitPhysics();

                javelin.gameObject.rigidbody2D.velocity = throwVel;
                
                javelin.SetThrowAimError(throwAimError);

                float javThrowSpeed = throwVel.magnitude;
                // The thrower stops dead at release.
                rigidbody2D.velocity = Vector2.zero;

                // Start throwing phase.
                currentThrowPhase = ThrowPhase.Throwing;
                aimVisualization.gameObject.SetActive(false);
                throwVisualization.gameObject.SetActive(true);

                audio.Stop();

                GA.API.Design.NewEvent("Throw:Start", throwAimError);

                HideTouchControlButtons();

                if (javThrowSpeed > hyperThrowVelocityLimit || rageThrow) {
                    audio.PlayOneShot(STools.RandomSelect<AudioClip>(hyperThrowGrunts));
                }
                else if (javThrowSpeed > superThrowVelocityLimit) {
                    audio.PlayOneShot(STools.RandomSelect<AudioClip>(superThrowGrunts));
                }
                else if (javThrowSpeed > fairThrowVelocityLimit) {
                    audio.PlayOneShot(STools.RandomSelect<AudioClip>(fairThrowGrunts));
                }
                else {
                    audio.PlayOneShot(STools.RandomSelect<AudioClip>(poorThrowGrunts));
                }

                // Skips the javelin slide below, since the javelin now moves under physics.
                return;
            }
        }

        // Slides the javelin from its position at the throw press to the aiming hand's origin over
        // 0.15 s; at 0.075 s it is halfway.
        float lerpDuration = 0.15f;

        float lerpPercentage = (Time.time - javelinThrowTime) / lerpDuration;

        if (lerpPercentage > 1f) {
            lerpPercentage = 1f;
        }

        javelin.transform.localPosition = Vector3.Lerp(javelinThrowPos,
            Vector3.zero, lerpPercentage);
    }

    /// <summary>
    /// Also tells GameManager to disable its starting buttons.
    /// </summary>
    public void HideTouchControlButtons() {
        rightStepButton.gameObject.SetActive(false);
        leftStepButton.gameObject.SetActive(false);
        throwButton.gameObject.SetActive(false);

        Singleton<GameManager>.Instance.DisableStartingButtons();
    }

    /// <summary>
    /// Reactivates the three buttons and paints all of them in the enabled colour.
    /// </summary>
    public void ShowTouchControlButtons() {
        rightStepButton.gameObject.SetActive(true);
        leftStepButton.gameObject.SetActive(true);
        throwButton.gameObject.SetActive(true);

        throwButtonSprite.color = Singleton<GameManager>.Instance.enabledButtonColor;
        rightStepButtonSprite.color = Singleton<GameManager>.Instance.enabledButtonColor;
        leftStepButtonSprite.color = Singleton<GameManager>.Instance.enabledButtonColor;
    }

    /// <summary>
    /// First waits 0.8 s, then waits for the swinging javelin to come within 1° of the recorded
    /// angle. It snaps the javelin to that angle and starts with a random foot. Afterward, each
    /// tap, the throw press and the release fire on the frame closest to the target: the current
    /// frame is used when it is nearer than the next frame would be.
    /// </summary>
    void SimulateInput() {
        if (simulationStartTime == 0f) {
            simulationStartTime = Time.time;
        }

        if (simulationNextSuccessFoot == Foot.Any) {
            if (Time.time - simulationStartTime > 0.8f) {
                if (Mathf.Abs(javelin.transform.localEulerAngles.z - simulatedThrow.jAngle) < 1f) {
                    Vector3 corrEuler = javelin.transform.localEulerAngles;
                    corrEuler.z = simulatedThrow.jAngle;
                    javelin.transform.localEulerAngles = corrEuler;

                    Foot startingFoot = (Foot)UnityEngine.Random.Range((int)Foot.Right, (int)Foot.Left + 1);

                    SimulateStep(startingFoot);
                }
            }
        } else {
            // Check if we're at the time to start the next step
            if (simulationTapIndex < simulatedThrow.tapTimes.Length) {
                // Tap times are measured from runStartTime, which FixedUpdate sets on the first
                // successful step. Example: target 0.5 s, elapsed 0.495 s, deltaTime 0.02: 0.005
                // now against 0.015 next, so the step fires now.
                float timeStraight = Mathf.Abs(Time.time - runStartTime - simulatedThrow.tapTimes[simulationTapIndex]);
                float timeNext = Mathf.Abs(Time.time + Time.deltaTime - runStartTime - simulatedThrow.tapTimes[simulationTapIndex]);

                if (timeStraight < timeNext) {
                    SimulateStep(simulationNextSuccessFoot);

                    simulationTapIndex++;
                }
            }

            if (!simulationThrowbuttonPressed) {
                // The press targets the recorded aimError; the next frame's position is predicted
                // from the current x velocity.
                float distanceStraight = Mathf.Abs(transform.position.x - throwStartLine.transform.position.x - simulatedThrow.aimError);
                float distanceNext = Mathf.Abs(transform.position.x +
                                               rigidbody2D.velocity.x * Time.deltaTime - throwStartLine.transform.position.x -
                                               simulatedThrow.aimError);

                // As a fallback, the throw is pressed 1 s after the last recorded tap (or the first
                // step, when no tap was recorded), and it is released after 1.5 s.
                if (distanceStraight < distanceNext ||
                    simulationTapIndex == simulatedThrow.tapTimes.Length && Time.time - runStartTime - (simulationTapIndex > 0 ? simulatedThrow.tapTimes[simulationTapIndex - 1] : 0f) > 1f) {
                    throwButtonPressed = true;
                    simulationThrowbuttonPressed = true;
                }
            }

            if (simulationThrowbuttonPressed && !simulationThrowbuttonReleased) {
                // The release targets the recorded x position of the thrower, with the same
                // predicted-next-frame comparison.
                float distanceStraight = Mathf.Abs(transform.position.x - simulatedThrow.throwPosition);
                float distanceNext = Mathf.Abs(transform.position.x + 
                                               rigidbody2D.velocity.x * Time.deltaTime - simulatedThrow.throwPosition);

                if (distanceStraight < distanceNext || simulationTapIndex == simulatedThrow.tapTimes.Length && 
                    Time.time - runStartTime - (simulationTapIndex > 0 ? simulatedThrow.tapTimes[simulationTapIndex - 1] : 0f) > 1.5f) {
                    throwButtonReleased = true;
                    simulationThrowbuttonReleased = true;
                }
            }
        }
    }

    /// <summary>
    /// Sets the step flag that FixedUpdate reads later in the same call, and makes the other foot
    /// the next one to tap. Foot.Any is refused with an error log.
    /// </summary>
    void SimulateStep(Foot foot) {
        if (foot == Foot.Right) {
            rightStepButtonPressed = true;
            simulationNextSuccessFoot = Foot.Left;
        } else if (foot == Foot.Left) {
            leftStepButtonPressed = true;
            simulationNextSuccessFoot = Foot.Right;
        } else {
            Debug.LogError("PlayerControl::SimulateStep - can not simulate step with " + foot + " foot!");
        }
    }

    /// <summary>
    /// The Horizontal axis feeds h only without a simulation. Step flags override it, and right
    /// wins if both are set because it is checked last. Adjusting controls zeroes h, but the flags
    /// are still cleared.
    /// </summary>
    void FixedUpdate() {
        float h = 0f;
        if (simulatedThrow == null) {
            h = Input.GetAxis("Horizontal");
        }

        float dt = Time.deltaTime;
        float dp = transform.position.x - previousPosition.x;
        float speed = 0f;

        if (simulatedThrow != null) {
            SimulateInput();
        }

        if (leftStepButtonPressed) {
            h = -1f;
            leftStepButtonPressed = false;
        }
        if (rightStepButtonPressed) {
            h = 1f;
            rightStepButtonPressed = false;
        }
      
        if (Singleton<GameManager>.Instance.adjustingControls) {
            h = 0f;
        }

        // Samples speed, drives the animator and updates the average only when time is running.
        // The throw button turns from gray to enabled once, within 20 units of throwLine.
        if (currentThrowPhase == ThrowPhase.Running || currentThrowPhase == ThrowPhase.Starting) {
            if (dt > 0f) {
                speed = rigidbody2D.velocity.x;
                currentRunSpeed = speed;

                lastDP = dp;
                lastDT = dt;

                runAnimator.speed = speed / runAnimationCycleMeters;

                // Set last position.
                previousPosition = transform.position;

                weighedAvgRunSpeed = 0.85f * weighedAvgRunSpeed +
                    0.15f * (
                        ((transform.position - posLastFrame).magnitude) / Time.deltaTime);

                posLastFrame = transform.position;
            }

            // Enable throw button when near throw line.
            float areaLength = 20f;
            if (Mathf.Abs(throwLine.transform.position.x - transform.position.x) < areaLength &&
                throwButtonGray) {
                throwButtonSprite.color = Singleton<GameManager>.Instance.enabledButtonColor;
                throwButtonGray = false;
            }

            // stepTime starts at zero on every call. It is set only when h matches the expected
            // foot, or either foot before the first step, so a wrong-foot tap is consumed with no
            // effect.
            float stepTime = 0f;

            if (stepTime == 0f && h != 0f) {
                if (nextEffortFoot == Foot.Any) {
                    stepTime = Time.time;
                } else if (nextEffortFoot == Foot.Left && h < 0f) {
                    stepTime = Time.time;
                } else if (nextEffortFoot == Foot.Right && h > 0f) {
                    stepTime = Time.time;
                }
            }

            // jumpOffset is the time since landing. At 0.2 s the direction is (1.2, 0.5) and the
            // strength is 0.8; at 1.5 s the strength is held at its 0.3 floor.
            if (stepTime != 0f && grounded && dt > 0f) {
                float jumpOffset = stepTime - groundedTime;

                Vector2 forceDir = new Vector2(1f + jumpOffset, 0.5f);

                if (forceDir.x < 0f) {
                    forceDir.x = 0f;
                }
                
                float percent = 1f - Mathf.Abs(jumpOffset);

                if (percent < 0.3f) {
                    percent = 0.3f;
                }

                // The push shrinks with speed: at 4 m/s it is halved. With moveForce 365, speed 0,
                // strength 1 and basic shoes, the impulse magnitude is about 365 * 0.017 * 1.01 ≈
                // 6.3.
                Vector2 accelForce = forceDir.normalized * percent * moveForce / (1 + speed / 2f);

                accelForce = 0.017f * accelForce * currentShoeRunImproveFactor;

                rigidbody2D.AddForce(accelForce, ForceMode2D.Impulse);

                // Next time should be with the opposite foot.
                if (nextEffortFoot == Foot.Any) {
                    if (h < 0f) {
                        nextEffortFoot = Foot.Right;

                        rightStepButtonSprite.color = Singleton<GameManager>.Instance.enabledButtonColor;
                        leftStepButtonSprite.color = Singleton<GameManager>.Instance.disabledButtonColor;
                    } else {
                        nextEffortFoot = Foot.Left;

                        rightStepButtonSprite.color = Singleton<GameManager>.Instance.disabledButtonColor;
                        leftStepButtonSprite.color = Singleton<GameManager>.Instance.enabledButtonColor;
                    }
                } else if (nextEffortFoot == Foot.Right) {
                    nextEffortFoot = Foot.Left;

                    rightStepButtonSprite.color = Singleton<GameManager>.Instance.disabledButtonColor;
                    leftStepButtonSprite.color = Singleton<GameManager>.Instance.enabledButtonColor;
                } else {
                    nextEffortFoot = Foot.Right;

                    rightStepButtonSprite.color = Singleton<GameManager>.Instance.enabledButtonColor;
                    leftStepButtonSprite.color = Singleton<GameManager>.Instance.disabledButtonColor;
                }

                // Blocks another step until Update's linecast sees ground again, even if
                // FixedUpdate runs several times before the next Update.
                grounded = false;

                // The first step only starts the run clock, so runSuccessTaps holds the later
                // steps keyed by seconds since that start. This matches replay, where the first
                // foot is chosen without a recorded time.
                if (lastRunningSuccessTime == 0f) {
                    runStartTime = Time.time;
                }
                else {
                    Singleton<GameManager>.Instance.GetCurrentThrowRecord().runSuccessTaps[Time.time - runStartTime] =
                        lastStepButtonPressPosition;
                }
                lastRunningSuccessTime = stepTime;
                stepTime = 0f;
            }
        }
    }

    /// <summary>
    /// Mirrors the sprite by negating the x scale; facingRight tracks the result.
    /// </summary>
    void Flip() {
		// Switch the way the player is labelled as facing.
		facingRight = !facingRight;

		// Multiply the player's x local scale by -1.
		Vector3 theScale = transform.localScale;
		theScale.x *= -1;
		transform.localScale = theScale;
    }

    /// <summary>
    /// Scores are compared as read from GameManager: the first entry of CurrentCompetitionTop, or
    /// CSM when that list is empty. The shout comes after 0.3 s.
    /// </summary>
    public void OnJavelinLanded(float resultMeters) {
        GameManager gm = Singleton<GameManager>.Instance;

            // A happy shout plays when the result beats the top score, or beats CSM when the list
            // is empty, in every mode.
            if (gm.CurrentCompetitionTop.Count == 0 && resultMeters > gm.CSM ||
                gm.CurrentCompetitionTop.Count > 0 && resultMeters > gm.CurrentCompetitionTop.GetScore(0).Value) {
                StartCoroutine(HappyShoutRoutine(0.3f));
            }
    }
    
    /// <summary>
    /// Stops whatever clip the player's AudioSource is playing before the happy grunt.
    /// </summary>
    IEnumerator HappyShoutRoutine(float shoutDelay) {
        yield return new WaitForSeconds(shoutDelay);

        audio.Stop();
        audio.PlayOneShot(STools.RandomSelect<AudioClip>(happyGrunts));
    }
}
