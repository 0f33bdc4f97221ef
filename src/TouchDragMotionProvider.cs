/*
 * Turns one-finger touch drags into a rotation returned from UpdateOutput, which is meant to be
 * called once per frame. UpdateDragState runs a small touch state machine, applies each frame's
 * drag as pitch and yaw, and on release turns the last step into a spin velocity. UpdateCameraDamp
 * then applies and decays that velocity while no drag is active, and after each change
 * SnapEulerAngle clamps pitch and zeroes roll.
 */
using UnityEngine;
using Vuforia;

/// <summary>
/// Motion provider that turns a one-finger drag into the camera rotation, keeps turning
/// with decaying momentum after release, clamps pitch and removes roll.
/// </summary>
public class TouchDragMotionProvider : IMotionProvider {
    public float damp = 10, groundMaxAngleX = 35, skyMaxAngleX = 50;
    public Vector2 speed = new Vector2(0.3f, 0.3f);

    Quaternion outputRotation = Quaternion.identity;
    
    bool mousIsDraging = false;
    TouchState mobileTapState = TouchState.idle;
    Vector2 velocity;
    Vector2 mouseCurrentPos = Vector2.zero, camCurrentRot;
    string debugString;
    Vector2 debugScroll;

    /// <summary>
    /// Touch moves from idle to down on first contact, from down to hold on a later frame with a
    /// finger still on, and from down or hold to up when all fingers lift. It returns from up to
    /// idle at the end of that same update.
    /// </summary>
    enum TouchState { idle, down, hold, up };

    public TouchDragMotionProvider() {
        Input.multiTouchEnabled = true;
        Input.simulateMouseWithTouches = true;
    }

    public bool RequiresFixedUpdate { get { return false; } }

    //------------------------------------------------------

    public void SetIdentity(Transform headPivot) {

    }
     
    public Quaternion UpdateOutput() {
        UpdateDragState();
        UpdateCameraDamp();

        return outputRotation;
    }

    //------------------------------------------------------

    void UpdateDragState() {
        // Touch-down is checked first, so the first contact frame only sets the anchor position
        // and rotates nothing.
        if (CheckTapDown()) {
            mouseCurrentPos = GetMousePosition();
            mousIsDraging = true;

        } else if (CheckTapUp()) {
            // The last frame's step becomes degrees per second: 3° in a frame of 1/60 s gives a
            // velocity of 180°/s.
            velocity = camCurrentRot / Time.deltaTime;
            camCurrentRot = Vector2.zero;
            mousIsDraging = false;

        } else if (CheckTapHold()) {
            Vector2 currentMouse = GetMousePosition();
            Vector2 movement = mouseCurrentPos - currentMouse;
            // A still frame is no drag step, so a release after it starts no spin.
            camCurrentRot = Vector2.zero;
            if (movement != Vector2.zero)
            {
                // Vertical finger motion pitches and horizontal motion yaws; a 10-pixel move to
                // the right gives movement.x = -10 and a yaw of -10 × -0.3 = 3°.
                camCurrentRot = new Vector3(movement.y * speed.y, movement.x * -speed.x, 0);

                outputRotation *= Quaternion.Euler(camCurrentRot);

                SnapEulerAngle();
                mouseCurrentPos = currentMouse;
            }
        }

        if (mobileTapState == TouchState.up) {
            mobileTapState = TouchState.idle;
        }
    }

    void SnapEulerAngle() {
        // Snap up & down

        Vector3 currentEulerAngles = outputRotation.eulerAngles;

        // Fix angles

        if (currentEulerAngles.x < 0)
            currentEulerAngles.x = 360 + currentEulerAngles.x;

        // Euler x below 180 is downward pitch and is capped at groundMaxAngleX (35 by default).
        // Values from 180 up are upward pitch and are held at or above 360 - skyMaxAngleX, which
        // is 310 by default.
        if (currentEulerAngles.x < 180)
        {
            currentEulerAngles.x = Mathf.Min(currentEulerAngles.x, groundMaxAngleX);
        }
        else
        {
            currentEulerAngles.x = Mathf.Max(currentEulerAngles.x, 360-skyMaxAngleX);
        }
        currentEulerAngles.z = 0;

        outputRotation = Quaternion.Euler(currentEulerAngles);
    }

    bool CheckTapDown() {       
        if (UseMouseInput()) {
            return Input.GetMouseButtonDown(0);
        } else {
            if (mobileTapState == TouchState.idle && Input.touchCount >= 1) {
                mobileTapState = TouchState.down;
                return true;
            }

            return false;
        }
    }

    bool CheckTapHold() {
        if (UseMouseInput()) {
            return Input.GetMouseButton(0);
        } else {
            if (mobileTapState == TouchState.down && Input.touchCount >= 1)
                mobileTapState = TouchState.hold;

            return mobileTapState == TouchState.hold;
        }
    }

    bool CheckTapUp() {
        if (UseMouseInput()) {
            return Input.GetMouseButtonUp(0);
        } else {
            if ((mobileTapState == TouchState.hold || mobileTapState == TouchState.down) && Input.touchCount == 0) {
                mobileTapState = TouchState.up;
                
                return true;
            }

            return false;
        }
    }

    Vector2 GetMousePosition() {
        if (UseMouseInput()) {
            return Input.mousePosition;
        } else return Input.touchCount > 0 ? Input.touches[0].position : Input.mousePosition;
    }

    /// <summary>
    /// Always returns false, so only the touch branches of the checks run.
    /// </summary>
    bool UseMouseInput() {
        return false;
    }

    //------------------------------------------------------

    void UpdateCameraDamp() {
        if (!mousIsDraging && velocity != Vector2.zero) {
            outputRotation *= Quaternion.Euler(velocity * Time.deltaTime);

            // Flattens camera on z-axis
            Vector3 euler = outputRotation.eulerAngles;
            
            outputRotation = Quaternion.Euler(new Vector3(euler.x, euler.y, 0));

            SnapEulerAngle();

            // Each frame keeps about 1 - deltaTime × damp of the speed, which at 60 fps and damp
            // 10 is about 83%. Once its squared length drops below 1 it is set to zero and the
            // spin stops.
            velocity = Vector2.Lerp(velocity, Vector2.zero, Time.deltaTime * damp);
            if (velocity.sqrMagnitude < 1) {
                velocity = Vector2.zero;
            }
        }
    }

    public void Disable() {

    }

    //--------------------------------------------------------- DEBUG LOGGING

    public void OnDebugGUI() {
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));

        GUILayout.BeginVertical();

        GUILayout.BeginScrollView(debugScroll);
        GUILayout.Label(debugString);
        GUILayout.EndScrollView();
        GUILayout.EndVertical();

        GUILayout.EndArea();

        // A huge scroll value keeps the view at the bottom of the log, and the log is trimmed to
        // its last 1500 characters.
        debugScroll = new Vector2(0, float.MaxValue);

        if (debugString != null && debugString.Length > 1500) {
            debugString = debugString.Substring(debugString.Length - 1500);
        }
    }
}
