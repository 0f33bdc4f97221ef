/*
 * Keeps this object following a parent transform, holding the position offset and relative
 * rotation captured at initialization. Initialize records the starting world position, offset and
 * rotation whenever the object is enabled or given a new parent. UpdateContraint then reapplies
 * them, blending position per axis between the starting position and the followed position. It
 * runs from LateUpdate, or from each dispatcher's PreRender event instead when the hook flag is
 * set.
 */
using UnityEngine;

public class ParentConstraint : MonoBehaviour
{
    public bool HookTALROVANRenderDispatchers;

    public bool applyTranslation = true;
    public bool applyRotation = true;

    /// <summary>
    /// Per-axis Lerp weight: 0 pins that axis at the starting world position, 1 follows the parent
    /// fully. For example, with x at 0.5, a start x of 0 and a followed x of 4, the object's x
    /// becomes 2.
    /// </summary>
    public Vector3 identityPositionMix = Vector3.one;

    public Transform parent;

    // private
    private Transform myTransform;

    /// <summary>
    /// dispatchers we hook our update method to, for sync with LC Cams
    /// </summary>
    private TALROVANRenderEventDispatcher[] dispatchers;

    private void Awake()
    {
        myTransform = transform;
    }

    private Vector3 worldIdentityPos;

    private Vector3 relativeIdentityPos;

    private Quaternion relativeIdentityRot;

    private bool isInitialized = false;

    public void SetParent(Transform transform)
    {
        parent = transform;
        // Captures offsets against the new parent, so the object stays where it is at the moment
        // of switching.
        Initialize();
    }

    private void OnEnable()
    {
        Initialize();
    }

    private void OnDisable()
    {
        isInitialized = false;

        // Enabling hooks them again through Initialize.
        if (dispatchers != null)
        {
            foreach (var dispatcher in dispatchers)
            {
                dispatcher.PreRender -= OnPreRenderDispatched;
            }
        }
    }

    private void Initialize()
    {
        if (parent == null)
        {
            return;
        }

        worldIdentityPos = myTransform.position;
        relativeIdentityPos = myTransform.position - parent.position;
        // Rotation expressed in the parent's frame; it is applied back as parent.rotation times
        // this value.
        relativeIdentityRot = Quaternion.Inverse(parent.rotation) * myTransform.rotation;

        isInitialized = true;

        if (HookTALROVANRenderDispatchers)
        {
            HookRenderDispatchers();
        }
    }

    private void HookRenderDispatchers()
    {
        // Unsubscribes first so that repeated Initialize calls do not attach the handler twice to
        // the same dispatcher.
        if (dispatchers != null)
        {
            foreach (var dispatcher in dispatchers)
            {
                dispatcher.PreRender -= OnPreRenderDispatched;
            }
        }

        dispatchers = FindObjectsOfType<TALROVANRenderEventDispatcher>();

        foreach (var dispatcher in dispatchers)
        {
            dispatcher.PreRender += OnPreRenderDispatched;
        }
    }

    private void OnPreRenderDispatched(TALROVANCamRig.EyeType eye, Transform anchor)
    {
        UpdateContraint();
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // When hooked, the dispatchers drive updates, so skipping here avoids applying the
        // constraint twice per frame.
        if (!HookTALROVANRenderDispatchers)
        {
            UpdateContraint();
        }
    }

    private void UpdateContraint()
    {
        if (parent == null)
        {
            return;
        }

        // Covers a parent assigned directly to the field after enabling, which Initialize skipped
        // because parent was null.
        if (!isInitialized)
        {
            Initialize();
        }

        if (applyTranslation)
        {
            var identityPos = parent.position + relativeIdentityPos;
            myTransform.position = new Vector3(
                Mathf.Lerp(worldIdentityPos.x, identityPos.x, identityPositionMix.x),
                Mathf.Lerp(worldIdentityPos.y, identityPos.y, identityPositionMix.y),
                Mathf.Lerp(worldIdentityPos.z, identityPos.z, identityPositionMix.z));
        }

        if (applyRotation)
        {
            myTransform.rotation = parent.rotation * relativeIdentityRot;
        }
    }
}
