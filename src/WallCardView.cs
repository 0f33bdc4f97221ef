/*
 * Drives one dino card on the era wall: each frame it eases position, rotation, scale and alpha
 * toward targets set by era focus and gaze. WallView sets the indices, offsets and ZoomScale
 * before Start runs. Start records the spawn transform as the identity pose and places the card at
 * its era-offset slot. SetEraFocus retargets the card after a delay that grows with its distance
 * from the centre. Gazing at a card in the focused era pulls it toward the gaze caster and
 * enlarges it, and the safari button becomes interactable once the motion stops. Gaze-out undoes
 * this. Colliders are on only while the card sits still in the focused era.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class WallCardView : View
{
    public GazeListener CardGazeListener;
    public GazeListener ButtonGazeListener;

    [SerializeField]
    private MeshRenderer frontMeshRenderer; // MeshRenderer for the card
    private TimelineView timelineView;
    private Dino dino;

    /// <summary>
    /// Horizontal distance between neighbouring era groups; the card's x offset is (MyEraIndex -
    /// FocusEraIndex) times this.
    /// </summary>
    [HideInInspector]
    public float EraGroupOffset = 20; // Offset for era groups
    [HideInInspector]
    public float EraAnimationDelay = 0.5f; // Delay before animating each era focus
    /// <summary>
    /// Seconds of delay per unit of distance from the centre, used by SetWallTargetDelayed to
    /// stagger cards.
    /// </summary>
    [HideInInspector]
    public float CardAnimationDelay = 0.015f; // Delay between each card animation

    /// <summary>
    /// Distance the focused card moves toward the gaze caster when it takes focus.
    /// </summary>
    [SerializeField]
    private float carZoomZOffset = 10f; // Optional: Adjust this value to bring the object closer or further from the camera
    /// <summary>
    /// Added to z, with its sign flipped, for cards in the focused era. With the default of -1,
    /// those cards sit 1 unit further along +z.
    /// </summary>
    [SerializeField]
    private float eraFocusOffset = -1f; // Optional: Focus Offset For Era Groups
    [SerializeField]
    private float movementAccelerationSpeed = 50f;
    [SerializeField]
    private float movementMaxSpeed = 500f;
    [SerializeField]
    private float movementDeaccelerationSpeed = 10f;
    [SerializeField]
    private float movementStartMoveZOffset = 5;
    [SerializeField]
    private float rotationAccelerationSpeed = 2500f;
    [SerializeField]
    private float rotationMaxSpeed = 2500f;
    [SerializeField]
    private float rotationDeaccelrationSpeed = 2500f;
    /// <summary>
    /// While the card is farther than this from targetRotationThresholdPoint, Update turns it
    /// sideways.
    /// </summary>
    [SerializeField]
    private float rotationIdentityTargetDistance = 10f;
    [SerializeField]
    private float outOfFocusAlpha = 0.5f;
    /// <summary>
    /// Seconds for isFocusedLerp to run between 0 and 1, which sets how fast the safari area grows
    /// or shrinks.
    /// </summary>
    [SerializeField]
    private float safariButtonVisDuration = 0.5f; // Duration for showing/hiding Safari button

    /// <summary>
    /// The spawn pose from the layout template; era offsets and zoom are all applied relative to
    /// it.
    /// </summary>
    private Vector3 identityPosition;
    private Quaternion identityRotation;
    private Vector3 identityScale;
    private SmoothVector3 smoothWallPosition;
    private SmoothQuaternion smoothWallRotation;
    private SmoothFloat smoothWallScale;
    private Vector3 targetWallPosition;
    private Quaternion targetWallRotation;
    private float targetWallScale = 1;
    /// <summary>
    /// Set at once to the new destination when the focus changes, while targetWallPosition is set
    /// only after the stagger delay.
    /// </summary>
    private Vector3 targetRotationThresholdPoint;
    private SmoothFloat smoothAlpha;
    private float targetAlpha = 1;
    /// <summary>
    /// Extra displacement toward the gaze caster while the card is zoomed; zero otherwise.
    /// </summary>
    private Vector3 focusOffset = Vector3.zero;

    [HideInInspector]
    public int MyEraIndex;
    [HideInInspector]
    public int MyCardIndex;
    [HideInInspector]
    public int FocusEraIndex;
    [HideInInspector]
    public int SiblingCardCount;
    [HideInInspector]
    public float ZoomScale = 1;

    private Material cardMaterial;
    private bool isFocused; // Boolean to track focus state
    /// <summary>
    /// Ramps between 0 and 1 over safariButtonVisDuration; it feeds the _Height shader value.
    /// </summary>
    private float isFocusedLerp; // Lerp variable to smoothly change Height based on focus

    private GazeCaster caster;
    private GazeAudioListener audioListener;
    private WallCardButton safariButton;

    public Dino Dino
    {
        get
        {
            return dino;
        }
        set
        {
            dino = value;
        }
    }

    /// <summary>
    /// A squared distance below 0.1 means the card is within about 0.32 units of its wall slot,
    /// ignoring focusOffset.
    /// </summary>
    public bool IsTargetReached
    {
        get
        {
            return (targetWallPosition - transform.position).sqrMagnitude < 0.1f;
        }
    }

    /// <summary>
    /// Reads the smoother's velocity, so a card can be at its target yet still count as moving
    /// while it settles.
    /// </summary>
    public bool IsMoving
    {
        get
        {
            return Mathf.Abs(smoothWallPosition.GetCurrentVelocity().sqrMagnitude) > 0.1f;
        }
    }

    protected override void Start()
    {
        base.Start();

        caster = FindObjectOfType<GazeCaster>();
        audioListener = GetComponentInChildren<GazeAudioListener>();
        safariButton = ButtonGazeListener.GetComponent<WallCardButton>();
        // Only cards in the focused era play gaze audio.
        if (audioListener != null) audioListener.Enabled = MyEraIndex == FocusEraIndex;

        ButtonGazeListener.Interactable = false;

        // Reading .material gives this renderer its own material instance, so the shader values
        // set later affect only this card.
        cardMaterial = frontMeshRenderer.material; // Get the material of the MeshRenderer
        cardMaterial.SetTexture("_Name", Dino.NameSprite);
        cardMaterial.mainTexture = dino.CardSprite.texture; // Set the texture of the _MainTex property

        // Cards outside the focused era start at reduced alpha with colliders off, so they begin
        // faded and cannot be gazed.
        if (MyEraIndex != FocusEraIndex)
        {
            smoothAlpha = new SmoothFloat(outOfFocusAlpha);
            targetAlpha = outOfFocusAlpha;
            SetCardsColor(new Color(1, 1, 1, (MyEraIndex == FocusEraIndex) ? 1 : outOfFocusAlpha), 0);
            UpdateColliders(false);
        }
        else
        {
            smoothAlpha = new SmoothFloat(1);
        }

        identityPosition = transform.position;
        identityRotation = transform.rotation;
        identityScale = transform.localScale;
        // The card jumps straight to its era-offset slot. The position smoother is seeded there,
        // so there is no glide in from the template pose.
        transform.position = targetWallPosition = targetRotationThresholdPoint = GetTargetWallPosition();
        smoothWallPosition = new SmoothVector3(targetWallPosition, movementAccelerationSpeed, movementMaxSpeed, movementDeaccelerationSpeed);
        smoothWallRotation = new SmoothQuaternion(identityRotation, rotationAccelerationSpeed, rotationMaxSpeed, rotationDeaccelrationSpeed);
        smoothWallScale = new SmoothFloat(1, movementAccelerationSpeed, movementMaxSpeed, movementDeaccelerationSpeed);

        CardGazeListener.TakeFocusSignal.AddListener(OnTakeFocus);
        CardGazeListener.GazeOutRecursiveSignal.AddListener(OnGazeOutRecursive);
    }

    public void SetEraFocus(int nextEraIndex)
    {
        Vector3 currentTargetPos = targetWallPosition;
        this.FocusEraIndex = nextEraIndex;

        if (MyEraIndex == FocusEraIndex)
        {
            targetAlpha = 1f;
        }
        else
        {
            // Set target alpha for out-of-focus state
            targetAlpha = outOfFocusAlpha;
        }

        // The destination is worked out now, after FocusEraIndex changes, and handed to the
        // delayed routine.
        StartCoroutine(SetWallTargetDelayed(nextEraIndex, currentTargetPos, GetTargetWallPosition())); // Animate wall to new target position with delay
    }

    private IEnumerator SetWallTargetDelayed(int nextEraIndex, Vector3 currentTargetPos, Vector3 nextTargetPos)
    {
        targetRotationThresholdPoint = nextTargetPos;
        // Cards farther from the centre and higher up move later. For example, x = 6, local y = 1
        // and a delay of 0.015 give 0.09 + 0.06 = 0.15 seconds.
        yield return new WaitForSeconds(Mathf.Abs(transform.position.x) * CardAnimationDelay + transform.localPosition.y * CardAnimationDelay * 4);

        // Animate wall to new target position
        targetWallPosition = nextTargetPos;
        StartCoroutine(WaitForWallTargetReached());
    }


    private IEnumerator WaitForWallTargetReached()
    {
        // Colliders go off before the move, so cards cannot be gazed while travelling.
        UpdateColliders(false);
        yield return new WaitForSeconds(0.1f);
        // Waits until the card is both at its slot and no longer moving, then turns colliders and
        // audio on only for the focused era.
        while (!IsTargetReached || IsMoving)
        {
            yield return null;
        }

        bool hasFocus = this.MyEraIndex == this.FocusEraIndex;
        if (this.audioListener != null) this.audioListener.Enabled = hasFocus;
        UpdateColliders(hasFocus);
    }

    private Vector3 GetTargetWallPosition()
    {
        // Example: MyEraIndex 2, FocusEraIndex 0 and EraGroupOffset 20 give x = identity x + 40
        // and z unchanged. A focused card with eraFocusOffset -1 gets z = identity z + 1.
        float focusOffset = (this.FocusEraIndex == this.MyEraIndex) ? -eraFocusOffset : 0f;
        return new Vector3(identityPosition.x + (this.MyEraIndex - this.FocusEraIndex) * EraGroupOffset, identityPosition.y, identityPosition.z + focusOffset);
    }

    // Method to handle Take Focus signal
    private void OnTakeFocus()
    {
        if (MyEraIndex == FocusEraIndex)
        {
            // Calculate the direction towards the camera from the object
            if (this.caster != null)
            {
                // Moves carZoomZOffset units along the line from the card toward the gaze caster.
                this.focusOffset = (this.caster.transform.position - transform.position).normalized * carZoomZOffset;
            }
            else
            {
                this.focusOffset = new Vector3(0, 0, -carZoomZOffset); // Use a fixed distance from the camera
            }

            this.targetWallScale = this.ZoomScale;
            // Started by name so that OnGazeOutRecursive can stop it with StopCoroutine by name;
            // Unity's string overload stops only coroutines started by name.
            this.StartCoroutine("WaitForZoomTargetReached");
            this.isFocused = true; // Set focus state to true
            // The safari button grows while its card has focus, so it can be gazed once still.
            if (safariButton != null) safariButton.OnParentHasFocus();
        }
    }

    private IEnumerator WaitForZoomTargetReached()
    {
        ButtonGazeListener.Interactable = false;
        // The short wait lets the zoom motion begin before the IsMoving loop is checked, so the
        // button is not enabled before the card has moved.
        yield return new WaitForSeconds(0.1f);
        while (IsMoving)
        {
            yield return null;
        }

        // The button becomes gazeable only for unlocked dinos and only after the zoom has come to
        // rest.
        ButtonGazeListener.Interactable = this.Dino.IsUnlocked;
    }

    // Method to handle Gaze Out Recursive signal
    private void OnGazeOutRecursive()
    {
        this.focusOffset = Vector3.zero;
        this.targetWallScale = 1;

        this.ButtonGazeListener.Interactable = false;
        // Stops a pending zoom wait, so the button cannot become interactable after gaze has left.
        this.StopCoroutine("WaitForZoomTargetReached");

        if (audioListener != null)
        {
            audioListener.Enabled = MyEraIndex == FocusEraIndex;
        }

        isFocused = false; // Set focus state to false
        if (safariButton != null) safariButton.OnParentLostFocus();
    }

    private void Update()
    {
        // Check if the object has reached the wall position to trigger rotation
        if ((this.targetRotationThresholdPoint - transform.position).magnitude < this.rotationIdentityTargetDistance)
        {
            Debug.DrawLine(this.targetWallPosition, transform.position, Color.green);
            // Set rotation to the desired angle
            this.targetWallRotation = this.identityRotation;
        }
        else
        {
            Debug.DrawLine(this.targetWallPosition, transform.position, Color.red);
            // Turn the card sideways by 65 degrees, away from the center
            this.targetWallRotation = Quaternion.Euler(0, transform.position.x < 0 ? -65 : 65, 0);
        }

        // Move the object towards its target
        transform.position = smoothWallPosition.MoveToTarget(targetWallPosition + focusOffset, Time.deltaTime);
        transform.rotation = smoothWallRotation.MoveToTarget(targetWallRotation, Time.deltaTime);
        transform.localScale = identityScale * smoothWallScale.MoveToTarget(targetWallScale, Time.deltaTime);

        // Alpha follows the focus state each frame, and ButtonGazeListener.FocusPercentage becomes
        // the safari fill.
        Color color = new Color(1, 1, 1, smoothAlpha.MoveToTarget((MyEraIndex == FocusEraIndex) ? 1 : outOfFocusAlpha, Time.deltaTime));
        SetCardsColor(color, ButtonGazeListener.FocusPercentage);
    }

    private void SetCardsColor(Color color, float safariFill)
    {
        // 1 for locked dinos and 0 for unlocked ones; it switches between the scannable and safari
        // shader states.
        float lockedValue = this.Dino.IsUnlocked ? 0f : 1f;
        if (this.cardMaterial == null)
        {
            return;
        }
        // Moves toward 1 while focused and toward 0 otherwise by deltaTime /
        // safariButtonVisDuration per frame; at 0.5 seconds that is twice deltaTime.
        this.isFocusedLerp = (this.isFocused ? Mathf.Min(1f, this.isFocusedLerp + Time.deltaTime / this.safariButtonVisDuration) : Mathf.Max(0f, this.isFocusedLerp - Time.deltaTime / this.safariButtonVisDuration));
        this.cardMaterial.SetFloat("_Locked", 0f);
        this.cardMaterial.SetFloat("_Scannable", lockedValue);
        this.cardMaterial.SetFloat("_UnlockedLerp", lockedValue * 0.75f);
        this.cardMaterial.SetFloat("_Safari", 1f - lockedValue);
        this.cardMaterial.SetColor("_Color", color);
        if (this.dino.IsUnlocked)
        {
            // For unlocked cards, focus lowers _Height from 1 to 0.7 and safari fill then brings
            // it down to 0. For example, full focus with fill 0.5 gives 0.35.
            this.cardMaterial.SetFloat("_Height", Mathf.Lerp(Mathf.Lerp(1f, 0.7f, this.isFocusedLerp), 0f, safariFill));
            return;
        }
        this.cardMaterial.SetFloat("_Height", Mathf.Lerp(1f, 0f, safariFill));
    }

    private void UpdateColliders(bool state)
    {
        // Includes colliders on child objects such as the safari button, so all of them switch
        // together.
        Collider[] colliders = base.GetComponentsInChildren<Collider>();
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = state;
        }
    }
}
