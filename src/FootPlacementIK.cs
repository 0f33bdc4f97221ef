using System;
using UnityEngine;

/// <summary>
/// Script to procedurally position the foot relative to its contact point on floor through Raytracing.
/// By default, it uses Unity Raycasts to determine this position.
/// </summary>
public class FootPlacementIK : MonoBehaviour
{
    /// <summary>
    /// ~0 sets every bit, so all layers are hit by default.
    /// </summary>
    [SerializeField] LayerMask raycastMask = ~0;

    [Tooltip("Arbitrary distance above foot, where the raycast should start")]
    [SerializeField] private float raycastStartOffset = 1f;

    [Tooltip("Distance of the ray send down. Please not that this number should be equal or (slightly) greater then 'raycastStartOffset' in order to reach the bottom of its feet")]
    [SerializeField] private float raycastDistance = 1.1f;

    [Range(0f, 1f)]
    [Tooltip("Percentage (0 to 1) of the mix between the animation rotations and lookat. '0' animated rotation, '1' a full lookat.")]
    [SerializeField] private float upperLegAimMix = 1f;

    [Tooltip("The duration at which we blend to the locked position")]
    [SerializeField] private float footPlacementTweenDuration = 0.25f;


    [Tooltip("This determines the minimal duration of a locked foot on the ground. Once expired, we will check with a raycast for release")]
    [SerializeField] private float footPlacementMinimalDuration = 0.5f;

    [Tooltip("This determines the minimal time between the next contact")]
    [SerializeField] private float footPlacementCooldownDuration = 0.5f;

    [Tooltip("Incase the bottom of the geometry of the foot does not match the foot-transform, it requires a little offset")]
    [SerializeField] private float footPlacementOffsetY = -0.25f;

    [Tooltip("The distance the animated foot needs to go be lifted above the point of impact/raytrace before its unlocked")]
    [SerializeField] private float footReleaseThreshold = 0.5f;

    [Tooltip("The duration at which we blend back from the IK to the Animated rotations, a foot is released")]
    [SerializeField] private float footReleaseTweenDuration = 0.75f;

    [Tooltip("After the IK has been applied, feet kan start floating if the bones are to short or to stretched. If the foot exceeds this threshold above the contactpoint, its released")]
    [SerializeField] private float footReleaseCeiling = 0.5f;

    [Tooltip("This value protects the leg from overstretching if the angle of the upperleg and lowerleg are within this threshold.")]
    [SerializeField] private float overstretchAngleThreshold = 10.0f;

    /// <summary>
    /// Compared against the root-local z component of foot velocity; a foot moving forward faster
    /// than this is never locked.
    /// </summary>
    [SerializeField] private float forwardVelocityThreshold = 2;
    /// <summary>
    /// Also the history length; GetAverageVelocity is called with the same span.
    /// </summary>
    [SerializeField] private float velocityMeasureTimespan = 0.25f;

    // Foot bones, these transforms need to be manually set up through the inspector
    [SerializeField] private Transform upperLeg;
    [SerializeField] private Transform lowerLeg;
    [SerializeField] private Transform foot;

    // Keep track of the state of the foot
    [SerializeField] FootState state;
    /// <summary>
    /// Only found in Start from a parent Animator; without one LateUpdate always returns early.
    /// </summary>
    private Transform root;

    private Vector3 footVelocity;
    private MotionHistory history;

    // Small floatingState timer to prevent sequential locks
    private float floatingTime;

    // Lerp 0 to 1, 1 = locked complete
    private float lockFootLerp;

    // Rays local data
    private Vector3 touchDownRayHitpoint;
    private float touchDownRayDistance;
    private Quaternion touchDownFootRotation;

    // Time at which we made contact
    private float touchDownTime;

    // The ident of the lowerleg when we touch down
    private Quaternion touchDownLowerLegRotIdent;
    private Quaternion touchDownLowerLegAimIdent;

    // Release local vars
    private float releaseFootLerp;
    private Quaternion releaseIdentUpperLeg;
    private Quaternion releaseIdentLowerLeg;
    private Quaternion releaseIdentFoot;
    private float releaseCelingY;

    private enum FootState
    {
        /// <summary>
        /// FootState Floating, animated it first performs a cooldown to prevent foot locking a second time from being locked.
        /// </summary>
        floating,

        /// <summary>
        /// FootState LockedDown
        /// </summary>
        lockDown,

        /// <summary>
        /// The foot is released
        /// </summary>
        release
    };

    // Use this for initialization
    private void Start()
    {
        if (upperLeg == null || lowerLeg == null || foot == null)
        {            
            return;
        }

        // Search includes this object itself, so the Animator may sit on this object or any
        // ancestor.
        Animator rootAnimator = GetComponentInParent<Animator>();
        if (rootAnimator != null)
        {
            root = rootAnimator.transform;
        }

        history = new MotionHistory(velocityMeasureTimespan);
    }

    /// <summary>
    /// Handle processing in late update to circumvent `jumps` upon activation of the animation.
    /// </summary> 
    void LateUpdate()
    {
        if (root == null || upperLeg == null || lowerLeg == null || foot == null)
        {
            return;
        }

        // Add footposition to implement processing of average motion.
        Vector3 position = foot.position;
        // Sampled every frame, locked or not, so the velocity reflects the foot's final pose from
        // earlier frames.
        history.Add(position, foot.forward);

        // Calculate the new footVelocity in the space of the root
        footVelocity = root.InverseTransformDirection(history.GetAverageVelocity(velocityMeasureTimespan));

        // Debug draw 
        DebugDrawBones(Color.white);

        // Handle the current state
        switch(state)
        {
            case FootState.floating:
                HandleState_Floating();
                break;
            case FootState.lockDown:
                HandleState_LockDown();
                break;
            case FootState.release:
                HandleState_Release();
                break;
        }

        // Debug drawbones green
        DebugDrawBones(Color.green);
    }

    /// <summary>
    /// Handling the state of our foot being foating above the ground.
    /// </summary>
    void HandleState_Floating()
    {
        RaycastHit hitInfo;

        Color color;
        float duration = 0;

        // Increase float-time
        floatingTime += Time.deltaTime;

        // Add a base-y to prevent penetration of ground
        Vector3 position = foot.position + new Vector3(0, raycastStartOffset, 0);

        // Cooldown timer has expired and the foot is not moving forward too fast
        if (floatingTime > footPlacementCooldownDuration && footVelocity.z <= forwardVelocityThreshold &&

            // Send a raycast downwards, check for objects
            Physics.Raycast(position, -Vector3.up, out hitInfo, raycastDistance, raycastMask))
        {                                                                 
            LockFoot(hitInfo);

            color = Color.red;
            duration = 10;
        }
        else
        {
            color = Color.gray;
        }
        
        Debug.DrawRay(position, new Vector3(0, -raycastDistance, 0), color, duration);        
    }

    /// <summary>
    /// If the foot is being locked down, aka can not move or slide. Because it needs to be on the exact same hit height each timestep
    /// until the foot is released.
    /// This state test for release, prepares blending towards animated position and applies the Simple IK.
    /// </summary>
    void HandleState_LockDown()
    {
        // Count the lock duration, to determine when we should start testing for release
        touchDownTime += Time.deltaTime;

        // Add a base-y to prevent penetration of ground
        Vector3 position = foot.position + new Vector3(0, raycastStartOffset, 0);

        // Set temp boolean to test for release
        bool testForReleaseOverForward = false;
                       
        // If the duration of this foot being locked expire, test for release
        if (touchDownTime > footPlacementMinimalDuration &&

            // the foot is released if the ground is no longer within the threshold below it
            !Physics.Raycast(position, -Vector3.up, touchDownRayDistance + footReleaseThreshold, raycastMask))
        {
            testForReleaseOverForward = true;

            Debug.DrawRay(foot.position, new Vector3(0, raycastDistance, 0), Color.red, 10f);
            Debug.DrawLine(foot.position + new Vector3(0, raycastDistance/2, 0), touchDownRayHitpoint + new Vector3(0, raycastDistance/2, 0), Color.red, 10f);
        }

        // Store the foot rotation ident if we blend from the Animation to IK
        Quaternion identRotUpperLeg = upperLeg.rotation;
        Quaternion identRotLowerLeg = lowerLeg.rotation;
        Quaternion identRotFoot = foot.rotation;
                        
        // Apply simple IK to all three bones
        ApplySimpleIK();
                                           

        // Blend from the animated rotation towards the IK rotation
        lockFootLerp = footPlacementTweenDuration > 0 ? Math.Min(1.0f, lockFootLerp + (Time.deltaTime / footPlacementTweenDuration)) : 1.0f;

        // Depending on the time remaping, slerp from animated rotation towards IK-rotation
        float tweenResult = MathHelper.EaseOutQ(lockFootLerp, 0, 1, 1);
        upperLeg.rotation = Quaternion.Slerp(identRotUpperLeg, upperLeg.rotation, tweenResult);
        lowerLeg.rotation = Quaternion.Slerp(identRotLowerLeg, lowerLeg.rotation, tweenResult);
        foot.rotation = Quaternion.Slerp(identRotFoot, foot.rotation, tweenResult);
                                                                           
        // Release the foot if the release test found no ground, or if the leg overstretches or floats
        if (testForReleaseOverForward || TestOverstretchOrFloating())
        {
            ReleaseFoot();
        }
    }

    /// <summary>
    /// Release state, is triggered when IK produces overstreched bones, foot is unable to be locked down due to overstretch or on test of release
    /// </summary>
    void HandleState_Release()
    {
        // Smoothly `blend back` into the animated position.
        float tweenResult = MathHelper.EaseInOutQ(releaseFootLerp, 0, 1, 1);

        // Slerping from the stored release pose toward this frame's animated pose hands control
        // back to the animation.
        upperLeg.rotation = Quaternion.Slerp(releaseIdentUpperLeg, upperLeg.rotation, tweenResult);
        lowerLeg.rotation = Quaternion.Slerp(releaseIdentLowerLeg, lowerLeg.rotation, tweenResult);
        foot.rotation = Quaternion.Slerp(releaseIdentFoot, foot.rotation, tweenResult);

        // Update the release alpha counter
        if (footReleaseTweenDuration > 0)
        {
            releaseFootLerp = Math.Min(1.0f, releaseFootLerp + (Time.deltaTime / footReleaseTweenDuration));

            // Exact comparison holds because Math.Min clamps the value to exactly 1.
            if (releaseFootLerp == 1f)
            {
                state = FootState.floating;
                releaseFootLerp = 0;
            }
        }
        else
        {
            // Instant blend
            state = FootState.floating;
            releaseFootLerp = 0;
        }
    }

    /// <summary>
    /// This function releases the foot and stores the current rotation 
    /// </summary>
    private void ReleaseFoot()
    {        
        // lockFootLerp is reset so the next lock blends in from zero again.
        state = FootState.release;

        releaseIdentUpperLeg = upperLeg.rotation;
        releaseIdentLowerLeg = lowerLeg.rotation;
        releaseIdentFoot = foot.rotation;

        lockFootLerp = 0;
    }

    /// <summary>
    /// This function locks the foot down, and stores the hit point from the raytrace.
    /// </summary>
    /// <param name="hitInfo"></param>
    private void LockFoot(RaycastHit hitInfo)
    {
        state = FootState.lockDown;

        // We store this so we can use it each timestep
        touchDownRayHitpoint = hitInfo.point + new Vector3(0, footPlacementOffsetY, 0);

        // We store this so we can use it each timestep
        touchDownRayDistance = hitInfo.distance;

        // We store this so we can use it each timestep
        touchDownFootRotation = foot.rotation;

        touchDownTime = 0;
        floatingTime = 0;
        
        // Releases the foot once it rises this far above the adjusted contact point.
        releaseCelingY = touchDownRayHitpoint.y + footReleaseCeiling;

        touchDownLowerLegRotIdent = lowerLeg.rotation;
        // Lower-leg aim at touchdown; ApplySimpleIK applies later aim changes relative to it,
        // keeping the bone's twist.
        touchDownLowerLegAimIdent = Quaternion.LookRotation(foot.position - lowerLeg.position, lowerLeg.up);
    }

    /// <summary>
    /// This function applies the IK rotations.
    /// </summary>
    private void ApplySimpleIK()
    {
        // Set up orientation for the status quo of the position.
        Quaternion orientationCurrent = Quaternion.LookRotation(foot.position - upperLeg.position, upperLeg.up);
        Quaternion orientationLocked = Quaternion.LookRotation(touchDownRayHitpoint - upperLeg.position, upperLeg.up);

        // Rotates the upper leg by the difference between aiming at the current foot and aiming at
        // the locked point.
        Quaternion upperLegIKRot = (orientationLocked * Quaternion.Inverse(orientationCurrent)) * upperLeg.rotation;

        Debug.DrawLine(upperLeg.position, touchDownRayHitpoint, Color.yellow);

        upperLeg.rotation = Quaternion.Slerp(upperLeg.rotation, upperLegIKRot, upperLegAimMix);

        Quaternion lowerLegIKRot = Quaternion.LookRotation(touchDownRayHitpoint - lowerLeg.position, lowerLeg.up);

        Debug.DrawLine(lowerLeg.position, touchDownRayHitpoint, Color.yellow);

        // Keeps the lower leg's offset from its touchdown aim while it points at the locked point.
        lowerLeg.rotation = lowerLegIKRot * Quaternion.Inverse(touchDownLowerLegAimIdent) * touchDownLowerLegRotIdent;

        // Reset the foot rotation back to the timed point of 'locking'
        foot.rotation = touchDownFootRotation;
    }

    /// <summary>
    /// This function test if either the foot has floated to high above the point of contact, or if the bones are to stretched resulting in overstretch.
    /// </summary>
    /// <returns>Returns true if foot floats or overstretches</returns>
    private bool TestOverstretchOrFloating()
    {
        // A near-straight leg (segment angle under the threshold, e.g. 10°) counts as
        // overstretched.
        bool overstretchedOrFloating = Vector3.Angle(upperLeg.position - lowerLeg.position, lowerLeg.position - foot.position) <= overstretchAngleThreshold;
        if (!overstretchedOrFloating)
        {
            // Also release when the solved foot still sits at or above the ceiling.
            overstretchedOrFloating = foot.position.y >= releaseCelingY;
        }

        if (overstretchedOrFloating)
        {
            Debug.DrawRay(lowerLeg.position, -root.forward * 2f, Color.red, 10f);
            Debug.DrawRay(foot.position, -root.forward * 2f, Color.red, 10f);
        }
        return overstretchedOrFloating;
    }

    // enumerate childs for drawing, start with smallest bone and trace up in hierarchy
    private void DebugDrawBones(Color color)
    {
        if (upperLeg == null)
            return;
        
        Transform boneMain = upperLeg;
        // Follows only the first child at each level, drawing one chain from the upper leg
        // downward.
        while (boneMain != null)
        {
            if (boneMain.childCount == 0)
                break;

            Transform boneNext = boneMain.GetChild(0);
            Debug.DrawLine(boneMain.position, boneNext.position, color);
            boneMain = boneNext; 
        }
    }
}
