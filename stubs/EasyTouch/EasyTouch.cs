// Stand-in for EasyTouch (HedgehogTeam touch-gesture library, device input): gesture events and the gesture data.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public delegate void GestureHandler(Gesture gesture);

    public static class EasyTouch
    {
        /// <summary>
        /// Only these eleven events exist here, while EasyTouch has more, such as taps.
        /// </summary>
        public enum EvtType
        {
            On_Cancel,
            On_Cancel2Fingers,
            On_TouchStart2Fingers,
            On_DragStart,
            On_Drag,
            On_Drag2Fingers,
            On_DragEnd2Fingers,
            On_PinchIn,
            On_PinchOut,
            On_PinchEnd,
            On_Twist
        }

        public static event GestureHandler On_Cancel;
        public static event GestureHandler On_Cancel2Fingers;
        public static event GestureHandler On_TouchStart2Fingers;
        public static event GestureHandler On_DragStart;
        public static event GestureHandler On_Drag;
        public static event GestureHandler On_Drag2Fingers;
        public static event GestureHandler On_DragEnd2Fingers;
        public static event GestureHandler On_PinchIn;
        public static event GestureHandler On_PinchOut;
        public static event GestureHandler On_PinchEnd;
        public static event GestureHandler On_Twist;

        // Host side: the device recognised a gesture.
        public static void Raise(EvtType type, Gesture gesture)
        {
            GestureHandler handler = null;
            switch (type)
            {
                case EvtType.On_Cancel: handler = On_Cancel; break;
                case EvtType.On_Cancel2Fingers: handler = On_Cancel2Fingers; break;
                case EvtType.On_TouchStart2Fingers: handler = On_TouchStart2Fingers; break;
                case EvtType.On_DragStart: handler = On_DragStart; break;
                case EvtType.On_Drag: handler = On_Drag; break;
                case EvtType.On_Drag2Fingers: handler = On_Drag2Fingers; break;
                case EvtType.On_DragEnd2Fingers: handler = On_DragEnd2Fingers; break;
                case EvtType.On_PinchIn: handler = On_PinchIn; break;
                case EvtType.On_PinchOut: handler = On_PinchOut; break;
                case EvtType.On_PinchEnd: handler = On_PinchEnd; break;
                case EvtType.On_Twist: handler = On_Twist; break;
            }
            if (handler != null)
            {
                handler(gesture);
            }
        }

        // Host side: drops every subscriber.
        public static void ResetState()
        {
            On_Cancel = null;
            On_Cancel2Fingers = null;
            On_TouchStart2Fingers = null;
            On_DragStart = null;
            On_Drag = null;
            On_Drag2Fingers = null;
            On_DragEnd2Fingers = null;
            On_PinchIn = null;
            On_PinchOut = null;
            On_PinchEnd = null;
            On_Twist = null;
        }
    }

    /// <summary>
    /// Only four gesture values are carried here, while EasyTouch's Gesture has more, such as the
    /// touch count.
    /// </summary>
    public class Gesture
    {
        // Screen position of the touch (pixels).
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaPinch;
        public float twistAngle;

        // The touch's screen point in world space, at the camera depth of position3D.
        public Vector3 GetTouchToWorldPoint(Vector3 position3D, Camera cam)
        {
            if (cam == null)
            {
                cam = Camera.main;
            }
            Transform camTransform = cam.transform;
            float depth = Vector3.Dot(position3D - camTransform.position, camTransform.forward);
            return cam.ScreenToWorldPoint(new Vector3(position.x, position.y, depth));
        }
    }
}
