/*
 * Spawns one hamster prefab at a time as a child of this transform and lets EasyTouch gestures
 * move, scale and rotate it. ShowHamster runs a coroutine that shrinks away the previous hamster
 * and resets zoom, yaw and twist. On the first call only it waits 2 seconds, then it instantiates
 * the prefab, records its adjusted pose as the identity pose and grows it in with DOTween.
 * One-finger drags move this parent transform; pinch, two-finger drag and twist change the
 * hamster's own scale and rotation relative to the identity pose. The flags twoFingersDown and
 * dragWasInterrupted keep a one-finger drag from translating once a multi-finger gesture joins it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using HedgehogTeam.EasyTouch;

/// <summary>
/// Detailview with EasyTouch interaction
/// </summary>
public class HamsterGesturePoser : MonoBehaviour
{
    /// <summary>
    /// Multiplies the prefab's own localScale rather than replacing it, so a prefab at (2,2,2)
    /// becomes (0.2,0.2,0.2).
    /// </summary>
    [SerializeField] float hamsterScale = 0.1f; // factor for global resize of all hamsters
    [SerializeField] Vector3 hamsterOrientation = new Vector3(0,65,0);
    /// <summary>
    /// Bounds for currentZoom, a multiplier on the identity scale, not an absolute scale.
    /// </summary>
    [SerializeField] private float maxScale = 3.0f;
    [SerializeField] private float minScale = 0.25f;
    [SerializeField] private float maxPitch = 65f;
    [SerializeField] private float zoomSpeed = 0.1f;
    /// <summary>
    /// Turns horizontal two-finger movement into degrees of yaw.
    /// </summary>
    [SerializeField] private float yawPitchSpeed = 0.25f;

    [SerializeField] private Camera cam;
    [SerializeField] GameObject[] hamsterPrefabs;
    GameObject hamsterGO;
    HamsterTalk talkComp;
    bool twoFingersDown = false;
    /// <summary>
    /// Set by pinch or two-finger drag and cleared only at the next drag start, so the rest of that
    /// one-finger drag no longer translates.
    /// </summary>
    bool dragWasInterrupted = false;
    /// <summary>
    /// Offset between the touch's world point and the parent position at drag start, so the parent
    /// keeps its grab offset instead of jumping under the finger.
    /// </summary>
    Vector3 dragDeltaPos = Vector3.zero;
    Vector3 drag2DeltaPos = Vector3.zero;
    float currentZoom = 1f;
    /// <summary>
    /// Used by IsVisible; Start takes it from this object's children, and each spawn replaces it
    /// with the new hamster's renderer.
    /// </summary>
    Renderer myRenderer;
    bool isFirstTime = true;
    /// <summary>
    /// Pose captured after hamsterScale and hamsterOrientation are applied; zoom and rotation are
    /// always computed from it, so they never compound.
    /// </summary>
    Quaternion hamsterIdentRot;
    Vector3 hamsterIdentScale;
    float currentYaw = 0;
    float currentRotationZ = 0;

    
    void Start()
    {
        myRenderer = GetComponentInChildren<Renderer>();
        if (cam == null)
        {
            cam = Camera.main;
        }
    }

    /// <summary>
    /// Add a clone of the prefab at the given index
    /// </summary>
    public void ShowHamster(int idx)
    {
        // Cancels a pending delayed spawn, so quick repeated calls end with only the last index
        // shown.
        StopAllCoroutines();
        // With a delay of 0 the coroutine never yields, so the new hamster exists before
        // ShowHamster returns.
        StartCoroutine(ShowHamstersDelayed(idx, isFirstTime ? 2f : 0f));
        isFirstTime = false;
    }

    IEnumerator ShowHamstersDelayed(int idx, float delay)
    {
        // Runs before the wait, so the old hamster shrinks away during the first-call delay.
        ClearCurrentHamster();

        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        // idx must be a valid index into hamsterPrefabs.
        GameObject resource = hamsterPrefabs[idx];
        hamsterGO = Instantiate(resource);
        myRenderer = hamsterGO.GetComponentInChildren<Renderer>();
        talkComp = hamsterGO.GetComponentInChildren<HamsterTalk>();
        if(talkComp != null)
        {
            talkComp.PlayRandomSpecials = true;
        }

        // Add to parent-marker
        hamsterGO.transform.parent = transform;
        // Places the hamster at the parent's origin, which is what one-finger drags move.
        hamsterGO.transform.localPosition = Vector3.zero;

        hamsterGO.transform.localScale *= hamsterScale;
        hamsterGO.transform.localRotation *= Quaternion.Euler(hamsterOrientation);

        hamsterIdentRot = hamsterGO.transform.localRotation;
        hamsterIdentScale = hamsterGO.transform.localScale;
        
        Vector3 identScale = hamsterGO.transform.localScale;
        // Starts from zero and tweens to the recorded scale over 0.5 seconds, so the hamster pops
        // in.
        hamsterGO.transform.localScale = Vector3.zero;
        hamsterGO.transform.DOScale(identScale, 0.5f)
        .SetEase(Ease.InBounce);

        // Any child NavMeshAgent is turned off so navigation does not move the posed hamster.
        NavMeshAgent agent = hamsterGO.GetComponentInChildren<NavMeshAgent>();
        if(agent != null)
        {
            agent.enabled = false;
        }
    }

    void ClearCurrentHamster()
    {
        // Resets the gesture state so the next hamster starts at its identity pose with zoom 1.
        currentYaw = 0f;
        currentRotationZ = 0f;
        currentZoom = 1f;

        if(hamsterGO != null)
        {
            // A local copy keeps the lambda pointed at this object after hamsterGO is reassigned.
            GameObject refGO = hamsterGO;
            refGO.transform.DOScale(0f, 0.5f)
            .OnComplete(()=> { Destroy(refGO); } );
            // Cleared at once, so gesture handlers ignore the hamster while it shrinks.
            hamsterGO = null;
        }
    }

    #region EasyTouch Handling

    void OnEnable ()
	{
        EasyTouch.On_TouchStart2Fingers += On_TouchStart2Fingers;
        EasyTouch.On_Cancel2Fingers += On_CancelFingers;
        EasyTouch.On_Cancel += On_CancelFingers;

        EasyTouch.On_Drag += On_Drag;
		EasyTouch.On_DragStart += On_DragStart;

		EasyTouch.On_PinchIn += On_PinchIn;
		EasyTouch.On_PinchOut += On_PinchOut;
        EasyTouch.On_PinchEnd += On_CancelFingers;

		EasyTouch.On_Drag2Fingers += On_Drag2Fingers;
        EasyTouch.On_DragEnd2Fingers += On_CancelFingers;

        EasyTouch.On_Twist += On_Twist;
    }


    void UnsubscribeEvent()
    {
        EasyTouch.On_TouchStart2Fingers -= On_TouchStart2Fingers;
        EasyTouch.On_Cancel2Fingers -= On_CancelFingers;
        EasyTouch.On_Cancel -= On_CancelFingers;

        EasyTouch.On_Drag -= On_Drag;
		EasyTouch.On_DragStart -= On_DragStart;

		EasyTouch.On_PinchIn -= On_PinchIn;
		EasyTouch.On_PinchOut -= On_PinchOut;
        EasyTouch.On_PinchEnd -= On_CancelFingers;

		EasyTouch.On_Drag2Fingers -= On_Drag2Fingers;
        EasyTouch.On_DragEnd2Fingers -= On_CancelFingers;

        EasyTouch.On_Twist -= On_Twist;
    }

    /// <summary>
    /// Disabling also removes the hamster; unsubscribing again in OnDestroy is harmless because
    /// removing an absent delegate does nothing.
    /// </summary>
    void OnDisable()
    {
        ClearCurrentHamster();
        UnsubscribeEvent();
    }

    void OnDestroy()
    {
        UnsubscribeEvent();
    }


    // start drag with 2 fingers
    void On_TouchStart2Fingers(Gesture gesture)
    {
        twoFingersDown = true;
    }
    // cancel
    void On_CancelFingers(Gesture gesture)
    {
        twoFingersDown = false;
    }

    void On_DragStart(Gesture gesture)
    {
        if (hamsterGO == null) { return; }

        dragWasInterrupted = false;
        twoFingersDown = false; // remove state in case it was stuck
                                // calc startupoffset to make drag smoother
        if (twoFingersDown == false)    // block translate due to flying parent
        {
            // Projects the touch to a world point at the parent's depth; the difference from the
            // parent position is the grab offset.
            Vector3 dragVirtPos = gesture.GetTouchToWorldPoint(transform.position, cam);
            dragDeltaPos = dragVirtPos - transform.position;
        }
    }
    void On_Drag(Gesture gesture)
    {
        if (hamsterGO == null) { return; }

        // Input.touchCount also catches a second finger before any two-finger event has fired.
        if (dragWasInterrupted || twoFingersDown
            || Input.touchCount > 1) {
            // don't translate due to rotation
            return;
        }

        Vector3 originalPos = transform.position;

        Vector3 dragVirtPos = gesture.GetTouchToWorldPoint(transform.position, cam);
        transform.position = dragVirtPos - dragDeltaPos;

        // A move that takes the hamster's bounds fully out of the camera frustum is undone, so the
        // parent stays at its last visible position.
        if (!IsVisible())
        {
            transform.position = originalPos;
        }
    }


    void On_PinchIn(Gesture gesture)
    {
        HandlePinch(gesture, true);
    }

    void On_PinchOut(Gesture gesture)
    {
        HandlePinch(gesture, false);
    }

    void HandlePinch(Gesture gesture, bool inverse)
    {
        if (hamsterGO == null) { return; }

        dragWasInterrupted = true;

        if (inverse)
        {
            // Pinching in shrinks and pinching out grows: zoom 1, deltaPinch 20, deltaTime 0.02,
            // zoomSpeed 0.1 gives 1 - 0.04 = 0.96, clamped to [minScale, maxScale].
            currentZoom = Mathf.Clamp(currentZoom - Time.deltaTime * gesture.deltaPinch * zoomSpeed, minScale, maxScale);
        }
        else {
            currentZoom = Mathf.Clamp(currentZoom + Time.deltaTime * gesture.deltaPinch * zoomSpeed, minScale, maxScale);
        }

        hamsterGO.transform.localScale = hamsterIdentScale * currentZoom;
    }


	void On_Drag2Fingers (Gesture gesture)
	{
        if (hamsterGO == null) { return; }

        dragWasInterrupted = true;

        // Repeat wraps the step into [0,360) before subtracting: deltaPosition.x -8 at speed 0.25
        // gives -2, wrapped to 358, so yaw drops by 358, the same orientation as adding 2;
        // currentYaw itself is never wrapped.
        currentYaw -= Mathf.Repeat(gesture.deltaPosition.x * yawPitchSpeed, 360f);

        UpdateRotation();
    }

    float NormalizeAngle(float angle)
    {
        // Normalize angle - kinda limit is 179.9
        angle = Mathf.Repeat(angle, 360);
        if (angle > 180)
        {
            angle = -(360 - angle);
        }
        return angle;
    }

    void On_Twist(Gesture gesture)
    {
        if (hamsterGO == null) { return; }

        // Twist angles accumulate without wrapping.
        currentRotationZ += gesture.twistAngle;
        
        UpdateRotation();
    }

    void UpdateRotation()
    {
        // Multiplication order makes the twist turn about the parent's Z axis and the yaw turn
        // about the hamster's own Y axis after its original orientation.
        hamsterGO.transform.localRotation = 
            Quaternion.Euler(0, 0, currentRotationZ) *                  // current z-rotation
            hamsterIdentRot *                                           // hamster original orientation                       
            Quaternion.Euler(0, currentYaw, 0);                         // current yaw
    }

    #endregion

    /// <summary>
    /// Tests the current hamster's renderer; with no renderer or camera every position counts as
    /// visible.
    /// </summary>
    bool IsVisible()
    {
        if (myRenderer == null || cam == null ) {
            return true;
        }
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(cam);
        Bounds worldBounds = myRenderer.bounds;
        // A box that is only partly inside the frustum still counts as visible.
        return GeometryUtility.TestPlanesAABB(planes, worldBounds);
    }
}
