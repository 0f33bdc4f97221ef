/*
 * Throttles how often a camera on the same object renders by switching it on only when enough real
 * time has passed for the target framerate, and off on every other frame. LateUpdate keeps the
 * render schedule in fpsTimeStamp and counts the frames it lets through. In debug mode, OnGUI
 * shows that count once a second, and a click on the label steps the framerate down or switches a
 * Projector and the camera off and on.
 */
using UnityEngine;
using System;

namespace DynamicShadowProjector
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(DrawTargetObject))]
    public class DynamicShadowProjFPSLimiter : MonoBehaviour
    {
        [SerializeField]
        float targetFramerate = 15.0f;

        [SerializeField]
        public bool DebugMode = false;

        private Camera cam;
        private float fpsTimeStamp = 0;

        // Debug gui
        private int debugCount = 0;
        private float debugTimeStamp = 0;
        private string debugString;

        void LateUpdate()
        {
            if (cam == null)
                cam = GetComponent<Camera>();

            if (cam != null)
            {
                // A zero or negative rate turns limiting off and leaves cam.enabled as it was,
                // which is how the debug toggle keeps the camera switched off.
                if (targetFramerate <= 0.0f)
                    return;

                float targetDeltaTime = 1.0f / targetFramerate;

                // Limit framerate

                float currentTimeStamp = Time.realtimeSinceStartup;
                float deltaTime = currentTimeStamp - fpsTimeStamp;

                if (deltaTime > targetDeltaTime)
                {
                    // Advances the schedule by one period unless it has fallen more than one
                    // period behind. At 15 fps (period 0.0667 s), stamp 1.0 and now 1.08 give
                    // max(1.013, 1.067) = 1.067, which keeps an even cadence. After a stall to now
                    // 2.0 it gives 1.933, so no burst of catch-up frames follows.
                    fpsTimeStamp = Mathf.Max(currentTimeStamp - targetDeltaTime, fpsTimeStamp + targetDeltaTime);

                    cam.enabled = true;

                    debugCount++;
                } else
                {
                    cam.enabled = false;
                }
            }
        }

        void OnGUI()
        {
            if (!DebugMode)
                return;

            Projector projector = gameObject.GetComponent<Projector>();

            Rect rect = new Rect(Screen.width - 300, 0, 300, 150);
            GUI.Label(rect, debugString);

            if (debugTimeStamp + 1f < Time.realtimeSinceStartup)
            {
                debugString = "DEBUG FPS: " + debugCount + ", enabled: " + (projector != null && projector.enabled);

                debugTimeStamp = Time.realtimeSinceStartup;
                debugCount = 0;
            }

            // OnGUI runs several times per frame for different events, so checking the event type
            // makes a click act only once.
            if (Input.GetMouseButtonUp(0) && Event.current.type == EventType.MouseUp)
            {
                // Input.mousePosition counts y from the bottom while GUI rects count from the top,
                // so y is flipped before the hit test.
                if (rect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
                {
                    // Toggle framerate and enable when disabled
                    if (targetFramerate == 60.0f)
                        targetFramerate = 40.0f;
                    else if (targetFramerate == 40.0f)
                        targetFramerate = 30.0f;
                    else if (targetFramerate == 30.0f)
                        targetFramerate = 20.0f;
                    else if (targetFramerate == 20.0f)
                        targetFramerate = 15.0f;
                    else if (targetFramerate == 15.0f)
                        targetFramerate = 10.0f;
                    else
                    {
                        if (projector != null && projector.enabled)
                        {
                            projector.enabled = false;

                            cam.enabled = false;

                            // Disable fps limiter
                            targetFramerate = 0;
                        } else
                        {
                            if (projector != null)
                                projector.enabled = true;
                            cam.enabled = true;

                            // Restore framerate
                            targetFramerate = 60.0f;
                        }
                    }
                }
            }
        }
    }
}
