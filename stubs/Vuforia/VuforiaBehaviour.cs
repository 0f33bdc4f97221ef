// Stand-in for Vuforia (AR camera SDK, a device): the AR camera component and its init errors.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public static class VuforiaUnity
    {
        public enum InitError
        {
            INIT_ERROR,
            INIT_DEVICE_NOT_SUPPORTED,
            INIT_NO_CAMERA_ACCESS,
            INIT_LICENSE_ERROR_INVALID_KEY
        }
    }

    public class VuforiaBehaviour : MonoBehaviour
    {
        private List<Action<VuforiaUnity.InitError>> initErrorCallbacks;
        // A copy made by Instantiate shares the original's list; it starts its own.
        private VuforiaBehaviour callbacksOwner;

        public void RegisterVuforiaInitErrorCallback(Action<VuforiaUnity.InitError> callback)
        {
            Callbacks().Add(callback);
        }

        // The camera starting up (re)starts object tracking.
        private void OnEnable()
        {
            ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            if (tracker != null)
            {
                tracker.Start();
            }
        }

        // Host side: the camera failed to initialise.
        public void ReportInitError(VuforiaUnity.InitError error)
        {
            foreach (Action<VuforiaUnity.InitError> callback in Callbacks().ToArray())
            {
                callback(error);
            }
        }

        private List<Action<VuforiaUnity.InitError>> Callbacks()
        {
            if (!ReferenceEquals(callbacksOwner, this))
            {
                initErrorCallbacks = new List<Action<VuforiaUnity.InitError>>();
                callbacksOwner = this;
            }
            return initErrorCallbacks;
        }
    }
}
