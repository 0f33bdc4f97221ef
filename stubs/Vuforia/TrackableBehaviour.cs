// Stand-in for Vuforia (AR camera SDK, a device): a trackable target and its event handlers.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status
        {
            NOT_FOUND,
            DETECTED,
            TRACKED,
            EXTENDED_TRACKED
        }

        private Status currentStatus = Status.NOT_FOUND;
        private List<ITrackableEventHandler> handlers;
        // A copy made by Instantiate shares the original's list; it starts its own.
        private TrackableBehaviour handlersOwner;

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            if (!Handlers().Contains(handler))
            {
                Handlers().Add(handler);
            }
        }

        // Host side: what the camera sees of this target. Not delivered (returns false) while the
        // ObjectTracker is stopped.
        public bool SetStatus(Status newStatus)
        {
            ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            if (tracker == null || !tracker.IsActive)
            {
                return false;
            }
            Status previous = currentStatus;
            currentStatus = newStatus;
            foreach (ITrackableEventHandler handler in Handlers().ToArray())
            {
                handler.OnTrackableStateChanged(previous, newStatus);
            }
            return true;
        }

        private List<ITrackableEventHandler> Handlers()
        {
            if (!ReferenceEquals(handlersOwner, this))
            {
                handlers = new List<ITrackableEventHandler>();
                handlersOwner = this;
            }
            return handlers;
        }
    }
}
