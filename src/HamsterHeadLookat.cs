/*
 * Turns a neck bone and two eye bones toward a camera each LateUpdate, searching first for an
 * object named HamsterCam, then a Vuforia camera, then the main camera. A weight, lerp, rises to 1
 * over tweenDuration while a randomly flipping toggle is on and the camera is within
 * lookatMaxAngle of the hamster's front, and falls back to 0 otherwise. That weight blends each
 * bone from its current rotation toward a look rotation, with the eyes reaching full weight sooner
 * than the neck. A coroutine flips the toggle after random waits between rndToggleMinTime and
 * rndToggleMaxTime.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Constantly updating head lookat IK
/// Smoothly lerps with distance-cam/AR-cam
/// Applies lookat offsets and toggles the lookat on and off at random intervals
/// </summary>
public class HamsterHeadLookat : MonoBehaviour {
    [SerializeField] Transform neck;
    [SerializeField] Transform eyeLeft;
    [SerializeField] Transform eyeRight;
    /// <summary>
    /// Applied after LookRotation, in the bone's local frame, to line the bone's axes up with the
    /// look direction.
    /// </summary>
    [SerializeField] Vector3 neckLookatOffset = new Vector3(180, 90, 30);
    [SerializeField] Vector3 eyesLookatOffset = new Vector3(90, 0, 180);
    [SerializeField] float tweenDuration = 0.4f;
    [SerializeField] float eyesTweenSpeed = 1.5f;
    [SerializeField] float lookatMaxAngle = 35f;
    /// <summary>
    /// Caps the neck's blend fraction; at full weight the neck moves 75% of the way toward the look
    /// rotation each frame.
    /// </summary>
    [SerializeField] float neckLookatMix = 0.75f;
    [SerializeField] float rndToggleMinTime = 3f;
    [SerializeField] float rndToggleMaxTime = 5f;

    float lerp = 0;
    Transform camTrans;
    /// <summary>
    /// Starts false, so the first look waits at least one random interval.
    /// </summary>
    bool rndToggle;

	void OnEnable ()
    {
        // The loop ends after its wait once the component is disabled, and each enable stops the
        // old loop before starting a new one.
        StopAllCoroutines();
        StartCoroutine(ChangeRndToggle());
    }

    IEnumerator ChangeRndToggle()
    {
        while (enabled)
        {
            float rndTime = Random.Range(rndToggleMinTime, rndToggleMaxTime);
            yield return new WaitForSeconds(rndTime);
            rndToggle = !rndToggle;
        }
    }
	
	void LateUpdate ()
    {
        UpdateCamRef();

        if (camTrans != null && neck != null && eyeLeft != null && eyeRight != null) 
        {
            UpdateLerp();
            ApplyLookatRotations();
        }
	}

    // Find any camera in the hierarchy
    void UpdateCamRef()
    {
        // Searches only when the camera is lost or inactive, avoiding GameObject.Find every frame.
        if (camTrans == null || !camTrans.gameObject.activeInHierarchy)
        {
            camTrans = null;
            GameObject go = GameObject.Find("HamsterCam");
            Camera hamsterCam = null;
            if (go != null)
            {
                hamsterCam = go.GetComponentInChildren<Camera>();
                if (hamsterCam != null)
                {
                    camTrans = hamsterCam.transform;
                }
            }
            if (camTrans == null)
            {
                Vuforia.VuforiaBehaviour vuforiaBehaviour = FindObjectOfType<Vuforia.VuforiaBehaviour>();
                if (vuforiaBehaviour != null)
                {
                    Camera arCam = vuforiaBehaviour.GetComponentInChildren<Camera>();
                    if (arCam != null)
                    {
                        camTrans = arCam.transform;
                    }
                }
            }
            if (camTrans == null && Camera.main != null)
            {
                camTrans = Camera.main.transform;
            }
        }
    }

    void UpdateLerp()
    {
        // 0 when the camera looks straight at the hamster's front, because the camera's backward
        // vector then equals the hamster's forward.
        float camAngle = Vector3.Angle(-camTrans.forward, transform.forward);
        if (rndToggle && camAngle < lookatMaxAngle)
        {
            // With tweenDuration 0.4 and deltaTime 0.02, lerp moves 0.05 per frame, reaching 1
            // after 20 frames.
            lerp = Mathf.Min(1f, lerp + Time.deltaTime / tweenDuration);
        }
        else {
            lerp = Mathf.Max(0f, lerp - Time.deltaTime / tweenDuration);
        }
    }

    void ApplyLookatRotations()
    {
        Vector3 camPos = camTrans.position;
        // calc normal neck rotation
        Debug.DrawLine(camPos, neck.position, Color.red);

        Vector3 upDir = transform.up;
        Quaternion lookatRotation = Quaternion.LookRotation(camPos - neck.position, upDir) * Quaternion.Euler(neckLookatOffset);
        // The weight is shaped by MathHelper.EaseInOutQ, then scaled by neckLookatMix.
        neck.rotation = Quaternion.Lerp(neck.rotation, lookatRotation, MathHelper.EaseInOutQ(lerp, 0, 1, 1) * neckLookatMix);

        // Clamp01 makes the eyes reach full input at lerp 1/1.5 ≈ 0.67, ahead of the neck.
        float eyeLerp = MathHelper.EaseInOutQ(Mathf.Clamp01(lerp * eyesTweenSpeed), 0, 1, 1);

        Quaternion lookatRotationL = (Quaternion.LookRotation(camPos - eyeLeft.position, upDir) * Quaternion.Euler(eyesLookatOffset));
        Quaternion lookatRotationR = (Quaternion.LookRotation(camPos - eyeRight.position, upDir) * Quaternion.Euler(eyesLookatOffset));
        eyeLeft.rotation = Quaternion.LerpUnclamped(eyeLeft.rotation, lookatRotationL, eyeLerp);
        eyeRight.rotation = Quaternion.LerpUnclamped(eyeRight.rotation, lookatRotationR, eyeLerp);
    }
}
