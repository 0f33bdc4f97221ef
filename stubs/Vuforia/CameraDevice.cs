// Stand-in for Vuforia (AR camera SDK, a device): the physical camera's focus mode.
namespace Vuforia
{
    public class CameraDevice
    {
        public enum FocusMode
        {
            FOCUS_MODE_NORMAL,
            FOCUS_MODE_CONTINUOUSAUTO
        }

        private static CameraDevice instance = new CameraDevice();

        public static CameraDevice Instance { get { return instance; } }

        // Host side: the mode last set.
        public FocusMode CurrentFocusMode { get; private set; }

        public bool SetFocusMode(FocusMode mode)
        {
            CurrentFocusMode = mode;
            return true;
        }

        internal static void ResetState()
        {
            instance = new CameraDevice();
        }
    }
}
