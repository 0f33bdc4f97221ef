/*
 * Drives a gaze button's look from its GazeListener. Show and Hide fade a shader alpha property
 * and toggle the collider, focus signals tween the object's scale up and back, and Update copies
 * the listener's focus progress into a shader property whenever it changes. The listener is found
 * in Awake so that OnEnable, which runs before Start, can already subscribe; the rest scale is
 * taken in Start.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Communicates with the GazeListener and manages the Gaze-button visuals
/// </summary>
[RequireComponent(typeof(GazeListener))]
public class GazeButtonAnimator : MonoBehaviour
{
    [SerializeField]
    public bool forceLockedOnShow = true;


    [SerializeField]
    private MeshRenderer meshRenderer;
    [SerializeField]
    private string gazePercentagePropertyName = "_GazePercentage";


    [SerializeField]
    private string alphaFadePropertyName = "_Alpha";


    [SerializeField]
    private float focusScaleOffset = 1.3f;
    [SerializeField]
    private float focusTweenDuration = 0.5f;


    [SerializeField]
    private float hideShowDuration = 0.5f;


    private Collider myCollider;
    private GazeListener listener;
    private float currentPercentage;
    private Vector3 focusIdentityScale;
    private float percentage;
    /// <summary>
    /// Starts true, so calling Show before any Hide does nothing.
    /// </summary>
    private bool isVisible = true;


    void Awake()
    {
        myCollider = GetComponentInChildren<Collider>();
        listener = GetComponentInChildren<GazeListener>();
    }


    void Start()
    {
        focusIdentityScale = transform.localScale;
    }


    public void Show()
    {
        SetState(true);
    }


    public void Hide()
    {
        SetState(false);
    }


    private void SetState(bool state)
    {
        // Only change when neccesary
        if (isVisible == state)
            return;

        // Disable the collider as soon as possible
        if (myCollider != null)
            myCollider.enabled = state;

        // Execute alphaFade tween on this gazeObject's materials
        if (meshRenderer.material != null)
        {
            // Showing while not focused locks the listener during the fade, then
            // ReleaseGazeListener makes it interactable again when the fade completes.
            if (forceLockedOnShow && state && listener != null && !listener.IsFocusing)
            {
                listener.Interactable = false;

                meshRenderer.material.DOFloat(state ? 1f : 0f, alphaFadePropertyName, hideShowDuration)
                    .OnComplete(ReleaseGazeListener);
            }
            else
            {
                meshRenderer.material.DOFloat(state ? 1f : 0f, alphaFadePropertyName, hideShowDuration);
            }
        }

        isVisible = state;
    }


    /// <summary>
    /// Makes the GazeListener interactable once the show tween has completed.
    /// </summary>
    private void ReleaseGazeListener()
    {
        if (listener != null)
            listener.Interactable = true;
    }


    /// <summary>
    /// Subscriptions are paired with OnDisable, so disabling the component stops focus signals from
    /// triggering the scale tweens.
    /// </summary>
    private void OnEnable()
    {
        if (listener != null)
        {
            listener.TakeFocusSignal.AddListener(TakeFocus);
            listener.GazeOutSignal.AddListener(LooseFocus);
        }
    }


    private void OnDisable()
    {
        if (listener != null)
        {
            listener.TakeFocusSignal.RemoveListener(TakeFocus);
            listener.GazeOutSignal.RemoveListener(LooseFocus);
        }
    }


    private void TakeFocus()
    {
        // With the default offset of 1.3, a rest scale of (1,1,1) grows to (1.3,1.3,1.3) over
        // focusTweenDuration, and LooseFocus tweens it back to the rest scale.
        transform.DOScale(focusIdentityScale * focusScaleOffset, focusTweenDuration);
    }


    private void LooseFocus()
    {
        transform.DOScale(focusIdentityScale, focusTweenDuration);
    }


    void Update()
    {
        // While the button is hidden the last percentage is kept, so the shader value stops
        // changing until it is shown again.
        if (isVisible)
            percentage = listener.FocusPercentage;

        // SetFloat is called only when the value changes, so nothing is written while the
        // listener's timer sits still at 0 or at its maximum.
        if (currentPercentage != percentage)
        {
            if (meshRenderer.material != null)
            {
                meshRenderer.material.SetFloat(gazePercentagePropertyName, percentage);
            }
        
        }

        currentPercentage = percentage;


    }
}
