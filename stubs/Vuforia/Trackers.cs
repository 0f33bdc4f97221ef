// Stand-in for Vuforia (AR camera SDK, a device): the tracker manager and its object tracker.
namespace Vuforia
{
    public abstract class Tracker
    {
        public bool IsActive { get; internal set; }

        public bool Start()
        {
            IsActive = true;
            return true;
        }

        public void Stop()
        {
            IsActive = false;
        }
    }

    public class ObjectTracker : Tracker
    {
    }

    public class TrackerManager
    {
        private static TrackerManager instance = new TrackerManager();
        private readonly ObjectTracker objectTracker = new ObjectTracker { IsActive = true };

        public static TrackerManager Instance { get { return instance; } }

        public T GetTracker<T>() where T : Tracker
        {
            return objectTracker as T;
        }

        // Host side: a fresh SDK state (object tracker running, camera focus mode normal).
        public static void ResetState()
        {
            instance = new TrackerManager();
            CameraDevice.ResetState();
        }
    }
}
