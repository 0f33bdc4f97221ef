using UnityEngine;

/// <summary>
/// This component can be used to place an invisible marker where you want trex to be looking at a certain time during the game
/// specialTimer is a time in seconds so trex does not look around too much
/// </summary>

public class SpecialBehavior : MonoBehaviour
{
    [Range(0, 30)]
    [SerializeField]
    float specialTimer;
    Animator animator;
    [SerializeField]
    Transform TriggerObject;
    /// <summary>
    /// The Range attribute limits the inspector value to between 0.01 and 0.1. The default of 1
    /// only holds until the value is edited there.
    /// </summary>
    [SerializeField][Range(0.01f,0.1f)]
    float TriggerDistance = 1;
    [SerializeField]
    float direction;
    float dot;
    float lastSpecialTime;
    Transform camTrans;
    void Start()
    {
        animator = this.GetComponent<Animator>();
        // One cooldown before the clock's start, so the first special is not blocked by specialTimer.
        lastSpecialTime = -specialTimer;
    }
    void PlaySpecial()
    {
        animator.SetTrigger("DoSpecial");
    }
    // Update is called once per frame
    void Update()
    {
        if(camTrans == null)
        {
            // An object with this exact name takes priority over the main camera as the viewer.
            GameObject g = GameObject.Find("EyeOffsetZ");
            if (g != null)
                camTrans = g.transform;
            if (camTrans == null)
                if (Camera.main != null)
                    camTrans = Camera.main.transform;
        }
        if (TriggerObject == null || camTrans == null)
            return;
        //Use the dot product to control when trex is looking at an object with a maximum frequency so he doesn't look around at intervals too small to consistently see
        Vector3 direc = TriggerObject.position - camTrans.position;
        direc.Normalize();
        // This is only stored for inspection and plays no part in the trigger.
        direction = Mathf.Abs(Vector3.Dot(direc,camTrans.right));
        dot =  Vector3.Dot(direc,camTrans.forward);
        // This fires when the marker is within a cone of the view direction. For example, a
        // TriggerDistance of 0.05 requires a dot product above 0.95, which is about 18 degrees off
        // centre.
        if ((1-dot)<TriggerDistance && Time.time - lastSpecialTime > specialTimer)
        {
            PlaySpecial();
            lastSpecialTime = Time.time;
        }
    }
}
