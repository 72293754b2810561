/*
 * Animates an object in its parent's local 2D space. A hover center either drifts at a set speed
 * or eases toward a target point, and looping animation curves add a position offset, a rotation
 * offset and a scale factor on top. Each loop length is picked at random between its minimum and
 * maximum seconds, and each phase is counted from the last time the component was enabled. There
 * are two hover amplitudes, one for moving and one for standing still; FixedUpdate swaps between
 * them only when both give nearly the same position. Reaching a target sends OnHoverTargetReached
 * to the object.
 */
using UnityEngine;

public class SimpleObjectMover : MonoBehaviour {
    /// <summary>
    /// A zero value means no target, so the local origin itself cannot be used as a target.
    /// </summary>
    public Vector2 hoverTargetPosition = Vector2.zero;
    /// <summary>
    /// Seconds allowed to reach a target, counted from the first FixedUpdate that sees it.
    /// </summary>
    public float targetHoverTime = 1f;

    public Vector2 speed = Vector2.zero;
    public Vector2 hoverVectorMoving = Vector2.zero;
    public Vector2 hoverVectorStationary = Vector2.zero;
    public AnimationCurve hoverXPositionOverTime;
    public AnimationCurve hoverYPositionOverTime;
    public AnimationCurve hoverRotationOverTime;

    public float hoverAnimationXSecondsMax;
    public float hoverAnimationXSecondsMin;
    public float hoverAnimationYSecondsMax;
    public float hoverAnimationYSecondsMin;
    public float hoverAnimationRSecondsMax;
    public float hoverAnimationRSecondsMin;

    public AnimationCurve scaleOverTime;
    public float scaleAnimationSecondsMin;
    public float scaleAnimationSecondsMax;

    public bool syncHoverAnimPhases;
    public bool startHoverAnimFromRandomPhase;

    /// <summary>
    /// FixedUpdate writes transform.localPosition from this point every step, so outside moves are
    /// lost unless UpdateHoverCenterPosition is called.
    /// </summary>
    Vector2 hoverCenterPosition = Vector2.zero;
    float hoverCenterRotation = 0f;

    Vector3 originalScale;

    /// <summary>
    /// SmoothDamp velocity, carried from one step to the next.
    /// </summary>
    float currentTargetingSpeed;

    float hoverAnimationPhaseX = 0f;
    float hoverAnimationPhaseY = 0f;
    float hoverAnimationPhaseR = 0f;

    float hoverAnimationLengthX = 0f;
    float hoverAnimationLengthY = 0f;
    float hoverAnimationLengthR = 0f;

    /// <summary>
    /// Offsets in seconds, so the hover loops of different objects start at different points.
    /// </summary>
    float hoverAnimationRandomStartPhaseX = 0f;
    float hoverAnimationRandomStartPhaseY = 0f;

    float scaleAnimationLength = 0f;
    float scaleAnimationPhase = 0f;

    float enableTime = 0f;
    float targetHoverStartTime = 0f;

    Vector2 currentlyUsedHoverVector;

    /// <summary>
    /// Stops drift and clears any target. Unity also calls a method with this name in the editor
    /// when the component is reset.
    /// </summary>
    public void Reset(){
        speed = Vector2.zero;
        hoverTargetPosition = Vector2.zero;
    }

    public void UpdateHoverCenterPosition(){
        hoverCenterPosition = transform.localPosition;
        // Stores the quaternion's raw z component, not an angle; UpdateRotation adds the curve
        // value to it in the same way.
        hoverCenterRotation = transform.localRotation.z;
    }

	void Awake () {
        originalScale = transform.localScale;
        enableTime = Time.time;

        // Awake runs before the first OnEnable, so the scale loop length is already known there.
        if (scaleAnimationSecondsMax > 0f)
            scaleAnimationLength = Random.Range(scaleAnimationSecondsMin, scaleAnimationSecondsMax);
        if (scaleAnimationLength > 0f)
            UpdateScale();
    }

	// Use this for initialization
	void Start () {
        UpdateHoverCenterPosition();

        // Hover loops get lengths only when some amplitude is non-zero; otherwise both lengths
        // stay 0 and FixedUpdate adds no hover offset.
        if (hoverVectorMoving.magnitude != 0f || hoverVectorStationary.magnitude != 0f){
    		hoverAnimationLengthX = Random.Range(hoverAnimationXSecondsMin, hoverAnimationXSecondsMax);
    		hoverAnimationLengthY = Random.Range(hoverAnimationYSecondsMin, hoverAnimationYSecondsMax);

            if (startHoverAnimFromRandomPhase){
                hoverAnimationRandomStartPhaseX = Random.Range(0f, hoverAnimationLengthX);
                hoverAnimationRandomStartPhaseY = Random.Range(0f, hoverAnimationLengthY);
            }

            // Start runs after the first OnEnable, so this replaces the vector OnEnable chose.
            currentlyUsedHoverVector = hoverVectorStationary;
        }
		if (hoverAnimationRSecondsMax > 0f)
			hoverAnimationLengthR = Random.Range(hoverAnimationRSecondsMin, hoverAnimationRSecondsMax);

    }

    void OnEnable(){
        // Restarting the clock puts every loop back at phase 0, plus the random start offsets for
        // X and Y.
        enableTime = Time.time;

        targetHoverStartTime = 0f;

        hoverAnimationPhaseX = 0f;
        hoverAnimationPhaseY = 0f;
        hoverAnimationPhaseR = 0f;
        scaleAnimationPhase = 0f;

        // Any non-zero speed counts as moving.
        if (speed != Vector2.zero){
            currentlyUsedHoverVector = hoverVectorMoving;
        } else {
            currentlyUsedHoverVector = hoverVectorStationary;
        }

        if (scaleAnimationLength > 0f)
            UpdateScale();
    }

	void FixedUpdate () {
        bool targetReached = false;

        if (hoverTargetPosition != Vector2.zero){
        	// A value of 0 means timing has not started for the current target.
        	if (targetHoverStartTime == 0f)
            	targetHoverStartTime = Time.time;
            
            Vector2 targetV = hoverTargetPosition;

            Vector2 diff = (targetV - hoverCenterPosition);
            float diffL = diff.magnitude;
            // Seconds left before the deadline. The value shrinks each step, so the easing
            // tightens as time runs out, and it goes below zero once the deadline passes.
            float tTime = targetHoverTime - (Time.time - targetHoverStartTime);

            // The SmoothDamp result is the distance to move this step, taken along diff.
            float moveAmountf = Mathf.SmoothDamp(0, diffL, ref currentTargetingSpeed, tTime);
            Vector2 moveAmount = moveAmountf * diff.normalized;

            if (Time.deltaTime > 0)
                speed = moveAmount / Time.deltaTime;

            hoverCenterPosition += moveAmount;

        	// Arrival is within about 0.22 units (squared distance under 0.05). Target and speed
        	// are then cleared, so later steps do not drift.
        	if ((hoverTargetPosition - hoverCenterPosition).sqrMagnitude < 0.05f){
            	hoverTargetPosition = Vector2.zero;
            	speed = Vector2.zero;
            	targetReached = true;
            	targetHoverStartTime = 0f;
        	}
        } else {
            // With no target the object drifts, which is no movement when speed is zero.
            hoverCenterPosition += (speed * Time.deltaTime);
        }

        float x = hoverCenterPosition.x;
        float y = hoverCenterPosition.y;

        if (hoverAnimationLengthX != 0f || hoverAnimationLengthY != 0f){
            // The phase runs 0..1 and loops every length seconds, counted from enable time plus a
            // random offset; an axis with no length stays at phase 0.
            hoverAnimationPhaseX = hoverAnimationLengthX == 0f ? 0f : nfmod(Time.time + hoverAnimationRandomStartPhaseX - enableTime, hoverAnimationLengthX) / hoverAnimationLengthX;

            // With sync on, Y reuses X's phase and so follows X's loop length.
            if (syncHoverAnimPhases){
                hoverAnimationPhaseY = hoverAnimationPhaseX;
            } else {
                hoverAnimationPhaseY = hoverAnimationLengthY == 0f ? 0f : nfmod(Time.time + hoverAnimationRandomStartPhaseY - enableTime, hoverAnimationLengthY) / hoverAnimationLengthY;
            }

        	x += currentlyUsedHoverVector.x * hoverXPositionOverTime.Evaluate(hoverAnimationPhaseX);
    		y += currentlyUsedHoverVector.y * hoverYPositionOverTime.Evaluate(hoverAnimationPhaseY);
        	if (hoverVectorMoving != hoverVectorStationary){ //this could be speeded up by not evaluating them again here, but utilizing the computation done above
            	if (speed.sqrMagnitude > 0f && currentlyUsedHoverVector != hoverVectorMoving){ //moving, but is still using hoverStationaryVector
                    float xx = hoverCenterPosition.x + hoverVectorMoving.x * hoverXPositionOverTime.Evaluate(hoverAnimationPhaseX);
                    float yy = hoverCenterPosition.y + hoverVectorMoving.y * hoverYPositionOverTime.Evaluate(hoverAnimationPhaseY);
                    // The switch happens only when the other amplitude would place the object
                    // within 0.05 units of its current spot on both axes, so there is no visible
                    // jump.
                    if (Mathf.Abs(x - xx) < 0.05f && Mathf.Abs(y - yy) < 0.05f){
                        currentlyUsedHoverVector = hoverVectorMoving;
                    }
            	} else if (speed.x == 0f && speed.y == 0f && currentlyUsedHoverVector == hoverVectorMoving) {
                    float xx = hoverCenterPosition.x + hoverVectorStationary.x * hoverXPositionOverTime.Evaluate(hoverAnimationPhaseX);
                    float yy = hoverCenterPosition.y + hoverVectorStationary.y * hoverYPositionOverTime.Evaluate(hoverAnimationPhaseY);
                    if (Mathf.Abs(x - xx) < 0.05f && Mathf.Abs(y - yy) < 0.05f){//not moving, but is still using hoverMovingVector
                        currentlyUsedHoverVector = hoverVectorStationary;
                	}
            	}
        	}
        }

        // Only x and y are driven; z is kept.
        transform.localPosition = new Vector3(x, y, transform.localPosition.z);

    	if (hoverAnimationLengthR > 0f)
        		UpdateRotation();
        		
    	if (scaleAnimationLength > 0f)
    		UpdateScale();

        if(targetReached){
            targetHoverStartTime = 0f;
            // DontRequireReceiver lets the message go out even when no component handles it.
            gameObject.SendMessage("OnHoverTargetReached", SendMessageOptions.DontRequireReceiver);
        }
    }

    void UpdateRotation(){
        // The rotation loop ignores the random start offsets and the sync setting.
        hoverAnimationPhaseR = nfmod(Time.time - enableTime, hoverAnimationLengthR) / hoverAnimationLengthR;

        Quaternion newRot = transform.localRotation;
        newRot.z = hoverCenterRotation + hoverRotationOverTime.Evaluate(hoverAnimationPhaseR);

        transform.localRotation = newRot;
    }

    void UpdateScale(){
        scaleAnimationPhase = nfmod(Time.time - enableTime, scaleAnimationLength) / scaleAnimationLength;

        float scaler = scaleOverTime.Evaluate(scaleAnimationPhase);
        // Scales uniformly from the size captured in Awake, so a curve value of 1 means the
        // original size.
        transform.localScale = new Vector3(scaler * originalScale.x, scaler * originalScale.y, scaler * originalScale.z);
    }

    /// <summary>
    /// Floored modulo: for positive b the result lies in [0, b) even when a is negative, e.g.
    /// nfmod(7, 3) = 1 and nfmod(-1, 3) = 2.
    /// </summary>
    float nfmod(float a,float b)
    {
        return a - b * Mathf.Floor(a / b);
    }
}
